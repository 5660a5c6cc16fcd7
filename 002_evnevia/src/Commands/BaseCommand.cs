using System;
using System.Windows.Input;

namespace evnevia.Commands
{
    /// <summary>
    /// Base of the program's commands. A command can always run; a subclass overrides Execute,
    /// and one that does not does nothing.
    /// </summary>
    public abstract class BaseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }
    }
}
