/*
 * Opens a settings window whose view model is built from the main window view model.
 */
using evnevia.Properties;
using evnevia.ViewModels;
using evnevia.ViewModels.Settings;
using evnevia.Views;

namespace evnevia.Commands.Projects
{
    public class OpenSettingsCommand : BaseCommand
    {
        private MainWindowViewModel _mvm;

        public OpenSettingsCommand(MainWindowViewModel mvm)
        {
            _mvm = mvm;

        }

        public override void Execute(object parameter)
        {
            SettingsView sv = new SettingsView();
            sv.DataContext = new SettingsViewModel(_mvm);
            // Show returns at once without blocking, so each call opens a further settings window.
            sv.Show();
        }
    }
}
