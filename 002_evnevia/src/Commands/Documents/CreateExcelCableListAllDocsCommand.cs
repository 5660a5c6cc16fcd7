/*
 * Builds an Excel cable list from the cables and routes of one or more drawings. Execute first
 * turns its parameter into document nodes: a document node alone, the documents under a tree node,
 * a single file, the .dwg files under a folder, or, for any other parameter including null, the
 * .dwg files under every root folder. It then gathers cables and routes from each .dwg path and
 * passes both lists to the Excel writer. Afterwards it may add the saved file to quick links and
 * refresh the folder tree.
 */
using evnevia.ViewModels;
using evnevia.ViewModels.CableList;
using evnevia.ViewModels.Files;
using evnevia.ViewModels.FloorPlans;
using evnevia.Excel;
using evnevia.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System;
using System.Windows;

namespace evnevia.Commands.Documents
{
    internal class CreateExcelCableListAllDocsCommand : BaseCommand
    {
        /// <summary>
        /// Shared main view model that supplies the document tree, the root folders and the page
        /// view models this command reads from.
        /// </summary>
        private MainWindowViewModel _mainWindowViewModel;

        public CreateExcelCableListAllDocsCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }

        public override void Execute(object parameter)
        {
            List<DocumentNodeViewModel> documents = new List<DocumentNodeViewModel>();

            DocumentNodeViewModel node = parameter as DocumentNodeViewModel;

            if (node != null)
            {
                if (node.IsDocument)
                {
                    documents.Add(node);
                }
                else
                {
                    // A non-document node is a container, so GetDocumentNodes supplies the
                    // documents beneath it, replacing the empty list.
                    documents = _mainWindowViewModel.GetDocumentNodes(node);
                }
            }
            else
            {
                FileViewModel file = parameter as FileViewModel;

                if (file != null && file != null)
                {
                    // A bare file gets a new node that carries only its path; a non-.dwg file is
                    // accepted here but is dropped by the extension check below.
                    documents.Add(new DocumentNodeViewModel { Path = file.FilePath });
                }
                else
                {
                    FolderViewModel folder = parameter as FolderViewModel;

                    if (folder != null && folder != null)
                    {
                        List<string> documentsPath = FolderHierarchyBuilder.FindDwgFiles(folder.Path);
                        // Distinct compares paths as exact strings, so two paths that differ only
                        // in letter case both stay.
                        documentsPath = documentsPath.Distinct().ToList();

                        foreach (string docPath in documentsPath)
                        {
                            documents.Add(new DocumentNodeViewModel { Path = docPath });
                        }
                    }
                    else
                    {
                        // Any other parameter, null included, means every root folder; a path
                        // found under more than one root is reduced to one by the Distinct below.
                        List<string> documentsPath = new List<string>();

                        foreach (FolderViewModel rootFolder in _mainWindowViewModel.RootFolders)
                        {
                            documentsPath.AddRange(FolderHierarchyBuilder.FindDwgFiles(rootFolder.Path));
                        }

                        documentsPath = documentsPath.Distinct().ToList();

                        foreach (string docPath in documentsPath)
                        {
                            documents.Add(new DocumentNodeViewModel { Path = docPath });
                        }
                    }
                }
            }

            List<ConnectionViewModel> cables = new List<ConnectionViewModel>();
            List<RouteViewModel> routes = new List<RouteViewModel>();

            foreach (DocumentNodeViewModel document in documents)
            {
                // Only .dwg paths, in any case, are read; any other file passed in adds nothing to
                // the list.
                if (document.Path.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    List<ConnectionViewModel> docCables = _mainWindowViewModel.CableListPageViewModel.GetCables(document.Path);

                    foreach (ConnectionViewModel cab in docCables)
                    {
                        // Contains relies on ConnectionViewModel's equality, so a cable counted
                        // equal to one gathered from an earlier document is kept once; routes
                        // below get no such check and keep duplicates.
                        if (!cables.Contains(cab))
                        {
                            cables.Add(cab);
                        }
                    }

                    List<RouteViewModel> docRoutes = _mainWindowViewModel.FloorPlansPageViewModel.GetRoutes(document.Path);
                    routes.AddRange(docRoutes);
                }
            }
            try
            {
                // The returned path drives the follow-up steps, and an empty or null path skips
                // both the quick link and the success message.
                string filePath = ExcelMethods.CreateCableList(cables, routes);

                if (Settings.Default.SaveReportsToQuickLinks && !string.IsNullOrEmpty(filePath))
                {
                    AddToQuickLinksCommand command = new AddToQuickLinksCommand(_mainWindowViewModel);
                    command.Execute(new FileViewModel(filePath));
                }

                bool isUpdateFolders = false;
                foreach (FolderViewModel folder in _mainWindowViewModel.RootFolders)
                {
                    // Simple prefix test: a report saved inside any root folder triggers one tree
                    // refresh so that the new file appears.
                    if (filePath.StartsWith(folder.Path))
                    {
                        isUpdateFolders = true;
                    }
                }

                if (isUpdateFolders)
                {
                    _mainWindowViewModel.UpdateFolders();
                }

                if (!string.IsNullOrEmpty(filePath))
                    MessageBox.Show("Success");
            }
            catch (Exception ex)
            {
                // A failure in writing or in the follow-up steps shows only the exception message,
                // and the finally clears the cursor override either way.
                MessageBox.Show(ex.Message);
            }
            finally { Mouse.OverrideCursor = null; }
        }
    }
}
