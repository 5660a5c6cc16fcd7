/*
 * Removes documents or folders from the stored project after a Yes/No confirmation, then refreshes
 * the matching view. A document node removes its own record by Id. Any other document node removes
 * the records of the documents that GetDocumentNodes returns beneath it. A folder removes its
 * folder record. Each database change uses its own short-lived application context, and answering
 * No changes nothing.
 */
using evnevia.SQLite;
using evnevia.ViewModels;
using evnevia.ViewModels.Files;
using System.Collections.Generic;
using System.Windows;

namespace evnevia.Commands.Documents
{
    internal class DeleteDocumentFromProjectCommand : BaseCommand
    {
        private MainWindowViewModel _mainWindowViewModel;

        public DeleteDocumentFromProjectCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }

        public override void Execute(object parameter)
        {
            if (parameter != null && parameter as DocumentNodeViewModel != null && (parameter as DocumentNodeViewModel).IsDocument)
            {
                DocumentNodeViewModel doc = (parameter as DocumentNodeViewModel);

                MessageBoxResult result = MessageBox.Show("Do you want to delete this document from the project?", "Warning", MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes)
                {
                    using (GalririoApplicationContext applicationContext = new GalririoApplicationContext())
                    {
                        // The refresh runs inside the using block, after the removal and before
                        // the context is disposed.
                        applicationContext.RemoveDocument(doc.Id);
                        _mainWindowViewModel.UpdateDocuments();
                    }
                }
            }
            else if (parameter != null && parameter as DocumentNodeViewModel != null && !(parameter as DocumentNodeViewModel).IsDocument)
            {
                DocumentNodeViewModel docViewModel = (parameter as DocumentNodeViewModel);

                MessageBoxResult result = MessageBox.Show("Do you want to delete this folder from the project?", "Warning", MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes)
                {
                    using (var applicationContext = new GalririoApplicationContext())
                    {
                        // Only the ids returned here are removed; the container node's own Id is
                        // never passed to RemoveDocument.
                        List<DocumentNodeViewModel> docNodes = _mainWindowViewModel.GetDocumentNodes(docViewModel);

                        foreach (DocumentNodeViewModel node in docNodes)
                        {
                            applicationContext.RemoveDocument(node.Id);
                        }

                        _mainWindowViewModel.UpdateDocuments();
                    }
                }
            }

            // This is a separate check, not an else branch: folder view models from the file tree
            // are handled here, and they refresh the folder list rather than the document list.
            if (parameter != null && parameter as FolderViewModel != null)
            {
                FolderViewModel folder = parameter as FolderViewModel;

                MessageBoxResult result = MessageBox.Show("Do you want to delete this folder from the project?", "Warning", MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes)
                {
                    using (var applicationContext = new GalririoApplicationContext())
                    {
                        applicationContext.RemoveFolder(folder.Id);
                        _mainWindowViewModel.UpdateFolders();
                    }
                }
            }
        }
    }
}
