/*
 * Reads equipment data stored as xdata on drawing entities. GetAdditionalComponents opens a DWG in
 * a side database and walks model space. It hands each entity with GALRIRIOAdditionalComponents
 * xdata to GetXDataList, which turns alternating model and quantity values into
 * AdditionalComponent records. GetAssignment reads type, model and quantity triples from
 * GALRIRIOEquipmentAssignment xdata inside a transaction the caller already holds.
 */
using Autodesk.AutoCAD.DatabaseServices;
using galririo_engine.Models.EquipmentList;
using galririo_engine.Models.FloorPlans;
using static galririo_engine.CadInteraction.GetComponents;
using static galririo_engine.CadInteraction.GetCablesInfo;
using System;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;


namespace galririo_engine.CadInteraction
{
    public class GetComponents
    {
        /// <summary>
        /// Collects every model/quantity pair stored under "GALRIRIOAdditionalComponents" on model
        /// space entities. If the drawing cannot be read in place, it is copied to a Temp folder
        /// under the user's Documents, read from there, and the copy is deleted afterwards.
        /// </summary>
        public static List<AdditionalComponent> GetAdditionalComponents(string filePath)
        {
            List<AdditionalComponent> components = new List<AdditionalComponent>();


            bool readSuccess = false;
            string file = string.Empty;
            using (var database = new Database(false, true))
            {
                try
                {
                    database.ReadDwgFile(filePath, System.IO.FileShare.Read, true, "");

                }
                catch (Exception e)
                {
                    string tempPath = String.Format(@"{0}\Temp", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    if (!System.IO.Directory.Exists(tempPath))
                        System.IO.Directory.CreateDirectory(tempPath);
                    file = System.IO.Path.GetFileName(filePath);
                    string newpath = tempPath + @"\" + file;

                    System.IO.File.Copy(filePath, newpath, true);
                    file = newpath;
                    database.ReadDwgFile(newpath, System.IO.FileShare.Read, true, "");
                    // This is set only once the copy has been read, so it signals that a temporary
                    // file exists to delete at the end.
                    readSuccess = true;
                }

                using (Transaction Tx = database.TransactionManager.StartTransaction())
                {


                    BlockTable blockTable;
                    blockTable = Tx.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;



                    BlockTableRecord blockTableRecord;

                    // Every model-space entity is opened, whatever its type. Results are appended
                    // in model-space order, so the same model can appear in several records.
                    blockTableRecord = Tx.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;                    foreach (ObjectId objectId in blockTableRecord)
                    {

                        Entity ent = (Entity)Tx.GetObject(objectId, OpenMode.ForRead);
                        if (ent.GetXDataForApplication("GALRIRIOAdditionalComponents") != null)
                        {

                            List<AdditionalComponent> listComponents = GetXDataList("GALRIRIOAdditionalComponents", ent);
                            components.AddRange(listComponents);
                        }


                    }

                    Tx.Commit();
                }
            }


            if (readSuccess)
                System.IO.File.Delete(file);

            return components;


        }

        /// <summary>
        /// Values after the application name alternate model, then quantity. Example: [app, 'M1',
        /// '2', 'M2', '5'] gives M1 x2 and M2 x5. A trailing model with no quantity is dropped. A
        /// quantity that is not an integer string makes Convert.ToInt32 throw.
        /// </summary>
        private static List<AdditionalComponent> GetXDataList(string appName, Autodesk.AutoCAD.DatabaseServices.Entity ent)
        {
            List<AdditionalComponent> components = new List<AdditionalComponent>();
            ResultBuffer rb = ent.GetXDataForApplication(appName);

            if (rb != null)
            {
                TypedValue[] tv = rb.AsArray();
                string model = "";
                int quantity = 0;
                bool modelExists = false;
                for (int i = 1; i < tv.Count(); i++)
                {
                    if (i % 2 == 1)
                    {

                        model = tv[i].Value.ToString();
                        modelExists = true;
                    }

                    if (i % 2 == 0)
                    {
                        if (modelExists)
                        {

                            AdditionalComponent component = new AdditionalComponent();
                            component.Model = model;
                            component.Quantity = Convert.ToInt32(tv[i].Value.ToString());
                            components.Add(component);
                            modelExists = false;
                        }
                    }

                }
            }

            return components;
        }
    }
}


namespace galririo_engine.CadInteraction
{
    public static class GetAssignment
    {
        /// <summary>
        /// Needs a transaction opened by the caller and the id of an entity, since the object is
        /// cast to Entity. Each triple gives Type, Model and Quantity, and Description is built as
        /// 'Model - Quantity', for example 'M1 - 3'. Returns an empty list when the entity has no
        /// such xdata.
        /// </summary>
        public static List<Assignment> GetAssignmentFromId(Transaction tr, ObjectId id)
        {
            List<Assignment> assignments = new List<Assignment>();

            Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
            ResultBuffer rb = ent.GetXDataForApplication("GALRIRIOEquipmentAssignment");
            if (rb != null)
            {
                TypedValue[] tv = rb.AsArray();
                // The app name entry is not counted. For example, 7 or 9 entries give 2 triples,
                // read from indexes 1 to 6. A partial trailing triple is ignored.
                int numberCycle = (tv.Length - 1) / 3;
                int count = 1;
                for (int i = 0; i < numberCycle; i++)
                {
                    Assignment equipAssignment = new Assignment();
                    equipAssignment.Type = tv[count].Value.ToString();
                    equipAssignment.Model = tv[count + 1].Value.ToString();
                    // The quantity must be an integer string, or Convert.ToInt32 throws.
                    equipAssignment.Quantity = Convert.ToInt32(tv[count + 2].Value.ToString());
                    equipAssignment.Description = $"{equipAssignment.Model} - {equipAssignment.Quantity}";
                    assignments.Add(equipAssignment); count += 3;

                }
            }

            return assignments;
        }
    }
}
