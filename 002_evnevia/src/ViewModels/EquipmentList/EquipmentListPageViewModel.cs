/*
 * Holds the equipment list for a drawing. GetInfo reads items from a file path, and each item is
 * wrapped in a GalririoItemViewModel tagged with that path in DWG. The wrapped items either fill
 * the Devices collection or come back as separate lists. UpdateDevices clears Devices and refills
 * it, either from the document node that MainWindowViewModel reports as selected or from a given
 * path. Column visibility flags live in the application settings and are saved on every change.
 * Only the MainWindowViewModel constructor sets _mvm and creates the mouse-up, copy and sync
 * commands.
 */
using galririo_engine.CadInteraction;
using galririo_engine.Models.EquipmentList;
using evnevia.Commands;
using evnevia.Commands.EquipmentList;
using evnevia.ViewModels;
using evnevia.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace evnevia.ViewModels.EquipmentList
{
    public class EquipmentListPageViewModel : BaseViewModel
    {
        private GalririoItemViewModel selectedItem;

        /// <summary>
        /// Owning main window view model. It is handed to every item view model and used to find
        /// the selected document node. It stays null when the parameterless constructor is used.
        /// </summary>
        public MainWindowViewModel _mvm { get; }

        public ICommand ScanDrawingEquipmentListCommand { get; }
        
        public ICommand LeftMouseUpCommand { get; }
        
        public ICommand CopyDevicesToCommand { get; }
        
        public ICommand SyncAttributesCommand { get; }       
        
        public ObservableCollection<GalririoItemViewModel> Devices { get; set; }

        public GalririoItemProperties OptionsWindow { get; set; }


        /// <summary>
        /// Each *Visible property reads and writes its own settings entry and saves the settings at
        /// once. It then raises a change notification so bound columns update.
        /// </summary>
        public bool TypeVisible
        {
            get
            {
                return Properties.Settings.Default.TypeVisible;
            }
            set
            {
                Properties.Settings.Default.TypeVisible = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("TypeVisible");
            }
        }

        public bool ManufacturerVisible
        {
            get
            {
                return Properties.Settings.Default.ManufacturerVisible;
            }
            set
            {
                Properties.Settings.Default.ManufacturerVisible = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("ManufacturerVisible");
            }
        }

        public bool ModelVisible
        {
            get
            {
                return Properties.Settings.Default.ModelVisible;
            }
            set
            {
                Properties.Settings.Default.ModelVisible = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("ModelVisible");
            }
        } 
        
        public bool QuantityVisible
        {
            get
            {
                return Properties.Settings.Default.QuantityVisible;
            }
            set
            {
                Properties.Settings.Default.QuantityVisible = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("QuantityVisible");
            }
        } 
        
        public bool PowerVisible
        {
            get
            {
                return Properties.Settings.Default.PowerVisible;
            }
            set
            {
                Properties.Settings.Default.PowerVisible = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("PowerVisible");
            }
        } 
        
        public bool LocationVisible
        {
            get
            {
                return Properties.Settings.Default.LocationVisible;
            }
            set
            {
                Properties.Settings.Default.LocationVisible = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("LocationVisible");
            }
        }  
        
        public bool IpVisible
        {
            get
            {
                return Properties.Settings.Default.IpVisible;
            }
            set
            {
                Properties.Settings.Default.IpVisible = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("IpVisible");
            }
        }         
        /// <summary>
        /// Backed by the ShowPropertiesDevices setting. Unlike the column flags, it raises no
        /// change notification, so bindings see a new value only when they read it again.
        /// </summary>
        public bool ShowDrawingEquipmentList
        {
            get
            {
                return Properties.Settings.Default.ShowPropertiesDevices;
            }
            set
            {
                Properties.Settings.Default.ShowPropertiesDevices = value;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Raises the SelectedItem notification on every set, even when the value is unchanged.
        /// </summary>
        public GalririoItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Only the scan command and an empty Devices exist here; _mvm and the other commands stay
        /// null.
        /// </summary>
        public EquipmentListPageViewModel()
        {
            ScanDrawingEquipmentListCommand = new ScanDrawingEquipmentListCommand(this);
            Devices = new ObservableCollection<GalririoItemViewModel>();
        }

        public EquipmentListPageViewModel(MainWindowViewModel mvm)
        {
            ScanDrawingEquipmentListCommand = new ScanDrawingEquipmentListCommand(this);
            Devices = new ObservableCollection<GalririoItemViewModel>();

            _mvm = mvm;
            
            LeftMouseUpCommand = new LeftMouseUpCommand(this);
            
            CopyDevicesToCommand = new CopyDevicesToCommand(this);

            SyncAttributesCommand = new SyncAttributesCommand(this);
        }

        /// <summary>
        /// Devices is cleared first, so when no node is selected the list ends up empty instead of
        /// keeping the previous drawing's items.
        /// </summary>
        public void UpdateDevices()
        {
            Devices.Clear();

            // FindSelectedNode searches a snapshot list of the document nodes. dwg.Path is both
            // the file that is read and the DWG tag put on each item.
            var dwg = _mvm.FindSelectedNode(_mvm.DocumentNodes.ToList());

            if (dwg != null)
            {
                var items = GetInfo.GetItems(dwg.Path, true);

                foreach (var item in items)
                {
                    Devices.Add(new GalririoItemViewModel(item, _mvm)
                    {
                        DWG = dwg.Path
                    });
                }
            }
        }

        /// <summary>
        /// Same clear and refill as above, but for an explicit file, without consulting the
        /// selected node.
        /// </summary>
        public void UpdateDevices(string filePath)
        {
            Devices.Clear();

            var items = GetInfo.GetItems(filePath, true);

            foreach (var item in items)
            {
                Devices.Add(new GalririoItemViewModel(item, _mvm)
                {
                    DWG = filePath
                });
            }
        }

        /// <summary>
        /// Builds a separate list and leaves Devices untouched. removeCopy goes straight to
        /// GetInfo.GetItems, and its default of true matches what UpdateDevices passes.
        /// </summary>
        public List<GalririoItemViewModel> GetDevices(string filePath, bool removeCopy = true)
        {
            List<GalririoItemViewModel> devices = new List<GalririoItemViewModel>();

            var items = GetInfo.GetItems(filePath, removeCopy);

            foreach (var item in items)
            {
                var device = new GalririoItemViewModel(item, _mvm);
                device.DWG = filePath;
                devices.Add(device);
            }

            return devices;
        }

        /// <summary>
        /// Like GetDevices, but reads through GetInfo.GetItemsWithDuplicates and tags each item
        /// with filePath the same way.
        /// </summary>
        public List<GalririoItemViewModel> GetDevicesWithDuplucates(string filePath)
        {
            List<GalririoItemViewModel> devices = new List<GalririoItemViewModel>();

            var items = GetInfo.GetItemsWithDuplicates(filePath);

            foreach (var item in items)
            {
                var device = new GalririoItemViewModel(item, _mvm);
                device.DWG = filePath;
                devices.Add(device);
            }

            return devices;
        }

    }
}
