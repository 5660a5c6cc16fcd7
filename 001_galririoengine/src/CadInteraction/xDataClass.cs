/*
 * Writes and reads cable xdata on drawing entities. AttachXDataToSelectionSetObjects registers
 * AADBMarkCablesReport if needed and stores three strings on one entity. getAllXdata reads those
 * strings back from model-space MText as '|'-joined rows, one per cable number. removeXdata strips
 * the xdata of every application from an entity. A second overload, in the region marked obsolete,
 * writes a single number under a different application name.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace galririo_engine.CadInteraction
{
    public class xDataClass
    {

        /// <summary>
        /// Stores number, dataIN and dataOUT as three ASCII strings, in that order, after the
        /// application name; getAllXdata reads them back at indexes 1, 2 and 3. Assigning XData
        /// replaces only this application's earlier data on the entity. obj must be an entity, and
        /// a null string argument throws at ToString.
        /// </summary>
        public void AttachXDataToSelectionSetObjects(string number, string dataIN, string dataOUT,ObjectId obj, Database db)
        {
            //  get  or create/add the RegApp AppName
            string RegAppName = "AADBMarkCablesReport";

            string newEntityDataTypeNumber =number.ToString();
            string newEntityDataTypeDataIN = dataIN.ToString();
            string newEntityDataTypeDataOUT = dataOUT.ToString();

            # region Attach XData to Selected objects


            using (Transaction Tx = db.TransactionManager.StartTransaction())
            {
                // Create a RegApp table record and add it to the table.
                RegAppTable acRegAppTbl;
                acRegAppTbl = Tx.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                // An application name must be in the RegApp table before an entity can carry xdata
                // under it. It is added here on first use, and the table is opened for write only
                // in that case.
                if (!acRegAppTbl.Has(RegAppName))
                {
                    using (RegAppTableRecord acRegAppTblRec = new RegAppTableRecord())
                    {
                        acRegAppTblRec.Name = RegAppName;
                        acRegAppTbl.UpgradeOpen();
                        acRegAppTbl.Add(acRegAppTblRec);
                        Tx.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                    }
                }

                using (ResultBuffer rb = new ResultBuffer())
                {
                    // The name of the application
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, RegAppName));

                    // Each piece of xdata requires a the  xdata type
                    // and the value

                   rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, newEntityDataTypeNumber));

                    // Order matters, because rows are rebuilt by joining indexes 1, 2 and 3 in
                    // this order.
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, newEntityDataTypeDataIN));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, newEntityDataTypeDataOUT));





                    // open the selected object for write
                    Entity ent = Tx.GetObject(obj, OpenMode.ForWrite) as Entity;
                            // Add the xdata to the entity
                            ent.XData = rb;
                }

                // Committing writes the xdata and any new RegApp record to the database; without
                // it, both are discarded.
                Tx.Commit();
            }
            # endregion 
        }


        /// <summary>
        /// Clears the xdata of every application on the entity, because assigning a buffer that
        /// holds only an application name removes that application's data. The caller must already
        /// have the entity open for write.
        /// </summary>
        private void removeXdata( Entity ent)
        {
            if (ent == null)
                throw new ArgumentNullException("dbObj");
           
            Transaction Tx = ent.Database.TransactionManager.TopTransaction;
            ResultBuffer xd = ent.XData;
            if (xd != null)
            {
                //Reset XData to only the RegAppname
                var enumer = xd.GetEnumerator();
                while (enumer.MoveNext())
                {
                    TypedValue item = enumer.Current;
                    if (item.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                        ent.XData = new ResultBuffer(item);

                }
            }


        }
        private List<string> AllXData = new List<string>();



        /// <summary>
        /// Builds rows the same way as the static getAllXdata in GetCablesInfo, but walks model
        /// space itself and opens every entity to test for MText. Example: two labels both numbered
        /// C1 give one row. A label holding only the number and dataIN gives none.
        /// </summary>
        private List<string> getAllXdata(Database db)
        {
            List<string> xdataList = new List<string>();
            List<string> cablenumbers = new List<string>();
            xdataList.Clear();
            string regAppName = "AADBMarkCablesReport";

            List<string> cableNumberList = new List<string>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable b = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord record = (BlockTableRecord)tr.GetObject(b[BlockTableRecord.ModelSpace], OpenMode.ForRead);


                foreach (ObjectId id in record)
                {
               
                    string cableXData = "";
                    Entity entity = (Entity)tr.GetObject(id, OpenMode.ForRead);
                    if (entity is MText)
                    {
                        ResultBuffer rb = entity.GetXDataForApplication(regAppName);
                        if (rb != null)
                        {


                            string buffercontents = "";
                            bool distinct = false;
                            for (int i = 0; i < rb.AsArray().Length; i++)
                            {
                                if (i != 0)
                                {
                                    
                                    if (i == 1)
                                    {
                                        if (cableNumberList.Contains((string)rb.AsArray()[1].Value))
                                        {
                                            // A repeated cable number sets distinct, which makes
                                            // indexes 2 and 3 skip, so that label adds no row.
                                            distinct = true;
                                            continue;
                                        }
                                        else
                                        {
                                            cableNumberList.Add((string)rb.AsArray()[1].Value);
                                            buffercontents = buffercontents + (string)rb.AsArray()[1].Value + "|";
                                        }

                                    }
                                    if(i==2)
                                    { 
                                        if (distinct)
                                            continue;
                                        buffercontents = buffercontents + (string)rb.AsArray()[2].Value + "|";
                                    }
                                    if (i == 3)
                                    {
                                        if (distinct)
                                            continue;
                                        buffercontents += (string)rb.AsArray()[3].Value;


                                        xdataList.Add(buffercontents);
                                        buffercontents = "";
                                    }
                                    
                                }

                               
                            }
                              
                        }
                        cableXData = "";
                    }
                }
                cableNumberList.Clear();
            }
            return xdataList;
        }
         

        #region obsolete code
        /// <summary>
        /// Writes a single number under AADBAdvancedCabling rather than the report application, so
        /// getAllXdata never sees data written here.
        /// </summary>
        public void AttachXDataToSelectionSetObjects(   string number, ObjectId obj, Database db) 
        {
            //  get  or create/add the RegApp AppName
            string RegAppName = "AADBAdvancedCabling";
          
            string newEntityDataTypeNumber =number.ToString();

            # region  select entities to add Xdata
               
                
            using (Transaction Tx = db.TransactionManager.StartTransaction())
            {
                // Create a RegApp table record and add it to the table.
                RegAppTable acRegAppTbl;
                acRegAppTbl = Tx.GetObject(db.RegAppTableId,
                    OpenMode.ForRead) as RegAppTable;
                // Same registration step as in the overload above, for this method's application
                // name.
                if (!acRegAppTbl.Has(RegAppName))
                {
                    using (RegAppTableRecord acRegAppTblRec =
                        new RegAppTableRecord())
                    {
                        acRegAppTblRec.Name = RegAppName;
                        acRegAppTbl.UpgradeOpen();
                        acRegAppTbl.Add(acRegAppTblRec);
                        Tx.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                    }
                }

                using (ResultBuffer rb = new ResultBuffer())
                {
                    // The name of the application
                    rb.Add(new TypedValue(
                        (int)DxfCode.ExtendedDataRegAppName,
                            RegAppName));

                    // Each piece of xdata requires a the  xdata type
                    // and the value

                    rb.Add(new TypedValue(
                        (int)DxfCode.ExtendedDataAsciiString,
                        newEntityDataTypeNumber));
                   
                    



                    // open the selected object for write
                    Entity ent = Tx.GetObject(obj,OpenMode.ForWrite) as Entity;
                        // Add the xdata to the entity
                        ent.XData = rb;
                }

                Tx.Commit();
            }
            # endregion 
        }
        #endregion 
    }
}
