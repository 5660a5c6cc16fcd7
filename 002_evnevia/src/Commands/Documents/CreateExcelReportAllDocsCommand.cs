/*
 * Builds an Excel equipment report from the devices of one or more drawings and merges entries
 * that appear in several drawings. Execute resolves its parameter into document nodes the same way
 * the cable-list command does, then reads each .dwg's devices with copies removed. At top level,
 * option items are skipped. Device, Patch Panel, Termination Panel and Rack items are kept once
 * per Sysname, together with their options and a joined list of drawings. All other items are
 * combined by Type, Model and Description, with their quantities summed. The merged list and the
 * widest property key list go to the Excel writer, followed by the quick-link, tree refresh and
 * message steps.
 */
using evnevia.ViewModels;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.Files;
using evnevia.Excel;
using evnevia.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System;
using System.Windows;

namespace evnevia.Commands.Documents
{
    public class CreateExcelReportAllDocsCommand : BaseCommand
    {
        private MainWindowViewModel _mainWindowViewModel;

        public CreateExcelReportAllDocsCommand(MainWindowViewModel mainWindowViewModel)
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
                    documents = _mainWindowViewModel.GetDocumentNodes(node);
                }
            }
            else
            {
                FileViewModel file = parameter as FileViewModel;

                if (file != null && file != null)
                {
                    documents.Add(new DocumentNodeViewModel { Path = file.FilePath });
                }
                else
                {
                    FolderViewModel folder = parameter as FolderViewModel;

                    if (folder != null && folder != null)
                    {
                        List<string> documentsPath = FolderHierarchyBuilder.FindDwgFiles(folder.Path);
                        documentsPath = documentsPath.Distinct().ToList();

                        foreach (string docPath in documentsPath)
                        {
                            documents.Add(new DocumentNodeViewModel { Path = docPath });
                        }
                    }
                    else
                    {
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

            List<GalririoItemViewModel> devices = new List<GalririoItemViewModel>();
            // Column headers for the property section; this holds the key list of whichever device
            // has had the most properties so far.
            List<string> propertyFullColumn = new List<string>();

            foreach (DocumentNodeViewModel document in documents)
            {
                if (document.Path.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    List<GalririoItemViewModel> docDevices = _mainWindowViewModel.EquipmentListPageViewModel.GetDevices(document.Path, removeCopy: true);

                    foreach (GalririoItemViewModel aviItem in docDevices)
                    {
                        List<string> propertyColumnKeys = aviItem.Properties.Select(x => x.Key).ToList();

                        // The list is replaced only by a strictly longer one; for example, keys of
                        // 3, then 5, then 4 items leave the 5-key list. This runs for every
                        // device, option types included, before any filtering.
                        if (propertyFullColumn.Count < propertyColumnKeys.Count)
                        {
                            propertyFullColumn.Clear();
                            propertyFullColumn.AddRange(propertyColumnKeys);
                        }

                        // Top-level Hard Option and Soft Option items are dropped here; options
                        // enter the report only through the HardOptions and SoftOptions of the
                        // item that owns them, below.
                        if (aviItem.Type != "Hard Option" && aviItem.Type != "Soft Option")
                        {
                            if (aviItem.Type != "Device" && aviItem.Type != "Patch Panel" && aviItem.Type != "Termination Panel" && aviItem.Type != "Rack")
                            {
                                // Other items merge by Type, Model and Description. The first item
                                // stored is the one whose Quantity is updated, so that object is
                                // changed in place.
                                if (devices.Where(x => x.Type == aviItem.Type && x.Model == aviItem.Model && x.Description == aviItem.Description).Count() > 0)
                                {
                                    GalririoItemViewModel tempItem = devices.Where(x => x.Type == aviItem.Type && x.Model == aviItem.Model && x.Description == aviItem.Description).First();
                                    // Quantities are strings and are summed as 64-bit integers;
                                    // for example "3" and "2" give "5". An empty or non-numeric
                                    // quantity counts as 0.
                                    long.TryParse(aviItem.Quantity, out var quantity);
                                    long.TryParse(tempItem.Quantity, out var tempQuantity);
                                    tempItem.Quantity = (quantity + tempQuantity).ToString();
                                    continue;
                                }
                                else
                                {
                                    devices.Add(aviItem);
                                }
                            }
                            else
                            {
                                // These panel and rack types are unique by Sysname: the first one
                                // seen is added together with its options, and later ones with the
                                // same Sysname add nothing here.
                                if (!devices.Select(x => x.Sysname).ToList().Contains(aviItem.Sysname))
                                {
                                    devices.Add(aviItem);

                                    foreach (GalririoItemViewModel hardIviItem in aviItem.HardOptions)
                                        devices.Add(hardIviItem);

                                    foreach (GalririoItemViewModel softIviItem in aviItem.SoftOptions)
                                        devices.Add(softIviItem);
                                }

                                try
                                {
                                    // Records each extra drawing for a Sysname. DWG.Contains is a
                                    // substring test; for example, DWG "A.dwg" followed by "B.dwg"
                                    // gives "A.dwg\rB.dwg", while a repeat of "A.dwg" changes
                                    // nothing. Errors inside, such as a null DWG, are swallowed
                                    // and leave the item as it was.
                                    if (devices.Select(x => x.Sysname).ToList().Contains(aviItem.Sysname) && !devices.Where(x => x.Sysname == aviItem.Sysname).First().DWG.Contains(aviItem.DWG))
                                    {
                                        GalririoItemViewModel tempItem = devices.Where(x => x.Sysname == aviItem.Sysname).First();
                                        tempItem.DWG += "\r" + aviItem.DWG;
                                    }
                                }
                                catch { }

                                continue;
                            }
                        }
                    }
                }
            }

            try
            {
                // Devices are passed in insertion order, so options follow their owner;
                // propertyFullColumn stays empty if no device was read.
                string filePath = ExcelMethods.CreateReport(devices, propertyFullColumn);

                if (Settings.Default.SaveReportsToQuickLinks && !string.IsNullOrEmpty(filePath))
                {
                    AddToQuickLinksCommand command = new AddToQuickLinksCommand(_mainWindowViewModel);
                    command.Execute(new FileViewModel(filePath));
                }

                bool isUpdateFolders = false;
                foreach (FolderViewModel folder in _mainWindowViewModel.RootFolders)
                {
                    // Prefix test on the saved path: a match with any root folder refreshes the
                    // tree once so that the report shows up.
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
                // Errors from writing or from the follow-up steps surface only as their message,
                // and the finally clears the cursor override.
                MessageBox.Show(ex.Message);
            }
            finally { Mouse.OverrideCursor = null; }
        }
    }
}
