/*
 * A WPF dialog that lists the drawing files under the equipment page's root folders and copies a
 * set of devices into the ones the user selects. The two-argument constructor stores the items and
 * page view model, then fills the list with every .dwg file found by a depth-first walk of the
 * folder tree. On the button click, entries of type "Device" become Device objects, and
 * CreateDevices.CopyDevices runs once per selected file. The parameterless constructor leaves both
 * fields unset and the list empty.
 */
using System.Windows;
using System.Windows.Controls;
using galririo_engine.Models.EquipmentList;
using galririo_engine.CadInteraction;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.Files;
using System.Collections.Generic;
using System;

namespace evnevia.Views
{
    public partial class CopyDevices : Window
    {
        List<GalririoItemViewModel> devices;
        EquipmentListPageViewModel equipmentListPageViewModel;

        public CopyDevices()
        {
            InitializeComponent();
        }

        public CopyDevices(List<GalririoItemViewModel> devices, EquipmentListPageViewModel equipmentListPageViewModel)
        {
            InitializeComponent();
            this.devices = devices;
            this.equipmentListPageViewModel = equipmentListPageViewModel;
            // The list is built once here, so folders or files added later do not appear while the
            // dialog is open.
            DrawingListView.ItemsSource = GetEditableFiles();
        }

        public List<FileViewModel> GetEditableFiles()
        {
            var result = new List<FileViewModel>();

            foreach (var rootFolder in equipmentListPageViewModel._mvm.RootFolders)
            {
                CollectEditableFilesRecursive(rootFolder, result);
            }

            return result;
        }

        private void CollectEditableFilesRecursive(FolderViewModel folder, List<FileViewModel> result)
        {
            foreach (var file in folder.Files)
            {
                // The extension test ignores case, so "plan.DWG" is included, and null entries are
                // skipped.
                if (file != null && file.FilePath.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(file);
                }
            }

            // Each folder's own files are added before its subfolders' files, so the list follows
            // the tree's order.
            foreach (var subFolder in folder.SubFolders)
            {
                CollectEditableFilesRecursive(subFolder, result);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            List<Device> devices = new List<Device>();
            foreach (var device in this.devices)
            {
                // The comparison is case-sensitive, and entries of any other type are left out of
                // the copy.
                if (device.Type == "Device")
                {
                    var galririoDevice = new Device
                    {
                        Sysname = device.Sysname,
                        Manufacturer = device.Manufacturer,
                        Model = device.Model,
                        Power = Convert.ToDouble(device.Power),
                        Description = device.Description,
                        IP = device.IP,
                        Location = device.Location
                    };

                    devices.Add(galririoDevice);
                }
            }

            foreach (var file in DrawingListView.SelectedItems)
            {
                if (file is FileViewModel fileModel)
                {
                    // The same device list goes into every selected file, and the source is the
                    // page's currently selected item's DWG.
                    CreateDevices.CopyDevices(equipmentListPageViewModel.SelectedItem.DWG, fileModel.FilePath, devices);
                }
            }

            // This message appears even when no file was selected.
            MessageBox.Show("Done");
        }
    }
}
