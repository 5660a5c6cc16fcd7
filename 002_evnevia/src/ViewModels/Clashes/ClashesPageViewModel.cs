/*
 * Holds the clash list shown in the view and a FindClashesCommand built with this instance, which
 * gives the command access to Clashes and to the main window view model in _mvm.
 */
using evnevia.Commands.Clashes;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace evnevia.ViewModels.Clashes
{
    public class ClashesPageViewModel : BaseViewModel
    {
        public MainWindowViewModel _mvm;
        public ObservableCollection<ClashViewModel> Clashes { get; set; }
        public ICommand FindClashesCommand { get; }

        public ClashesPageViewModel(MainWindowViewModel mvm)
        {
            _mvm = mvm;
            Clashes = new ObservableCollection<ClashViewModel>();
            this.FindClashesCommand = new FindClashesCommand(this);
        }
    }
}
