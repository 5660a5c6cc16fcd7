/*
 * Backs a view where the user picks a source and a target drawing, then a device in each. The
 * constructor gathers DWG files from every root folder of the main window and removes duplicate
 * paths. It puts them after the open DWG documents in two parallel document lists. Choosing a
 * document clears the device on that side. It then loads that drawing's entries of type "Device"
 * and its cable numbers through the equipment list and cable list page view models, showing a wait
 * cursor meanwhile. The From and To sides share only the main window view model.
 */
using evnevia.Models;
using evnevia.ViewModels.CableList;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.FloorPlans;
using evnevia.ViewModels.Files;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace evnevia.ViewModels.FeathersArrows
{
    public class FeathersArrowsViewModel: BaseViewModel
    {
        
        public MainWindowViewModel MainWindowViewModel { get; set; }

        private DocumentViewModel selectedDocumentFrom;
        private DocumentViewModel selectedDocumentTo;

        private GalririoItemViewModel selectedDeviceFrom;
        private GalririoItemViewModel selectedDeviceTo;

        public ObservableCollection<DocumentViewModel> DocumentsFrom { get; set; }
        public ObservableCollection<DocumentViewModel> DocumentsTo { get; set; }
        public List<string> CablesFrom { get; set; }
        public List<string> CablesTo { get; set; }
        public List<GalririoItemViewModel> DevicesFrom { get; set; }
        public List<GalririoItemViewModel> DevicesTo { get; set; }


        public DocumentViewModel SelectedDocumentFrom
        {
            get { return selectedDocumentFrom; }
            set
            {
                // The old device belongs to the previous drawing's list, so it is cleared first;
                // its change notification is raised at the end, together with DevicesFrom.
                SelectedDeviceFrom = null;
                selectedDocumentFrom = value;
                // The lists are emptied first, so a null document or a failed read, which is
                // swallowed, leaves nothing of the previous drawing to pick from.
                DevicesFrom = new List<GalririoItemViewModel>();
                CablesFrom = new List<string>();
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    // A null value makes the FilePath read throw, and the catch leaves both lists
                    // empty. The "Device" match is exact and case-sensitive.
                    DevicesFrom = MainWindowViewModel.EquipmentListPageViewModel.GetDevices(selectedDocumentFrom.FilePath,false).Where(x => x.Type == "Device").ToList();
                    CablesFrom = MainWindowViewModel.CableListPageViewModel.GetCables(selectedDocumentFrom.FilePath).Select(x => x.CableNumber).ToList();
                }
                catch { /* Ignore the exceptions */ }
                finally
                {
                    // Cleared in finally so that a failed load does not leave the wait cursor
                    // showing.
                    Mouse.OverrideCursor = null;
                }
                OnPropertyChanged("DevicesFrom");
                OnPropertyChanged("SelectedDeviceFrom");
            }
        }

        public DocumentViewModel SelectedDocumentTo
        {
            get { return selectedDocumentTo; }
            set
            {
                // Same steps as the From side, applied to the target drawing and its own lists.
                SelectedDeviceTo = null;
                selectedDocumentTo = value;
                DevicesTo = new List<GalririoItemViewModel>();
                CablesTo = new List<string>();
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    DevicesTo = MainWindowViewModel.EquipmentListPageViewModel.GetDevices(selectedDocumentTo.FilePath,false).Where(x => x.Type == "Device").ToList();
                    CablesTo = MainWindowViewModel.CableListPageViewModel.GetCables(selectedDocumentTo.FilePath).Select(x => x.CableNumber).ToList();
                }
                catch { /* Ignore the exceptions */ }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
                OnPropertyChanged("DevicesTo");
                OnPropertyChanged("SelectedDeviceTo");
            }
        }

        /// <summary>
        /// Setting a device only stores it and raises no notification; the document setters raise
        /// one after clearing it.
        /// </summary>
        public GalririoItemViewModel SelectedDeviceFrom
        {
            get { return selectedDeviceFrom; }
            set
            {
                selectedDeviceFrom = value;
            }
        }

        public GalririoItemViewModel SelectedDeviceTo
        {
            get { return selectedDeviceTo; }
            set
            {
                selectedDeviceTo = value;
            }
        }

        public FeathersArrowsViewModel(MainWindowViewModel mainWindowViewModel) 
        { 
            this.MainWindowViewModel = mainWindowViewModel;

            List<DocumentViewModel> docs = new List<DocumentViewModel>();

            List<string> files = new List<string>();

            // Nested root folders can return the same file twice; Distinct below removes exact
            // duplicates, but paths differing only in letter case stay separate.
            foreach (var folder in mainWindowViewModel.RootFolders)
            {
               files.AddRange(FolderHierarchyBuilder.FindDwgFiles(folder.Path));
            }

            files = files.Distinct().ToList();

            foreach (var file in files)
            {
                // Example: a path ending in "Floor1.dwg" gives Name "Floor1" and Type ".dwg".
                docs.Add(new DocumentViewModel() {Name = System.IO.Path.GetFileNameWithoutExtension(file), FilePath = file, Type = System.IO.Path.GetExtension(file) });
            }

            // Open documents come first. EndsWith ignores case, so a file ending in ".DWG" is
            // listed too. The two lists are separate collections.
            DocumentsFrom = new ObservableCollection<DocumentViewModel>(mainWindowViewModel.Documents.Where(x => x.FilePath.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase)).ToList());
            DocumentsTo = new ObservableCollection<DocumentViewModel>(mainWindowViewModel.Documents.Where(x => x.FilePath.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase)).ToList());

            // A scanned file whose exact path is already among the open documents is skipped, so
            // it is listed once. The check uses DocumentsFrom only, which always holds the same
            // paths as DocumentsTo.
            foreach (var one in docs)
            {
                if(one.FilePath.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase) && !DocumentsFrom.Select(x=>x.FilePath).Contains(one.FilePath))
                {
                    DocumentsFrom.Add(one);
                    DocumentsTo.Add(one);
                }
            }
        }

    }
}
