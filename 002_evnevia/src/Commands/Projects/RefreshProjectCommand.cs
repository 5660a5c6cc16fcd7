/*
 * Reloads the open project from the database at FilePath. It ensures the tables exist, rereads the
 * attributes path and documents, sorts the documents by name, rebuilds the tree and updates the
 * folders. Nothing happens while FilePath is null, and database exceptions are not caught here.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using evnevia.Models;
using evnevia.Properties;
using evnevia.SQLite;
using evnevia.ViewModels;
using Microsoft.Win32;

namespace evnevia.Commands.Projects
{
    internal class RefreshProjectCommand : BaseCommand
    {
        private MainWindowViewModel _mainWindowViewModel;
        public RefreshProjectCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }

        public override void Execute(object parameter)
        {
            if (_mainWindowViewModel.FilePath != null)
            {
                using (var galririoDb = new GalririoApplicationContext(_mainWindowViewModel.FilePath))
                {
                    galririoDb.EnsureCreated();
                    // Unlike the new and open commands, refresh also ensures the folders table
                    // before reading.
                    galririoDb.EnsureFoldersTable();
                    galririoDb.EnsureSettingsTable();

                    _mainWindowViewModel.CurrentProjectAttributesFile =  galririoDb.GetSettingValue("ProjectAttributeFilePath");

                    // A fresh collection replaces the old list instead of being merged with it, so
                    // documents removed from the database disappear from the window.
                    _mainWindowViewModel.Documents = new ObservableCollection<DocumentViewModel>();
                    foreach (Document document in galririoDb.GetDocuments())
                    {
                        _mainWindowViewModel.Documents.Add(new DocumentViewModel(document));
                    }

                    var sorted = _mainWindowViewModel.Documents.OrderBy(x => x.Name);
                    // Convert back to an ObservableCollection
                    var sortedCollection = new ObservableCollection<DocumentViewModel>(sorted);

                    // If you want to replace the original:
                    _mainWindowViewModel.Documents = sortedCollection;

                    // The tree is rebuilt from the sorted documents, so it matches the list
                    // exactly after each refresh.
                    _mainWindowViewModel.DocumentNodes = new ObservableCollection<DocumentNodeViewModel>(_mainWindowViewModel.CreateTreeStructure(_mainWindowViewModel.Documents));
                    _mainWindowViewModel.UpdateFolders();

                }
               
            }
        }
    }
}
