/*
 * Opens a project database chosen in a file dialog and loads it into the main window. It loads the
 * attributes path, project name, file path, documents sorted by name, the document tree built from
 * them, and the folders. The window's state is captured before loading and put back on any
 * exception. The CurrentProject user setting is then rewritten to the restored path, so a file
 * that isn't a project leaves the previous one open.
 */
using evnevia.Models;
using evnevia.Properties;
using evnevia.SQLite;
using evnevia.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using static System.Net.Mime.MediaTypeNames;
namespace evnevia.Commands.Projects
{
    internal class OpenProjectCommand : BaseCommand
    {
        private MainWindowViewModel _mainWindowViewModel;
        public OpenProjectCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }
        public override void Execute(object parameter)
        {
            
            OpenFileDialog sfd = new OpenFileDialog()
            {
                DefaultExt = ".db",
                Filter = "Project Database documents (.db)|*.db"
            };
            if (sfd.ShowDialog() == true)
            {
                // A failed open puts back the project that the window had.
                var previous = (_mainWindowViewModel.CurrentProjectAttributesFile, _mainWindowViewModel.CurrentProject, _mainWindowViewModel.FilePath,
                    _mainWindowViewModel.Documents, _mainWindowViewModel.DocumentNodes);
                try
                {

                    using (var galririoDb = new GalririoApplicationContext(sfd.FileName))
                    {
                        galririoDb.EnsureCreated();

                        galririoDb.EnsureSettingsTable();

                        _mainWindowViewModel.CurrentProjectAttributesFile = galririoDb.GetSettingValue("ProjectAttributeFilePath");

                        // CurrentProject holds only the name, for example "Plant" for a file named
                        // Plant.db. FilePath keeps the full path that the refresh and attributes
                        // commands open.
                        _mainWindowViewModel.CurrentProject = Path.GetFileNameWithoutExtension(sfd.FileName);
                        _mainWindowViewModel.FilePath = sfd.FileName;

                        _mainWindowViewModel.Documents = new ObservableCollection<DocumentViewModel>();
                        foreach (Document document in galririoDb.GetDocuments())
                        {
                            _mainWindowViewModel.Documents.Add(new DocumentViewModel(document));
                        }
                        // The unsorted collection assigned above is replaced by a sorted copy, so
                        // bound views receive two assignments during one open.
                        var sorted = _mainWindowViewModel.Documents.OrderBy(x => x.Name);
                        // Convert back to an ObservableCollection
                        var sortedCollection = new ObservableCollection<DocumentViewModel>(sorted);

                        // If you want to replace the original:
                        _mainWindowViewModel.Documents = sortedCollection;

                        // The tree is built from the sorted collection, so its order also follows
                        // document names.
                        _mainWindowViewModel.DocumentNodes = new ObservableCollection<DocumentNodeViewModel>(_mainWindowViewModel.CreateTreeStructure(_mainWindowViewModel.Documents));
                        _mainWindowViewModel.UpdateFolders();
                        // The last open path is saved only after every load step has succeeded,
                        // because an exception skips straight to the catch.
                        Settings.Default.LastOpenProjectPath = sfd.FileName;
                        Settings.Default.Save();
                    }
                }
                catch 
                {
                    // The context made the refused file current; the window keeps its own project.
                    (_mainWindowViewModel.CurrentProjectAttributesFile, _mainWindowViewModel.CurrentProject, _mainWindowViewModel.FilePath,
                        _mainWindowViewModel.Documents, _mainWindowViewModel.DocumentNodes) = previous;
                    // The restored FilePath may be null when no project was open before, and that
                    // value is then what gets saved.
                    Settings.Default.CurrentProject = _mainWindowViewModel.FilePath;
                    Settings.Default.Save();
                    MessageBox.Show("Please, check that you try to load a correct project");
                }
            }
        }

    }
}
