/*
 * Reads a drawing file from disk without opening it in the editor, finds each lightweight polyline
 * in model space that carries XData under the GALRIRIOCableRoutes application name, and turns it
 * into a Conduit. GetCableConduits opens the Database and calls GetAllCableConduits to collect the
 * matching ids in one transaction. It then reopens each id in a second transaction and hands it to
 * GetXData to read the fields. If the first read throws, the file is copied into a Temp folder
 * under the user's Documents folder, the copy is read instead, and the copy is deleted after the
 * Database is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using galririo_engine.Models.FloorPlans;
using Autodesk.AutoCAD.DatabaseServices;

namespace galririo_engine.CadInteraction {
    public class GetConduits {
        /// <summary>
        /// Registered application name that both GetAllCableConduits and GetXData filter and read
        /// by, so it must match the name under which the polylines were tagged.
        /// </summary>
        private static string _appName = "GALRIRIOCableRoutes";

        public static ObservableCollection<Conduit> GetCableConduits(string filePath) {
            var conduits = new ObservableCollection<Conduit>();
            var useTemp = false;
            var cleanFile = string.Empty;
            using (var db = new Database(false, true)) {
                try {
                    db.ReadDwgFile(filePath, FileShare.Read, true, "");
                }
                catch (Exception) {
                    // Fallback for when the original cannot be read in place. File.Copy overwrites
                    // any earlier copy with the same file name, so drawings with the same name in
                    // different folders share one temp path.
                    var tempPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Temp";
                    if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
                    cleanFile = Path.GetFileName(filePath);
                    var destPath = tempPath + "\\" + cleanFile;
                    File.Copy(filePath, destPath, true);
                    db.ReadDwgFile(destPath, FileShare.Read, true, "");
                    useTemp = true;
                }

                var entIds = GetAllCableConduits(db);


                using (var trans = db.TransactionManager.StartTransaction()) {
                    var blockTableRecord =
                        trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    var blockTableRec =
                        blockTableRecord[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;

                    foreach (var entId in entIds) {
                        var pline = (Polyline) trans.GetObject(entId, OpenMode.ForRead);

                        var newCond = GetXData(_appName, pline);

                        // Replaces the UniqueId that GetXData took from XData index 1, so each
                        // result carries the string form of the entity's ObjectId rather than the
                        // stored value.
                        newCond.UniqueId = entId.ToString();
                        conduits.Add(newCond);
                    }

                    trans.Commit();
                }
            }

            // Runs after the using block has disposed the Database, so the copy is no longer held
            // by it when it is deleted.
            if (useTemp) File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Temp", cleanFile));
            return conduits;
        }


        /// <summary>
        ///     Method to get all entities in a file
        /// </summary>
        /// <param name="db">Database file to get ents from</param>
        /// <returns>Ent ids</returns>
        private static List<ObjectId> GetAllCableConduits(Database db) {
            var ids = new List<ObjectId>();
            using (var trans = db.TransactionManager.StartTransaction()) {
                var blockTableRecord =
                    trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                var blockTableRec =
                    blockTableRecord[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;

                foreach (var objId in blockTableRec) {
                    // Checking the runtime class name first avoids opening every entity: only
                    // lightweight polylines are opened, and only those with XData for _appName are
                    // kept.
                    if (objId.ObjectClass.Name == "AcDbPolyline") {
                        var ent = (Polyline) trans.GetObject(objId, OpenMode.ForRead);

                        if (ent.GetXDataForApplication(_appName) != null) {
                            ids.Add(ent.ObjectId);
                        }
                    }
                }

                trans.Commit();
            }


            return ids;
        }

        private static Conduit GetXData(string appName, Entity ent) {
            var newConduit = new Conduit();
            var xdata = ent.GetXDataForApplication(appName);

            if (xdata != null) {
                // Index 0 of an application's XData holds the application name itself, so the
                // fields start at index 1: 1 is UniqueId, 2 is Model and 3 is Length. Extra
                // entries are ignored, and missing ones leave the Conduit's defaults.
                var arr = xdata.AsArray();
                for (var i = 0; i < arr.Count(); i++) {
                    if (i == 1) {
                        newConduit.UniqueId = arr[i].Value.ToString();
                    }

                    if (i == 2) {
                        newConduit.Model = arr[i].Value.ToString();
                    }

                    if (i == 3) {
                        newConduit.Length = arr[i].Value.ToString();
                    }
                    
                }
            }

            return newConduit;
        }
    }
}
