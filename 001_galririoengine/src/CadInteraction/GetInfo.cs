/*
 * Scans the model space of a drawing file and returns a sorted equipment list. For each entity,
 * GetAssignment.GetAssignmentFromId contributes any assignment items, and each block reference
 * goes through GetDataDevice.GetDeviceFromBlockReference within the same transaction; items
 * without a Sysname are dropped. Results are sorted by Type, then by Sysname, after which each
 * device's soft and hard options are inserted directly after it. GetItems can skip devices whose
 * Sysname is already listed, while GetItemsWithDuplicates keeps all of them. Both fall back to
 * reading a copy in a Temp folder under Documents when the file cannot be read in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using galririo_engine.Models.EquipmentList;
using Autodesk.AutoCAD.DatabaseServices;

namespace galririo_engine.CadInteraction {
    public static class GetInfo {
        /// <summary>
        /// When removeCopy is true, a block is skipped if any earlier result, whether an assignment
        /// or a device, already has its Sysname, so the first occurrence in model space order wins.
        /// </summary>
        public static List<GalririoItem> GetItems(string fileName, bool removeCopy = true) {
            var allResults = new List<GalririoItem>();

            var useTemp = false;
            var cleanFile = string.Empty;

            using (var db = new Database(false, true)) {
                try {
                    db.ReadDwgFile(fileName, FileShare.Read, true, "");
                }
                catch (Exception) {
                    // If reading in place throws, the drawing is copied into Documents\Temp,
                    // overwriting any copy with the same name, and read from there. useTemp and
                    // cleanFile let the copy be deleted afterwards.
                    var tempPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Temp";
                    if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
                    cleanFile = Path.GetFileName(fileName);
                    var destPath = tempPath + "\\" + cleanFile;
                    File.Copy(fileName, destPath, true);
                    db.ReadDwgFile(destPath, FileShare.Read, true, "");
                    useTemp = true;
                }

                using (var trans = db.TransactionManager.StartTransaction()) {
                    var blockTableRecord =
                        (BlockTable) trans.GetObject(db.BlockTableId, OpenMode.ForRead);

                    var blockTableRec =
                        (BlockTableRecord) trans.GetObject(
                            blockTableRecord[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    foreach (var objId in blockTableRec) {
                        // Exceptions from a single entity, such as a missing attribute tag or an
                        // unparsable POWER value, are swallowed so the rest of model space is
                        // still scanned. That entity contributes nothing after the point where it
                        // failed.
                        try {
                            // Getting Assignment
                            var assignments = GetAssignment.GetAssignmentFromId(trans, objId);
                            allResults.AddRange(assignments);

                            if (objId.ObjectClass.Name == "AcDbBlockReference") {
                                // Getting Device
                                var dataDevice4Location = GetDataDevice.GetDeviceFromBlockReference(db, objId, trans);

                                if (removeCopy)
                                    if (allResults.Select(x => x.Sysname).ToList()
                                        .Contains(dataDevice4Location.Sysname))
                                        continue;

                                if (!string.IsNullOrEmpty(dataDevice4Location.Sysname)) {
                                    // ProjectLocation is the folder of the original path, even
                                    // when the temp copy was the one read.
                                    dataDevice4Location.ProjectLocation = Path.GetDirectoryName(fileName);
                                    dataDevice4Location.Quantity = 1;
                                    dataDevice4Location.GetDescription();
                                    allResults.Add(dataDevice4Location);
                                }
                            }
                        }

                        catch (Exception) {
                            // ignored
                        }
                    }

                    trans.Commit();
                }

                if (useTemp) {
                    // CloseInput(true) loads the whole drawing into memory and releases the temp
                    // file, so the file can be deleted while the Database is still in use.
                    db.CloseInput(true);
                    File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Temp", cleanFile));
                }

                // Sorting happens before the options are inserted, so the options are not sorted
                // themselves but stay grouped under their device.
                allResults = allResults
                    .OrderBy(x => x.Type)
                    .ThenBy(x => x.Sysname).ToList();

                for (var i = 0; i < allResults.Count; i++) {
                    if (!(allResults[i] is Device device)) continue;

                    // Each Insert at i + 1 pushes earlier inserts down, so the options end up in
                    // reverse order with hard before soft. For example, soft S1 and S2 with hard
                    // H1 give Device, H1, S2, S1. The loop then moves on through the inserted
                    // items, and only Device items trigger further insertion.
                    foreach (var option in device.SoftOptions) allResults.Insert(i + 1, option);

                    foreach (var option in device.HardOptions) allResults.Insert(i + 1, option);
                }

                return allResults;
            }
        }

        /// <summary>
        /// Same scan, fallback, sorting and option insertion as GetItems, but every block with a
        /// Sysname is kept, so repeated devices each appear with their own options.
        /// </summary>
        public static List<GalririoItem> GetItemsWithDuplicates(string fileName) {
            
            var allResults = new List<GalririoItem>();

            var useTemp = false;
            var cleanFile = string.Empty;

            using (var db = new Database(false, true)) {
                try {
                    db.ReadDwgFile(fileName, FileShare.Read, true, "");
                }
                catch (Exception) {
                    var tempPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Temp";
                    if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
                    cleanFile = Path.GetFileName(fileName);
                    var destPath = tempPath + "\\" + cleanFile;
                    File.Copy(fileName, destPath, true);
                    db.ReadDwgFile(destPath, FileShare.Read, true, "");
                    useTemp = true;
                }

                using (var trans = db.TransactionManager.StartTransaction()) {
                    var blockTableRecord =
                        (BlockTable) trans.GetObject(db.BlockTableId, OpenMode.ForRead);

                    var blockTableRec =
                        (BlockTableRecord) trans.GetObject(
                            blockTableRecord[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    foreach (var objId in blockTableRec) {
                        try {
                            // Getting Assignment
                            var assignments = GetAssignment.GetAssignmentFromId(trans, objId);
                            allResults.AddRange(assignments);

                            if (objId.ObjectClass.Name == "AcDbBlockReference") {
                                // Getting Device
                                var dataDevice4Location = GetDataDevice.GetDeviceFromBlockReference(db, objId, trans);

                                if (!string.IsNullOrEmpty(dataDevice4Location.Sysname)) {
                                    dataDevice4Location.ProjectLocation = Path.GetDirectoryName(fileName);
                                    dataDevice4Location.Quantity = 1;
                                    dataDevice4Location.GetDescription();
                                    allResults.Add(dataDevice4Location);
                                }
                            }
                        }

                        catch (Exception) {
                            // ignored
                        }
                    }

                    trans.Commit();
                }

                if (useTemp) {
                    db.CloseInput(true);
                    File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Temp", cleanFile));
                }

                allResults = allResults
                    .OrderBy(x => x.Type)
                    .ThenBy(x => x.Sysname).ToList();

                for (var i = 0; i < allResults.Count; i++) {
                    if (!(allResults[i] is Device device)) continue;

                    foreach (var option in device.SoftOptions) allResults.Insert(i + 1, option);

                    foreach (var option in device.HardOptions) allResults.Insert(i + 1, option);
                }

                return allResults;
            }
        }
    }
}
