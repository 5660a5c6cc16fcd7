/*
 * Reads cable routes from a drawing file without opening it in the editor. GetCableRoutes loads
 * the file into a side database, and reads a temporary copy instead if the direct read throws.
 * GetAllCableRoutes collects model-space polylines that carry XData under _appName, and GetXData
 * turns each polyline's XData into a Route. The routes are returned ordered by Model.
 */
using Autodesk.AutoCAD.DatabaseServices;
using galririo_engine.Models.FloorPlans;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace galririo_engine.CadInteraction
{
    public static class GetRoutes
    {
        public static ObservableCollection<Route> GetCableRoutes(string filePath)
        {
            ObservableCollection<Route> routes = new ObservableCollection<Route>();
            bool hasAnotherPath = false;
            string fileName = string.Empty;

            // The database is created without a default drawing and without a document, so the
            // file is read into an isolated database that is disposed at the end of this block.
            using (Database db = new Database(false, true))
            {
                try
                {
                    db.ReadDwgFile(filePath, FileShare.Read, true, "");
                }
                catch (Exception)
                {
                    // The copy goes to a Temp folder under the user's Personal folder and
                    // overwrites any copy with the same name; hasAnotherPath and fileName let it
                    // be deleted afterwards.
                    string tmpFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Temp";
                    if (!Directory.Exists(tmpFolder)) Directory.CreateDirectory(tmpFolder);
                    fileName = Path.GetFileName(filePath);
                    string tmpPath = tmpFolder + "\\" + fileName;
                    File.Copy(filePath, tmpPath, true);
                    db.ReadDwgFile(tmpPath, FileShare.Read, true, "");
                    hasAnotherPath = true;
                }

                // The ids are gathered in a separate transaction, which is committed before this
                // one starts.
                List<ObjectId> cableRoutes = GetAllCableRoutes(db);
                using (var transaction = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    foreach (var id in cableRoutes)
                    {
                        Polyline polyline = transaction.GetObject(id, OpenMode.ForRead) as Polyline;
                        Route route = GetXData(_appName, polyline);

                        // The Length and UniqueId read from XData are replaced by the polyline
                        // length rounded to a whole number (banker's rounding: 12.5 gives "12",
                        // 13.5 gives "14") and by the ObjectId text.
                        route.Length = Math.Round(polyline.Length).ToString();
                        route.UniqueId = id.ToString();
                        routes.Add(route);
                    }

                    transaction.Commit();
                }
            }

            // The temporary copy is deleted only when the fallback read was used.
            if (hasAnotherPath)
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Temp\\" + fileName);

            // Сортировка коллекции routes по свойству Model
            routes = new ObservableCollection<Route>(routes.OrderBy(x => x.Model));

            return routes;
        }

        private static List<ObjectId> GetAllCableRoutes(Database db)
        {
            List<ObjectId> validCableRoutes = new List<ObjectId>();

            using (var transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord msTableRecord = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                // Only lightweight polylines (AcDbPolyline) are opened, judged from the id's class
                // alone, and only those with XData registered under _appName are kept.
                foreach (ObjectId objectId in msTableRecord)
                {
                    // Check for polyline types
                    if (objectId.ObjectClass.Name == "AcDbPolyline")
                    {
                        Polyline polyline = transaction.GetObject(objectId, OpenMode.ForRead) as Polyline;
                        if (polyline.GetXDataForApplication(_appName) != null)
                        {
                            validCableRoutes.Add(polyline.ObjectId);
                        }
                    }
                }

                transaction.Commit();
            }

            return validCableRoutes;
        }

        /// <summary>
        /// Maps XData by position: index 0 holds the application name, then 1 is the unique id, 2
        /// the model and 3 the length. Extra values are ignored, and fields missing from a short
        /// buffer keep their defaults. Without XData for appName, an empty Route is returned.
        /// </summary>
        private static Route GetXData(string appName, Entity ent)
        {
            Route route = new Route();
            ResultBuffer resultBuffer = ent.GetXDataForApplication(appName);

            if (resultBuffer != null)
            {
                TypedValue[] typedValues = resultBuffer.AsArray();

                for (int i = 0; i < typedValues.Count(); i++)
                {
                    if (i == 1)
                    {
                        route.UniqueId = typedValues[i].Value.ToString();
                    }
                    if (i == 2)
                    {
                        route.Model = typedValues[i].Value.ToString();
                    }
                    if (i == 3)
                    {
                        route.Length = typedValues[i].Value.ToString();
                    }
                }
            }

            return route;
        }

        /// <summary>
        /// This registered application name marks a polyline as a cable route and keys its XData.
        /// </summary>
        private static string _appName = "GALRIRIORoutesTitle";
    }
}
