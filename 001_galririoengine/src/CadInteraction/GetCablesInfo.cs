/*
 * Reads cable connections from a DWG file without opening it in the editor. MText labels in model
 * space that carry cable xdata are turned into '|'-separated rows, split into Cable records, and
 * then overridden from two further label sets keyed by cable number. Each helper scans model space
 * through its own transaction on the same side database, so all reads must finish before that
 * database is disposed. Endpoints shared by more than one cable end are coloured yellow, and the
 * list is returned sorted by cable number.
 */
using galririo_engine.Models.CableList;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using galririo_engine.Models.FloorPlans;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using static galririo_engine.CadInteraction.GetCablesInfo;


namespace galririo_engine.CadInteraction
{
    public static class GetCablesInfo
    {
        /// <summary>
        /// Returns one Connection per distinct cable number found on report labels. Each report row
        /// must split into at least 11 fields on '|', because two fields are removed by index
        /// before mapping; a shorter row makes RemoveAt throw.
        /// </summary>
        public static List<Connection> GetCables(string filePath)
        {
            List<Connection> connections = new List<Connection>();


            bool readSuccess = false;
            string file = string.Empty;
            // Side database with no default drawing and no document. It stays open for every
            // helper call below and is disposed before the temporary copy is deleted.
            using (var database = new Database(false, true))
            {
                try
                {
                    database.ReadDwgFile(filePath, System.IO.FileShare.Read, true, "");

                }
                catch (Exception e)
                {
                    // If the in-place read throws, the drawing is copied to Temp under the user's
                    // Documents folder and that copy is read instead. Any earlier copy with the
                    // same name is overwritten, and readSuccess records that there is a copy to
                    // delete.
                    string tempPath = String.Format(@"{0}\Temp", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    if (!System.IO.Directory.Exists(tempPath))
                        System.IO.Directory.CreateDirectory(tempPath);
                     file = System.IO.Path.GetFileName(filePath);
                    string newpath = tempPath + @"\" + file;

                    System.IO.File.Copy(filePath, newpath, true);
                    file = newpath;
                    database.ReadDwgFile(newpath, System.IO.FileShare.Read, true, "");
                    readSuccess = true;
                }

                // Rows have the form 'number|dataIN|dataOUT'. The second and third strings must
                // themselves contain '|' separators for one split to reach the field count the
                // parsing below needs.
                List<string> xdata = getAllXdata(database);


                // Maps cable number to type, taken from AADBMarkCablesType labels. It is applied
                // after parsing, so it overrides the type from the report row.
                var labelCableType = GetXdataDictionary("AADBMarkCablesType", database);

                // Maps cable number to a value from AADBRoutes labels. That value replaces
                // CableLength only; CableRoutes keeps the parsed value.
                var labelRoutes = GetXdataDictionary("AADBRoutes", database);



                for (int i = 0; i < xdata.Count; i++)
                {

                    string[] xdataRowTemp = xdata.ElementAt(i).Split('|');

                    // temp removal of mtext caseid - length
                    int removeSourceCaseId = 4;
                    // Index 9 is removed after index 4 is already gone, so it drops original field
                    // 10. Example: 15 fields (0-14) lose fields 4 and 10, leaving 13 fields that
                    // map onto j = 0..12 below.
                    int removeDestionationCaseID = 9;
                    List<string> xdataRowList = new List<string>(xdataRowTemp);
                    
                    xdataRowList.RemoveAt(removeSourceCaseId);
                    xdataRowList.RemoveAt(removeDestionationCaseID);
                    xdataRowTemp = xdataRowList.ToArray();
                    xdataRowList.Clear();

                    Cable c = new Cable();
                    // Fields past index 12 are ignored, and a row with fewer fields leaves the
                    // later properties unset. Field 12 fills both CableRoutes and CableLength.
                    for (int j = 0; j < xdataRowTemp.Count(); j++)
                    {
                        if (j == 0) c.CableNumber = xdataRowTemp[j];
                        if (j == 1) c.SysnameOut = xdataRowTemp[j];
                        if (j == 2) c.ConnectorOut = xdataRowTemp[j];
                        if (j == 3) c.PortOut = xdataRowTemp[j];
                        if(j == 4 ) c.LocationOut = xdataRowTemp[j];
                        if (j == 5) c.ModelOut = xdataRowTemp[j];
                        
                        if (j == 6) c.SysnameIn = xdataRowTemp[j];
                        if (j == 7) c.ConnectorIn = xdataRowTemp[j];
                        if (j == 8) c.PortIn = xdataRowTemp[j];
                        if(j == 9 ) c.LocationIn = xdataRowTemp[j];
                         if(j == 10 ) c.ModelIn = xdataRowTemp[j];
                        if (j == 11 ) c.CableType = xdataRowTemp[j];
                        if(j == 12)
                        {
                            c.CableRoutes = xdataRowTemp[j];
                            c.CableLength = xdataRowTemp[j];
                        }
                    }

                    // The parsed cable number is the lookup key, so a label's text must match it
                    // exactly.
                    if (labelCableType.ContainsKey(c.CableNumber)) {
                        c.CableType = labelCableType[c.CableNumber]; 
                    }


                    if (labelRoutes.ContainsKey(c.CableNumber) )
                    {
                        c.CableLength = labelRoutes[c.CableNumber];


                    }

                    
                    connections.Add(c);
                }


                // Counts how often each endpoint key 'Sysname Port Connector' occurs across all
                // out and in ends. Example: cable 1 out 'SW1 3 RJ45' and cable 2 in 'SW1 3 RJ45'
                // give a count of 2, as does one cable whose own ends match. Blank fields still
                // produce a key made of spaces, so ends whose three fields are all empty share one
                // count.
                Dictionary<string, int> dict = new Dictionary<string, int>();
                // create temp object with connection names, without cableoutnumber and incoming cablenumber
                // calculate occurences
                List<string> twoOccurencesOfCableConnections = new List<string>();

                foreach (Connection connection in connections)
                {
                    string connectionOutConverted = $"{connection.SysnameOut} {connection.PortOut} {connection.ConnectorOut}";
                    string connectionInConverted = $"{connection.SysnameIn} {connection.PortIn} {connection.ConnectorIn}";

                    if (connectionOutConverted != "")
                    {
                        if (dict.ContainsKey(connectionOutConverted))
                        {
                            dict[connectionOutConverted] += 1;
                        }
                        else
                        {
                            dict.Add(connectionOutConverted, 1);
                        }
                    }
                    if (connectionInConverted != "")
                    {
                        if (dict.ContainsKey(connectionInConverted))
                        {
                            dict[connectionInConverted] += 1;
                        }
                        else
                        {
                            dict.Add(connectionInConverted, 1);
                        }
                    }


                }

                // create a List packing two or more occurances
                foreach (var pair in dict)
                {
                    if (pair.Value > 1)
                    {
                        twoOccurencesOfCableConnections.Add(pair.Key);
                    }

                }

                // Highlight if two or more times there is in connection the same information
                foreach (Connection cableitem in connections)
                {
                    string cableOutConverted = $"{cableitem.SysnameOut} {cableitem.PortOut} {cableitem.ConnectorOut}";
                    string cableInConverted = $"{cableitem.SysnameIn} {cableitem.PortIn} {cableitem.ConnectorIn}";
                    // Every key here was added in the counting pass, so the indexer always finds
                    // it. A cable is marked when either of its ends is shared.
                    if (dict[cableOutConverted] > 1 || dict[cableInConverted] > 1)
                    {
                        cableitem.CableColor = "Yellow";
                    }

                }

            }

            // This runs only after the using block has disposed the database, so the copy is no
            // longer held open when it is deleted.
            if (readSuccess)
                System.IO.File.Delete(file);

            // Sorting uses the default culture-aware string comparison, not a numeric one: '10'
            // sorts before '9'.
            return connections.OrderBy(x => x.CableNumber).ToList();


        }


        /// <summary>
        /// Collects model-space MText objects that carry xdata for the given application. The class
        /// name is checked on the ObjectId, so other entities are never opened. The transaction
        /// only reads.
        /// </summary>
        public static List<ObjectId> GetAllCableLabels(string application, Database db)
        {
            List<ObjectId> labelCableType = new List<ObjectId>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable b = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord record = (BlockTableRecord)tr.GetObject(b[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                foreach (ObjectId id in record)
                {
                    if (id.ObjectClass.Name == "AcDbMText")
                    {

                        Entity entity = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        ResultBuffer rb = entity.GetXDataForApplication(application);

                        if (rb != null)
                        {

                            labelCableType.Add(id);
                        }


                    }

                }
                tr.Commit();
            }
            return labelCableType;
        }

        /// <summary>
        /// Maps each label's text to its xdata value at index 1, the first value after the
        /// application name. The application is registered in the side database if it is missing.
        /// When several labels share the same text, the first one found wins. Each label must hold
        /// at least one value after the app name, or the indexing throws.
        /// </summary>
        private static Dictionary<string, string> GetXdataDictionary(string appName, Database db)
        {
            var xdataDictionary = new Dictionary<string, string>();

            List<ObjectId> labelXdataIds = GetAllCableLabels(appName, db);

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                RegAppTable acRegAppTblD;
                    acRegAppTblD = (RegAppTable)tr.GetObject(db.RegAppTableId,
                        OpenMode.ForRead);
                if (!acRegAppTblD.Has(appName))
                {
                    using (RegAppTableRecord acRegAppTblRec =
                        new RegAppTableRecord())
                    {
                        acRegAppTblRec.Name = appName;
                        acRegAppTblD.UpgradeOpen();
                        acRegAppTblD.Add(acRegAppTblRec);
                        tr.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                    }
                }

                BlockTable b = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord record = (BlockTableRecord)tr.GetObject(b[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                


                foreach(ObjectId id in labelXdataIds)
                {
                    MText ent = (MText)tr.GetObject(id, OpenMode.ForRead);
                    ResultBuffer rb = ent.GetXDataForApplication(appName);
                    if(!xdataDictionary.ContainsKey(ent.Contents))
                    { 
                        xdataDictionary.Add(ent.Contents, rb.AsArray()[1].Value.ToString());
                    }
                }
                
                tr.Commit();
            }
            return xdataDictionary;

        }







        /// <summary>
        /// Builds one row per distinct cable number from AADBMarkCablesReport labels by joining
        /// xdata values 1, 2 and 3 with '|'. Example: entries [app, 'C12', 'a|b', 'c|d'] give
        /// 'C12|a|b|c|d'. A later label repeating 'C12' is skipped entirely. A label with fewer
        /// than three values adds nothing, because the row is stored only at index 3. Values past
        /// index 3 are ignored, and every value must be a string because of the (string) casts.
        /// </summary>
        public static List<string> getAllXdata(Database db)
        {
            List<string> xdataList = new List<string>();
           
            List<string> cablenumbers = new List<string>();
            string regAppName = "AADBMarkCablesReport";
            List<ObjectId> ids = GetAllCableLabels(regAppName, db);

            List<string> cableNumberList = new List<string>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable b = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord record = (BlockTableRecord)tr.GetObject(b[BlockTableRecord.ModelSpace], OpenMode.ForRead);


                foreach (ObjectId id in ids)
                {
                    Entity entity = (Entity)tr.GetObject(id, OpenMode.ForRead);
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
                                        // distinct marks a repeated cable number. It makes indexes
                                        // 2 and 3 skip, so that label stores no row.
                                        distinct = true;
                                        continue;
                                    }
                                    else
                                    {
                                        cableNumberList.Add((string)rb.AsArray()[1].Value);
                                        buffercontents = buffercontents + (string)rb.AsArray()[1].Value + "|";
                                    }

                                }
                                if (i == 2)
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

                }
                cableNumberList.Clear();
            }
            return xdataList;
        }


    }

}
