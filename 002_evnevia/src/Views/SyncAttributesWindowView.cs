/*
 * Pushes device attributes from a list of item view models into drawing files. On the button
 * click, items of three types become Device records carrying Sysname, IP and Location. Every .dwg
 * file found under the main view model's root folders is then passed to
 * CreateDevices.UpdateAttributes with those records and both checkbox states. Files whose update
 * returns false are listed in a dialog, otherwise a Done message shows, and the window then
 * closes.
 */
using galririo_engine.CadInteraction;
using galririo_engine.Models.EquipmentList;
using evnevia.Views.Additional;
using System;
using System.Collections.Generic;
using System.Windows;
using evnevia.ViewModels;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.Files;

namespace evnevia.Views
{
    public partial class SyncAttributesWindowView : Window
    {
        /// <summary>
        /// Source of the folder tree; only the two-argument constructor sets it, and
        /// GetEditableFiles reads it.
        /// </summary>
        public MainWindowViewModel _mvm { get; }
        private List<GalririoItemViewModel> _devices = new();

        public SyncAttributesWindowView()
        {
            InitializeComponent();
        }

        public SyncAttributesWindowView(MainWindowViewModel mvm, List<GalririoItemViewModel> devices )
        {
            InitializeComponent();
            _mvm = mvm;
            _devices = devices;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var devicesToData = new List<Device>();
            foreach ( var dev in _devices )
            {
                // Exact, case-sensitive match on three type names; items of any other type are
                // written to no file.
                if ( dev.Type == "Device" || dev.Type == "Patch Panel" ||
                     dev.Type == "Termination Panel" )
                {
                    var device = new Device()
                    {
                        Sysname = dev.Sysname,
                        IP = dev.IP,
                        Location = dev.Location
                    };

                    devicesToData.Add(device);
                }
            }

            var errorFiles = new List<string>();
            var editableFiles = GetEditableFiles();
            foreach ( var file in editableFiles )
            {
                // Every file gets the full record list; a false result adds the file's display
                // name to the report.
                var isEdited = CreateDevices.UpdateAttributes(file.FilePath, devicesToData, LocationCheckBox.IsChecked.Value, 
                    IpCheckBox.IsChecked.Value);
                if (!isEdited )
                {
                    errorFiles.Add(file.DisplayName);
                }
            }

            if (errorFiles.Count > 0)
            {
                var listWindow = new InformationListView("These documents have not been updated; they might have been opened.", errorFiles);
                listWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show("Done");
            }
            
            // Runs only after the modal dialog or message box is dismissed, since both block until
            // then.
            this.Close();
        }

        public List<FileViewModel> GetEditableFiles()
        {
            var result = new List<FileViewModel>();

            foreach (var rootFolder in _mvm.RootFolders)
            {
                CollectEditableFilesRecursive(rootFolder, result);
            }

            return result;
        }

        private void CollectEditableFilesRecursive(FolderViewModel folder, List<FileViewModel> result)
        {
            foreach (var file in folder.Files)
            {
                // Null entries are skipped and the extension test ignores case, so "Plan.DWG" is
                // collected.
                if ( file != null && file.FilePath.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase) )
                {
                    result.Add(file);
                }
            }

            // Depth-first: a folder's own files are added before those of its subfolders.
            foreach (var subFolder in folder.SubFolders)
            {
                CollectEditableFilesRecursive(subFolder, result);
            }
        }
    }
}
