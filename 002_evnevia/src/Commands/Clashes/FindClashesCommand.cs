/*
 * Rebuilds the clash list from every drawing found under the main window's root folders. It
 * gathers distinct drawing paths, reads cable connections and device items from each .dwg file,
 * and then runs four checks in turn. The checks look for cable numbers that occur more than once,
 * cables that share an input or an output endpoint, devices with one system name but different
 * option counts, and such devices with different manufacturers or models. Each finding is appended
 * as a ClashViewModel to the page's Clashes collection.
 */
using evnevia.Models;
using evnevia.SQLite;
using evnevia.ViewModels;
using evnevia.ViewModels.CableList;
using evnevia.ViewModels.Clashes;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.Files;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;

namespace evnevia.Commands.Clashes
{
    internal class FindClashesCommand : BaseCommand
    {
        private ClashesPageViewModel _clashesPageViewModel;
        public FindClashesCommand(ClashesPageViewModel clashesPageViewModel)
        {
            _clashesPageViewModel = clashesPageViewModel;
        }
        public override void Execute(object parameter)
        {
            // Clearing first means the page shows only the findings of this run, so running the
            // command twice doesn't list every clash twice.
            _clashesPageViewModel.Clashes.Clear();

            List<string> listDwgFiles = new List<string>();

            foreach (var folder in _clashesPageViewModel._mvm.RootFolders)
            {

                listDwgFiles.AddRange(FolderHierarchyBuilder.FindDwgFiles(folder.Path));

            }
            // Distinct drops a path returned by more than one root folder, so that drawing isn't
            // read twice and its cables don't appear as duplicates of themselves. The comparison
            // is exact, so two spellings of one path that differ only in case both stay.
            listDwgFiles = listDwgFiles.Distinct().ToList();
          
            MainWindowViewModel _mvm = _clashesPageViewModel._mvm;

         
            List<ConnectionViewModel> connections = new List<ConnectionViewModel>();

            foreach (var dwg in listDwgFiles)
            {
                // The match ignores case, as the folder search does, so a file ending in ".DWG"
                // is read too.
                if (dwg.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    // Cables from all drawings are pooled into one list, so the checks below can't
                    // tell which drawing an entry came from.
                    List<ConnectionViewModel> dwgCables = _mvm.CableListPageViewModel.GetCables(dwg);

                    connections.AddRange(dwgCables);

                }
            }
            List<GalririoItemViewModel> devices = new List<GalririoItemViewModel>();

            // Devices are read in a second pass over the same distinct paths, with the same
            // case-insensitive extension test.
            foreach (var dwg in listDwgFiles)
            {
                if (dwg.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                {

                    List<GalririoItemViewModel> dwgDevices = _mvm.EquipmentListPageViewModel.GetDevicesWithDuplucates(dwg);
                    
                    devices.AddRange(dwgDevices);

                }
            }

            // Grouping counts entries in the pooled list. For example, cable W12 read from two
            // drawings forms a group of two and gives one clash.
            var duplicatedCableNumbers = connections
                                            .GroupBy(x => x.CableNumber)
                                            .Where(g => g.Count() > 1)
                                            .Select(y => y) // get duplicated values only 
                                            .ToList();
            // One clash is added per duplicated number, however many copies the group holds.
            foreach (var duplicated in duplicatedCableNumbers)
            {
                _clashesPageViewModel.Clashes.Add(new ClashViewModel()
                {
                    Description = "The cable " + duplicated.First().CableNumber + " exists in several drawings"
                });
            }



            List<string> duplicatedCables = new List<string>();
            // Every cable matches itself, so a count above one means at least one other cable has
            // the same input triple or the same output triple. Inputs are compared only with
            // inputs and outputs only with outputs.
            foreach (ConnectionViewModel cable in connections)
            {
                List<ConnectionViewModel> conn1 = connections.Where(i =>
                i.SysnameIn == cable.SysnameIn &&
                i.ConnectorIn == cable.ConnectorIn &&
                i.PortIn == cable.PortIn).ToList();

                List<ConnectionViewModel> conn2 = connections.Where(i =>
                i.SysnameOut == cable.SysnameOut &&
                i.ConnectorOut == cable.ConnectorOut &&
                i.PortOut == cable.PortOut).ToList();


                if (conn1.Count > 1 || conn2.Count > 1)
                {
                    // The input-side group is listed, or the output-side group when only that
                    // side is shared.
                    duplicatedCables.Add(string.Join(", ", (conn1.Count > 1 ? conn1 : conn2).Select(x => x.CableNumber))??"");
                }

            }
            // Where keeps the order of connections, so every cable in a shared group builds the
            // same joined text. If A and B share an input port, both add "A, B", and Distinct
            // leaves a single clash.
            duplicatedCables = duplicatedCables.Distinct().ToList();
            foreach (var item in duplicatedCables)
            {
                _clashesPageViewModel.Clashes.Add(new ClashViewModel()
                {
                    Description = "These cables " + item + " use the same connector"
                });

            }
            //
            // Check devices with the same name but a different number of options and a different model
            //
            var duplicatedDevices = devices
                                       .GroupBy(x => x.Sysname)
                                       .Where(g => g.Count() > 1) // group devices with the same sysnames
                                       .Select(y => y) // get duplicated values only 
                                       .ToList();
            
            // The group is checked only when its first item has Type "Device"; the types of the
            // other items are not looked at.
            foreach (var item in duplicatedDevices)
            {
                if (item.First().Type == "Device")
                {
                    // The count per place is hard plus soft options together. Two hard and one
                    // soft, against one hard and two soft, both give 3 and are not reported.
                    var options = item.ToList().Select(x => (x.HardOptions.Count + x.SoftOptions.Count)).ToList(); // create a list of number of options

                    // Reports when any two counts differ, e.g. 2, 2, 3.
                    if (options.Distinct().Count() > 1) // the number of hard and soft options differs
                    {
                        _clashesPageViewModel.Clashes.Add(new ClashViewModel()
                        {
                            Description = "The device " + item.First().Sysname + " exists in several places and contains different quantity of options"
                        });
                    }
                }
            }
            // The same groups are built again for the manufacturer and model check.
            duplicatedDevices = devices
                                       .GroupBy(x => x.Sysname)
                                       .Where(g => g.Count() > 1) // group devices with the same sysnames
                                       .Select(y => y) // get duplicated values only 
                                       .ToList();
            foreach (var item in duplicatedDevices)
            {
                if (item.First().Type == "Device")
                {
                    List<string> manufacturer = item.Select(x => x.Manufacturer).ToList(); //  create a list of manifacturer
                    List<string> model = item.Select(x => x.Model).ToList(); // create a list of models

                    // Reports when any two places differ in manufacturer or in model, e.g. the
                    // same maker with two models.
                    if (manufacturer.Distinct().Count() > 1 ||
                        model.Distinct().Count() > 1)
                    {
                        // One clash is added per system name, even when both manufacturer and
                        // model differ. A device that also differs in option count gets a second
                        // clash from the loop above.
                        _clashesPageViewModel.Clashes.Add(new ClashViewModel()
                        {
                            Description = "The device " + item.First().Sysname + " exists in several places and has different model"
                        });
                    }
                }
            }
        }
    }
}
