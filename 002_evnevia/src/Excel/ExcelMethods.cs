/*
 * Exports view-model lists to .xlsx workbooks with SpreadsheetLight. It produces three kinds of
 * report: an item report with fixed columns plus caller-chosen property columns, a cable list
 * whose length column is summed from named routes, and a conduit list expanded with periodic
 * components read from conduit XML files. Each export asks for a target path in a save dialog,
 * writes headers in row 1 with the header style and data from row 2 with the bordered common
 * style, then tries to drop the default "Sheet1" and saves. The returned string is the saved path,
 * or empty when the dialog is cancelled or any step fails. Failures are shown in a message box,
 * and those caught by the outer handler are also logged to a file in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using evnevia.Logs;
using evnevia.ViewModels;
using evnevia.ViewModels.CableList;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.FloorPlans;
using Microsoft.Win32;
using SpreadsheetLight;
using Color = System.Drawing.Color;

namespace evnevia.Excel
{
    public static class ExcelMethods
    {
        /// <summary>
        /// Writes one row per item under eleven fixed headers followed by one header per entry of
        /// properties, so the dynamic columns start at column 12 in the order given. Returns the
        /// chosen path after a successful save. Returns empty if the user cancels, if saving throws
        /// IOException (shown to the user), or if anything else throws (logged).
        /// </summary>
        public static string CreateReport(List<GalririoItemViewModel> items, List<string> properties)
        {
            // Stays empty unless SaveAs succeeds, so callers can test it to learn whether a file
            // was written.
            var tempFile = string.Empty;
            try
            {
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
                };

                // ShowDialog returns bool?, and comparing with true treats both false and null as
                // a cancel, which skips the export and returns empty.
                if (saveFileDialog.ShowDialog() == true)
                {
                    var propertyHeaders = new List<string>
                    {
                        "Type",
                        "Number",
                        "Sysname",
                        "Manufacturer",
                        "Model",
                        "Description",
                        "Quantity",
                        "Location",
                        "Power",
                        "IP",
                        "DWG",
                    };
                    // Appending the requested names keeps propertyHeaders.Count equal to the last
                    // written column, which AutoFitColumn relies on below; two extra properties
                    // give 11 + 2 = 13 columns.
                    propertyHeaders.AddRange(properties);
                    using (var sl = new SLDocument())
                    {
                        // Styles are created from this document, so they are registered with it
                        // and have to be made again for every new SLDocument.
                        var headerStyle = ExcelStyles.GetHeaderStyle(sl);
                        var commonStyle = ExcelStyles.GetCommonStyle(sl);

                        // index is the 1-based column number, since SpreadsheetLight counts rows
                        // and columns from 1.
                        var index = 1;
                        foreach (var header in propertyHeaders)
                        {
                            sl.SetCellValue(1, index, header);
                            sl.SetCellStyle(1, index, headerStyle);
                            index++;
                        }

                        // Row 1 holds the headers, so data rows start at 2.
                        var rIndex = 2;
                        foreach (var item in items)
                        {
                            sl.SetCellValue(rIndex, 1, item.Type);
                            sl.SetCellStyle(rIndex, 1, commonStyle);
                            sl.SetCellValue(rIndex, 2, item.Number);
                            sl.SetCellStyle(rIndex, 2, commonStyle);
                            sl.SetCellValue(rIndex, 3, item.Sysname);
                            sl.SetCellStyle(rIndex, 3, commonStyle);
                            sl.SetCellValue(rIndex, 4, item.Manufacturer);
                            sl.SetCellStyle(rIndex, 4, commonStyle);
                            sl.SetCellValue(rIndex, 5, item.Model);
                            sl.SetCellStyle(rIndex, 5, commonStyle);
                            sl.SetCellValue(rIndex, 6, item.Description);
                            sl.SetCellStyle(rIndex, 6, commonStyle);
                            sl.SetCellValue(rIndex, 7, item.Quantity);
                            sl.SetCellStyle(rIndex, 7, commonStyle);
                            sl.SetCellValue(rIndex, 8, item.Location);
                            sl.SetCellStyle(rIndex, 8, commonStyle);
                            sl.SetCellValue(rIndex, 9, item.Power);
                            sl.SetCellStyle(rIndex, 9, commonStyle);
                            sl.SetCellValue(rIndex, 10, item.IP);
                            sl.SetCellStyle(rIndex, 10, commonStyle);
                            sl.SetCellValue(rIndex, 11, item.DWG);
                            sl.SetCellStyle(rIndex, 11, commonStyle);

                            // Reset for every item so the property cells line up with their
                            // headers: the k-th entry of properties (counting from 0) goes to
                            // column 12 + k.
                            index = 12;
                            var myprops = item.Properties;
                            foreach (var property in properties)
                            {
                                // Takes the first entry whose Key equals the requested name; later
                                // entries with the same Key are ignored, and a missing key gives
                                // null.
                                var data =
                                    item.Properties.FirstOrDefault(x =>
                                        x.Key == property);
                                if (data != null)
                                {
                                    // Only entries typed "Parameter" or "Project Attribute" get
                                    // their Value written; an entry of any other Type still gets
                                    // the border but leaves the cell without a value.
                                    if (data.Type == "Parameter")
                                    {
                                        sl.SetCellValue(rIndex, index, data.Value);
                                    }
                                    else if (data.Type == "Project Attribute")
                                    {
                                        sl.SetCellValue(rIndex, index, data.Value);
                                    }
                                    sl.SetCellStyle(rIndex, index, commonStyle);
                                }
                                else
                                {
                                    // A property the item lacks still gets an empty bordered cell,
                                    // so the grid has no gaps.
                                    sl.SetCellValue(rIndex, index, string.Empty);
                                    sl.SetCellStyle(rIndex, index, commonStyle);
                                }
                                index ++;
                            }
                            rIndex++;
                        }
                        
                        // Widths are fitted over every header column, the fixed ones and the
                        // dynamic ones.
                        sl.AutoFitColumn(1, propertyHeaders.Count);
                        // Heights are fitted from the first data row to the last used row reported
                        // by the worksheet statistics.
                        sl.AutoFitRow(2, sl.GetWorksheetStatistics().EndRowIndex);

                        // The delete of the default sheet runs in its own try, so a failure there
                        // does not stop the save.
                        try
                        {
                            sl.DeleteWorksheet("Sheet1");
                        }
                        catch
                        {
                            // ignored
                        }

                        try
                        {
                            // tempFile is set only after SaveAs returns, so a failed save leaves
                            // the return value empty.
                            sl.SaveAs(saveFileDialog.FileName);
                            tempFile = saveFileDialog.FileName;
                        }
                        catch (IOException ex)
                        {
                            // Only IOException is caught here; any other failure from SaveAs
                            // reaches the outer catch and is logged.
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every export logs to this same file, inside a GALRIRIO folder under the user's
                // temp path.
                var tempFilePath = Path.Combine(Path.GetTempPath(), "GALRIRIO", "galririo-pm.txt");
                Logging.LogException(tempFilePath, ex);
                MessageBox.Show("An error has occurred. Logs can be found at the following path: " + tempFilePath +
                                ". Please send this file to support@vendor.example", "Error");
            }


            return tempFile;
        }

        /// <summary>
        /// Writes fifteen columns per connection on a worksheet named "Cable List". The routes list
        /// supplies lengths that replace column 13 when the cable's length text names known routes.
        /// The return value follows CreateReport, except that any exception from SaveAs is shown in
        /// a message box and not logged.
        /// </summary>
        public static string CreateCableList(List<ConnectionViewModel> items, List<RouteViewModel> routes)
        {
            var tempFile = string.Empty;
            try
            {
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    var headers = new List<string>
                    {
                        "CableNumber",
                        "SysnameOut",
                        "ConnectorOut",
                        "PortOut",
                        "LocationOut",
                        "ModelOut",
                        "SysnameIn",
                        "ConnectorIn",
                        "PortIn",
                        "LocationIn",
                        "ModelIn",
                        "Cable Type",
                        "Cable Length",
                        "Cable Routes",
                        "DWG"
                    };
                    using (var sl = new SLDocument())
                    {
                        // Cell data goes to the sheet added here, and the default "Sheet1" is
                        // removed before saving.
                        sl.AddWorksheet("Cable List");
                        var index = 1;
                        var headerStyle = ExcelStyles.GetHeaderStyle(sl);
                        foreach (var header in headers)
                        {
                            sl.SetCellValue(1, index, header);
                            sl.SetCellStyle(1, index, headerStyle);
                            index++;
                        }

                        var rIndex = 2;
                        var commonStyle = ExcelStyles.GetCommonStyle(sl);

                        // Holds the route names of the current cable. It is reassigned on every
                        // row, so names from the previous cable never carry over.
                        var tempProps = new List<string>();
                        foreach (var item in items)
                        {
                            sl.SetCellValue(rIndex, 1, item.CableNumber);
                            sl.SetCellValue(rIndex, 2, item.SysnameOut);
                            sl.SetCellValue(rIndex, 3, item.ConnectorOut);
                            sl.SetCellValue(rIndex, 4, item.PortOut);
                            sl.SetCellValue(rIndex, 5, item.LocationOut);
                            sl.SetCellValue(rIndex, 6, item.ModelOut);
                            sl.SetCellValue(rIndex, 7, item.SysnameIn);
                            sl.SetCellValue(rIndex, 8, item.ConnectorIn);
                            sl.SetCellValue(rIndex, 9, item.PortIn);
                            sl.SetCellValue(rIndex, 10, item.LocationIn);
                            sl.SetCellValue(rIndex, 11, item.ModelIn);
                            sl.SetCellValue(rIndex, 12, item.CableType);
                            sl.SetCellValue(rIndex, 13, item.CableLength);
                            sl.SetCellValue(rIndex, 14, item.CableLength);
                            sl.SetCellValue(rIndex, 15, item.DWG);
                            tempProps = new List<string>();
                            // CableLength is read as a comma-separated list of route model names;
                            // a null leaves the list empty, so the total stays 0.
                            if (item.CableLength != null) tempProps = item.CableLength.Split(',').ToList();
                            // Running total of the matched route lengths for this row.
                            var tempVal = 0d;

                            // Spaces around a name are ignored. A name with no matching route, or a
                            // Length that does not parse, throws inside the try and is skipped.
                            // For "A, B" with lengths 10 and 2.5 plus an unknown "C", the sum is 12.5.
                            foreach (var trace in tempProps)
                                try
                                {
                                    tempVal = tempVal +
                                              Convert.ToDouble(routes.Where(x => x.Model == trace.Trim()).First().Length);
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }

                            // A total of 0 (no names, none matched, or lengths adding to 0) falls
                            // back to the raw text, which overwrites the value written to column
                            // 13 above; "A, B" summing to 12.5 writes the text "12.5", while "X"
                            // with no such route writes "X".
                            if (tempVal != 0)
                                sl.SetCellValue(rIndex, 13, tempVal.ToString());
                            else
                                sl.SetCellValue(rIndex, 13, item.CableLength);
                            // Borders are applied to all fifteen columns after the values are
                            // written.
                            sl.SetCellStyle(rIndex, 1, commonStyle);
                            sl.SetCellStyle(rIndex, 2, commonStyle);
                            sl.SetCellStyle(rIndex, 3, commonStyle);
                            sl.SetCellStyle(rIndex, 4, commonStyle);
                            sl.SetCellStyle(rIndex, 5, commonStyle);
                            sl.SetCellStyle(rIndex, 6, commonStyle);
                            sl.SetCellStyle(rIndex, 7, commonStyle);
                            sl.SetCellStyle(rIndex, 8, commonStyle);
                            sl.SetCellStyle(rIndex, 9, commonStyle);
                            sl.SetCellStyle(rIndex, 10, commonStyle);
                            sl.SetCellStyle(rIndex, 11, commonStyle);
                            sl.SetCellStyle(rIndex, 12, commonStyle);
                            sl.SetCellStyle(rIndex, 13, commonStyle);
                            sl.SetCellStyle(rIndex, 14, commonStyle);
                            sl.SetCellStyle(rIndex, 15, commonStyle);
                            rIndex++;
                        }

                        // 15 matches the number of headers.
                        sl.AutoFitColumn(1, 15);

                        try
                        {
                            sl.DeleteWorksheet("Sheet1");
                        }
                        catch
                        {
                            // ignored
                        }

                        try
                        {
                            sl.SaveAs(saveFileDialog.FileName);
                            tempFile = saveFileDialog.FileName;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var tempFilePath = Path.Combine(Path.GetTempPath(), "GALRIRIO", "galririo-pm.txt");
                Logging.LogException(tempFilePath, ex);
                MessageBox.Show("An error has occurred. Logs can be found at the following path: " + tempFilePath +
                                ". Please send this file to support@vendor.example", "Error");
            }

            return tempFile;
        }

        /// <summary>
        /// Asks first for any number of conduit XML files, then for the target path; cancelling the
        /// first dialog still exports, only without periodic components. It builds a "Conduits"
        /// sheet listing each conduit, followed by its computed components and then the additional
        /// components. It also builds a "Sum" sheet with lengths totalled per conduit model, each
        /// model's components, and component quantities totalled per model.
        /// </summary>
        internal static string CreateConduitList(List<ConduitViewModel> list, List<AdditionalComponentViewModel> components)
        {
            var tempFile = string.Empty;
            try
            {
                // Stays empty unless the user picks files, and then every periodic-component
                // lookup below is skipped.
                var tempPaths = new List<string>();
                var findDialog = new OpenFileDialog
                {
                    Title = "Select all XML files of conduits",
                    DefaultExt = ".xml",
                    Filter = "XML documents (.xml)|*.xml",
                    Multiselect = true
                };
                if (findDialog.ShowDialog() == true)
                {
                    tempPaths = findDialog.FileNames.ToList();
                }

                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*"
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    var path = saveFileDialog.FileName;
                    using (var sl = new SLDocument())
                    {
                        sl.AddWorksheet("Conduits");
                        // The sheet is selected explicitly, so the cell writes that follow land on
                        // it rather than on the default sheet.
                        sl.SelectWorksheet("Conduits");

                        var headerStyle = ExcelStyles.GetHeaderStyle(sl);
                        var commonStyle = ExcelStyles.GetCommonStyle(sl);

                        sl.SetCellValue(1, 1, "Model");
                        sl.SetCellStyle(1, 1, headerStyle);
                        sl.SetCellValue(1, 2, "Quantity");
                        sl.SetCellStyle(1, 2, headerStyle);
                        sl.SetCellValue(1, 3, "DWG");
                        sl.SetCellStyle(1, 3, headerStyle);

                        // index is the next free row on the current sheet, shared by the conduits,
                        // their components and the additional components that follow.
                        var index = 2;
                        foreach (var forEquipmentListItem in list)
                        {
                            sl.SetCellValue(index, 1, forEquipmentListItem.Model);
                            sl.SetCellStyle(index, 1, commonStyle);
                            // Convert.ToDouble takes a decimal length too; text that is not a
                            // number throws, and the outer catch then aborts the whole export.
                            sl.SetCellValue(index, 2, Convert.ToDouble(forEquipmentListItem.Length));
                            sl.SetCellStyle(index, 2, commonStyle);
                            sl.SetCellValue(index, 3, forEquipmentListItem.DWG);
                            sl.SetCellStyle(index, 3, commonStyle);
                            index++;

                            // Each selected XML file is searched separately, so a model defined in
                            // two files yields component rows from both.
                            foreach (var path1 in tempPaths)
                            {
                                var resultList = GetPeriodicComponents(path1, forEquipmentListItem);
                                if (list.Count > 0)
                                {
                                    foreach (var periodicComponentClass in resultList)
                                    {
                                        // Count = ceil(length / period × quantity): length 25,
                                        // period 10 and quantity 2 give 25 / 10 × 2 = 5, while
                                        // length 26 gives 5.2, which rounds up to 6. Component
                                        // rows leave the DWG column blank.
                                        var totalQty =
                                            Math.Ceiling(Convert.ToDouble(forEquipmentListItem.Length) /
                                                Convert.ToDouble(periodicComponentClass.Period) *
                                                Convert.ToDouble(periodicComponentClass.Quantity));
                                        sl.SetCellValue(index, 1, periodicComponentClass.Model);
                                        sl.SetCellStyle(index, 1, commonStyle);
                                        sl.SetCellValue(index, 2, totalQty);
                                        sl.SetCellStyle(index, 2, commonStyle);
                                        index++;
                                    }
                                }
                            }
                        }

                        // Additional components are appended after all conduits with their own
                        // quantity and DWG.
                        foreach (var item in components)
                        {
                            sl.SetCellValue(index, 1, item.Model);
                            sl.SetCellStyle(index, 1, commonStyle);
                            sl.SetCellValue(index, 2, item.Quantity);
                            sl.SetCellStyle(index, 2, commonStyle);
                            sl.SetCellValue(index, 3, item.DWG);
                            sl.SetCellStyle(index, 3, commonStyle);
                            index++;
                        }

                        // Puts the border on every written row once more after the fact. The loop
                        // starts at 2, below the header, and stops at index − 1, the last written
                        // row.
                        for (var i = 2; i < index; i++)
                        {
                            sl.SetCellStyle(i, 1, commonStyle);
                            sl.SetCellStyle(i, 2, commonStyle);
                            sl.SetCellStyle(i, 3, commonStyle);
                        }

                        sl.AutoFitColumn(1, 3);

                        // A second sheet is started; index is reset below, so rows restart under
                        // this sheet's header.
                        sl.AddWorksheet("Sum");
                        sl.SelectWorksheet("Sum");
                        sl.SetCellValue(1, 1, "Model");
                        sl.SetCellStyle(1, 1, headerStyle);
                        sl.SetCellValue(1, 2, "Quantity");
                        sl.SetCellStyle(1, 2, headerStyle);
                        // Collects one entry per distinct Model, in first-seen order, whose Length
                        // is the summed length of every conduit with that model; two "M" conduits
                        // of 10 and 15 become one "M" entry of 25.
                        var tempList = new List<ConduitViewModel>();
                        foreach (var item in list)
                        {
                            // The models already collected; checking them before adding keeps each
                            // model to a single entry.
                            var warnings = tempList.Select(x => x.Model).ToList();
                            if (!warnings.Contains(item.Model))
                            {
                                tempList.Add(new ConduitViewModel
                                {
                                    Model = item.Model,
                                    Length = list.Where(x => x.Model == item.Model)
                                        .Sum(x => Convert.ToDouble(x.Length)).ToString()
                                });
                            }
                        }
                        index = 2;
                        foreach (var item in tempList)
                        {
                            sl.SetCellValue(index, 1, item.Model);
                            sl.SetCellStyle(index, 1, commonStyle);
                            // The summed length is written as a string and read back here, a
                            // fractional total included.
                            sl.SetCellValue(index, 2, Convert.ToDouble(item.Length));
                            sl.SetCellStyle(index, 2, commonStyle);
                            index++;

                            foreach (var path1 in tempPaths)
                            {
                                // Components here are computed from the summed length, so rounding
                                // up happens once per model: two conduits of 12 with period 10 and
                                // quantity 1 give ceil(2.4) = 3 here, against 2 + 2 = 4 on the
                                // Conduits sheet.
                                var resultList = GetPeriodicComponents(path1, item);
                                if (list.Count > 0)
                                {
                                    foreach (var periodicComponentClass in resultList)
                                    {
                                        var totalQty =
                                            Math.Ceiling(Convert.ToDouble(item.Length) /
                                                         Convert.ToDouble(periodicComponentClass.Period) *
                                                         Convert.ToDouble(periodicComponentClass.Quantity));
                                        sl.SetCellValue(index, 1, periodicComponentClass.Model);
                                        sl.SetCellStyle(index, 1, commonStyle);
                                        sl.SetCellValue(index, 2, totalQty);
                                        sl.SetCellStyle(index, 2, commonStyle);
                                        index++;
                                    }
                                }
                            }
                        }


                        // Additional components are grouped by Model with their Quantity summed,
                        // and each group keeps the position where its model first appears.
                        var totals = components
                            .GroupBy(t => t.Model)
                            .Select(t => new
                            {
                                t.Key,
                                Total = t.Sum(item => item.Quantity)
                            });

                        foreach (var item in totals)
                        {
                            sl.SetCellValue(index, 1, item.Key);
                            sl.SetCellStyle(index, 1, commonStyle);
                            sl.SetCellValue(index, 2, item.Total);
                            sl.SetCellStyle(index, 2, commonStyle);
                            index++;
                        }

                        // The same border pass as on the Conduits sheet, two columns wide.
                        for (var i = 2; i < index; i++)
                        {
                            sl.SetCellStyle(i, 1, commonStyle);
                            sl.SetCellStyle(i, 2, commonStyle);
                        }

                        sl.AutoFitColumn(1, 2);

                        try
                        {
                            sl.DeleteWorksheet("Sheet1");
                        }
                        catch
                        {
                            // ignored
                        }

                        try
                        {
                            sl.SaveAs(path);
                            tempFile = path;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var tempFilePath = Path.Combine(Path.GetTempPath(), "GALRIRIO", "galririo-pm.txt");
                Logging.LogException(tempFilePath, ex);
                MessageBox.Show("An error has occurred. Logs can be found at the following path: " + tempFilePath +
                                ". Please send this file to support@vendor.example", "Error");
            }

            return tempFile;
        }
        
        /// <summary>
        /// Loads one XML file and returns the PeriodicComponent entries of the first
        /// /Conduits/Conduit element whose Model attribute equals the conduit's Model. Returns an
        /// empty list when no conduit matches or when the match has no PeriodicComponents child.
        /// Values stay as text, and callers convert Period and Quantity to numbers. A file that
        /// cannot be loaded throws to the caller.
        /// </summary>
        public static List<PeriodicComponentClass> GetPeriodicComponents(string xmlPath, ConduitViewModel cr)
        {
            var tempList = new List<PeriodicComponentClass>();
            var xml = new System.Xml.XmlDocument();
            // With no resolver, external resources the document refers to, such as DTDs or
            // external entities, are not fetched.
            xml.XmlResolver = null;
            xml.Load(xmlPath);
            var root = xml.SelectNodes("/Conduits/Conduit").Cast<System.Xml.XmlNode>()
                .FirstOrDefault(x => x.Attributes?["Model"]?.Value == cr.Model);
            if (root == null)
            {
                return tempList;
            }

            // The indexer returns the first child element with this name, or null if there is
            // none.
            var children = root["PeriodicComponents"];
            if (children != null)
            {
                var nodes = children.ChildNodes;

                // Only children named PeriodicComponent are read; comments, whitespace and other
                // elements are skipped.
                foreach (System.Xml.XmlNode node in nodes)
                    if (node.Name == "PeriodicComponent")
                    {
                        var temp = new PeriodicComponentClass();
                        var nans = node.ChildNodes;

                        // Children other than Model, Period and Quantity are ignored. A missing
                        // child leaves that property null, and a repeated one keeps its last
                        // value.
                        foreach (System.Xml.XmlNode m in nans)
                        {
                            if (m.Name == "Model")
                            {
                                temp.Model = m.InnerText;
                            }

                            if (m.Name == "Period")
                            {
                                temp.Period = m.InnerText;
                            }

                            if (m.Name == "Quantity")
                            {
                                temp.Quantity = m.InnerText;
                            }
                        }

                        tempList.Add(temp);
                    }
            }

            return tempList;
        }
        
        /// <summary>
        /// Text values of one PeriodicComponent element; in the count formula Period divides the
        /// conduit length and Quantity multiplies the result.
        /// </summary>
        public class PeriodicComponentClass
        {
            public string Model { get; set; }
            public string Period { get; set; }
            public string Quantity { get; set; }
        }
    }
}
