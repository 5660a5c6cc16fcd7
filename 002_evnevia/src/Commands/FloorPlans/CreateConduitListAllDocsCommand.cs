/*
 * Builds one Excel conduit list from the conduits and additional components of a set of drawings.
 * The command parameter picks the set: a document node (one document, or for a group node every
 * document GetDocumentNodes returns), a single file, the files FolderHierarchyBuilder.FindDwgFiles
 * returns for one folder, or, for any other value including null, those files for every root
 * folder. Only paths ending in .dwg are read, through a FloorPlansPageViewModel. The rows go to
 * ExcelMethods.CreateConduitList, and the resulting path may be added to quick links and trigger a
 * folder refresh.
 */
using evnevia.Commands.Documents;
using evnevia.Excel;
using evnevia.ViewModels;
using evnevia.ViewModels.FloorPlans;
using evnevia.ViewModels.Files;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace evnevia.Commands.FloorPlans
{
    class CreateConduitListAllDocsCommand : BaseCommand
    {
        /// <summary>
        /// Null when the command was built from a MainWindowViewModel; Execute then reads drawings
        /// through the main window's FloorPlansPageViewModel.
        /// </summary>
        private readonly FloorPlansPageViewModel _floorPlansPageViewModel;
        private readonly MainWindowViewModel _mainWindowViewModel;

        public CreateConduitListAllDocsCommand(FloorPlansPageViewModel floorPlansPageViewModel)
        {
            _floorPlansPageViewModel = floorPlansPageViewModel;
            _mainWindowViewModel = floorPlansPageViewModel._mvm;
        }

        public CreateConduitListAllDocsCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }

        public override void Execute(object parameter)
        {
            List<DocumentNodeViewModel> vms = new List<DocumentNodeViewModel>();

            // Get documents to analyze
            if (parameter is DocumentNodeViewModel tempDocumentNode)
            {
                if (tempDocumentNode.IsDocument)
                {
                    vms.Add(tempDocumentNode);
                }
                else
                {
                    // A command built from the floor plans page takes the page's main window.
                    vms = _mainWindowViewModel.GetDocumentNodes(tempDocumentNode);
                }
            }
            else
            if (parameter is FileViewModel tempFileVM)
            {
                if (tempFileVM is not null)
                {
                    // The node carries only Path, which is the only member read later in Execute.
                    vms.Add(new DocumentNodeViewModel()
                    {
                        Path = tempFileVM.FilePath,
                    });
                }
            }
            else
            if (parameter is FolderViewModel tempFolderVM)
            {
                if (tempFolderVM is not null)
                {
                    List<string> dwgFiles = FolderHierarchyBuilder.FindDwgFiles(tempFolderVM.Path);
                    dwgFiles = dwgFiles.Distinct().ToList();
                    foreach (string dwgFile in dwgFiles)
                    {
                        vms.Add(new DocumentNodeViewModel()
                        {
                            Path = dwgFile,
                        });
                    }
                }
            } 
            else
            {
                List<string> dwgFiles = new List<string>();
                foreach (FolderViewModel folder in _mainWindowViewModel.RootFolders)
                {
                    dwgFiles.AddRange(FolderHierarchyBuilder.FindDwgFiles(folder.Path));
                }
                // Distinct drops exact repeats, such as a drawing found under two overlapping root
                // folders; paths that differ only in case are kept.
                dwgFiles = dwgFiles.Distinct().ToList(); 
                foreach (string dwgFile in dwgFiles)
                {
                    vms.Add(new DocumentNodeViewModel()
                    {
                        Path = dwgFile
                    });
                }
            }

            List<ConduitViewModel> conduitViewModels = new List<ConduitViewModel>();
            List<AdditionalComponentViewModel> additionalComponentViewModels = new List<AdditionalComponentViewModel>();
            var floorPlans = _floorPlansPageViewModel ?? _mainWindowViewModel.FloorPlansPageViewModel;
            foreach (DocumentNodeViewModel vm in vms)
            {
                // The suffix test ignores case, so a file ending in ".DWG" is read too.
                if (vm.Path.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    List<ConduitViewModel> tempCVMs = floorPlans.GetConduits(vm.Path);
                    List<AdditionalComponentViewModel> tempAVMs = floorPlans.GetAdditionalComponents(vm.Path);

                    // Each row is stamped with the path of the drawing it came from, so the
                    // combined list keeps every row's source.
                    foreach (var vmx in tempCVMs)
                        vmx.DWG = vm.Path;

                    foreach (var vmx in tempAVMs)
                        vmx.DWG = vm.Path;

                    conduitViewModels.AddRange(tempCVMs);
                    additionalComponentViewModels.AddRange(tempAVMs);
                }
            }

            // Only the report writing and the steps after it are inside this try; a failure while
            // reading drawings above is not caught here.
            try
            {
                string excelPath = ExcelMethods.CreateConduitList(conduitViewModels, additionalComponentViewModels);

                // Goes through AddToQuickLinksCommand, which shows its group dialog and skips a
                // path that is already stored.
                if (Properties.Settings.Default.SaveReportsToQuickLinks && !String.IsNullOrEmpty(excelPath))
                {
                    AddToQuickLinksCommand quickLinksCommand = new AddToQuickLinksCommand(_mainWindowViewModel);
                    quickLinksCommand.Execute(new FileViewModel(excelPath)); // Path to file
                }

                bool needsRefresh = false;
                // Case-sensitive prefix test; several matching roots still lead to a single
                // UpdateFolders call.
                foreach (FolderViewModel rootFolder in _mainWindowViewModel.RootFolders)
                {
                    if (excelPath.StartsWith(rootFolder.Path)) // Check if created Excel exists in one of the roots.
                    {
                        needsRefresh = true;
                    }
                }
                if (needsRefresh)
                {
                    _mainWindowViewModel.UpdateFolders();
                }

                // An empty path from CreateConduitList ends the command without a message.
                if (!String.IsNullOrEmpty(excelPath))
                    MessageBox.Show("Success");
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); } finally {  Mouse.OverrideCursor = null; }

        }
    }
}
