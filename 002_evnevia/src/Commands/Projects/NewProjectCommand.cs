/*
 * Creates a project database at a path chosen in a save dialog and makes it the current project.
 * The context creates the database and its settings table, and the user settings record the file
 * as both current and last opened. The main window's documents and tree are reset and its folders
 * updated. Cancelling the dialog changes nothing.
 */
using Microsoft.Win32;
using System.Collections.ObjectModel;
using evnevia.Models;
using evnevia.ViewModels;
using System.Windows;
using evnevia.Properties;
using DocumentFormat.OpenXml.Drawing.Charts;
using evnevia.SQLite;

namespace evnevia.Commands.Projects
{
    internal class NewProjectCommand : BaseCommand
    {
        private MainWindowViewModel _mainWindowViewModel;
        public NewProjectCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }
        public override void Execute(object parameter)
        {
            SaveFileDialog sfd = new SaveFileDialog()
            {
                FileName = "GalririoProject",
                DefaultExt = ".db",
                Filter = "Project Database documents (.db)|*.db"
            };
            bool? result = sfd.ShowDialog();
            if (result == true) 
            {
                using (var galririoDb = new GalririoApplicationContext(sfd.FileName))
                {
                    // The setting is saved before EnsureCreated runs. Nothing here catches
                    // exceptions, so if creation throws, the setting already points at the new
                    // path.
                    Properties.Settings.Default.CurrentProject = sfd.FileName;
                    Properties.Settings.Default.Save();
                    galririoDb.EnsureCreated();

                    galririoDb.EnsureSettingsTable();

                    // CurrentProject receives the full path here, while opening a project sets it
                    // to the file name without extension.
                    _mainWindowViewModel.CurrentProject = Properties.Settings.Default.CurrentProject;
                    // A new project starts with no documents, tree or root folders of the previous
                    // one. FilePath is set as opening does, so refresh and the project attributes
                    // command work on the new file.
                    _mainWindowViewModel.FilePath = sfd.FileName;
                    _mainWindowViewModel.Documents = new ObservableCollection<DocumentViewModel>();
                    _mainWindowViewModel.DocumentNodes = new ObservableCollection<DocumentNodeViewModel>();
                    _mainWindowViewModel.UpdateFolders();
                    // The attributes path is read from the chosen file rather than carried over,
                    // so the previous project's attributes database is not kept.
                    _mainWindowViewModel.CurrentProjectAttributesFile = galririoDb.GetSettingValue("ProjectAttributeFilePath");
                    Properties.Settings.Default.LastOpenProjectPath = sfd.FileName;
                    Properties.Settings.Default.Save();
                }

            }
        }

    }
}
