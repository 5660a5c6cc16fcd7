using evnevia.Commands.ProjectAttributes;
using System.Windows.Input;

namespace evnevia.ViewModels.Settings
{
    /// <summary>
    /// The settings window: the current project's attributes database and the report options.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        private string pathToProjectAttributes;

        public SettingsViewModel(MainWindowViewModel mvm)
        {
            pathToProjectAttributes = mvm.CurrentProjectAttributesFile;
            ChangeProjectAttributesDatabaseCommand = new ChangeProjectAttributesDatabaseCommand(this, mvm);
        }

        public ICommand ChangeProjectAttributesDatabaseCommand { get; }

        public string PathToProjectAttributes
        {
            get
            {
                return pathToProjectAttributes;
            }
            set
            {
                pathToProjectAttributes = value;
                OnPropertyChanged("PathToProjectAttributes");
            }
        }

        public bool SaveReportsToQuickLinks
        {
            get
            {
                return Properties.Settings.Default.SaveReportsToQuickLinks;
            }
            set
            {
                Properties.Settings.Default.SaveReportsToQuickLinks = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("SaveReportsToQuickLinks");
            }
        }
    }
}
