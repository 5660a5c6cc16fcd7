/*
 * Adds a matching pair of cable-end tags to two AutoCAD drawing files: one at a connector in the
 * source device's drawing and one at a connector in the destination device's drawing, without
 * opening either file in the editor. Each public Draw method reads both DWG files into side
 * databases and aborts if either file is held open elsewhere. It then runs one transaction per
 * database, in which a Create helper draws the tag outline (plus a name label for every shape
 * except the arrow) and AddMText places the cable number. Every created entity goes to xDataClass
 * together with the cable number. The destination is saved before the source, and any read, lock
 * or save failure is reported in a message box and returns false.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using galririo_engine.Models.EquipmentList;
using System;
using System.IO;
using System.Windows;


namespace galririo_engine.CadInteraction
{
    /// <summary>
    /// Stateless static class with no fields. Every Draw and Create method receives its databases,
    /// transactions, devices and connectors as arguments, so separate calls share nothing.
    /// </summary>
    public static class DrawFeatherArrow
    {

        /// <summary>
        /// Reports whether the DWG can be opened exclusively. Opening it for reading with
        /// FileShare.None throws an IOException while any other handle on the file exists, such as
        /// the editor holding it open. A missing path also counts as locked, because
        /// FileNotFoundException and DirectoryNotFoundException derive from IOException. Other
        /// exceptions, such as UnauthorizedAccessException, are not caught and propagate to the
        /// calling Draw method.
        /// </summary>
        private static bool IsFileLocked(string filePath)
        {
            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                return true;
            }
            // Reached only when the exclusive open succeeded. The using block has already released
            // the handle, so the file is free again for the later SaveAs.
            return false;
        }

        /// <summary>
        /// Draws an Arrow between two devices
        /// </summary>
        /// <param name="deviceFrom"></param>
        /// <param name="deviceTo"></param>
        /// <param name="sideFrom">IN or OUT. Side for the first device</param>
        /// <param name="sideTo">IN or OUT. Side for the second device</param>
        /// <param name="cableNumber"></param>
        /// <returns></returns>
        public static bool DrawArrow(Device deviceFrom, Device deviceTo, Connector ciIN, Connector ciOUT, string sideFrom, string sideTo, string cableNumber)
        {
            // Cleared only by a failed SaveAs. Read and lock failures return false directly, so
            // once drawing has started this flag is the only way the method can still report
            // failure.
            var saved = true;
            // Database(false, true) creates an empty database with no default drawing content and
            // no editor document. ReadDwgFile fills it from the source file, and the using block
            // disposes it on every exit path, including the early returns.
            using (var dbOut = new Database(false, true))
            {
                // Attempt to open the AutoCAD drawing file
                try
                {
                    // FileShare.ReadWrite lets the file load even while the editor holds it open.
                    // Whether that counts as an error is decided later by IsFileLocked, not here.
                    dbOut.ReadDwgFile(deviceFrom.DWG, FileShare.ReadWrite, false, "");
                    // CloseInput(true) pulls every object into memory and detaches the database
                    // from the file. This is what lets IsFileLocked open the same path exclusively
                    // and lets SaveAs later write back over it.
                    dbOut.CloseInput(true);
                }
                catch (Exception ex)
                {
                    // Any exception from reading (missing path, unreadable or unsupported file)
                    // ends the method here, before the destination is touched, so nothing is drawn
                    // or saved.
                    MessageBox.Show("Could not read the source file");
                    return false;
                }
                // The destination database is nested inside the source one so both stay alive
                // through drawing. It is saved and disposed before the source database is saved.
                using (var dbIn = new Database(false, true))
                {
                    try
                    {
                        dbIn.ReadDwgFile(deviceTo.DWG, FileShare.ReadWrite, false, "");
                        dbIn.CloseInput(true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not read the destination file");
                        return false;
                    }

                    // The lock check runs only after both files are read and released, and before
                    // any entity is added. An abort here therefore leaves both files on disk
                    // exactly as they were. The || short-circuits, so the destination path is not
                    // probed when the source is already locked.
                    if (IsFileLocked(deviceFrom.DWG) || IsFileLocked(deviceTo.DWG))
                    {
                        System.Windows.MessageBox.Show("1 or 2 files are open in the editor. Operation aborted.");
                        return false;
                    }

                    // One transaction per database: entities for the source drawing go through
                    // transaction, those for the destination through transactionIn. If anything
                    // inside throws, leaving a using block disposes the uncommitted transaction,
                    // which aborts it and discards the entities added so far.
                    using (Transaction transaction = dbOut.TransactionManager.StartTransaction())
                    {
                    using (Transaction transactionIn = dbIn.TransactionManager.StartTransaction())
                    {
                        // ciOUT is the connector on the source device's drawing and ciIN the one
                        // on the destination's. Their X and Y become the anchor of each tag, with
                        // Z flattened to 0.
                        var closestPointOut = new Point3d(ciOUT.X, ciOUT.Y, 0);
                        var closestPointIn = new Point3d(ciIN.X, ciIN.Y, 0);


                        BlockTable bt = transaction.GetObject(dbOut.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // Model space is opened for write here only to serve as the owner for
                        // AddMText. The Create helpers look model space up again themselves
                        // through the same transaction.
                        BlockTableRecord btr = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        BlockTable btIn = transactionIn.GetObject(dbIn.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btrIn = transactionIn.GetObject(btIn[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        
                        
                        // The four branches differ only in the side and mirror values passed to
                        // CreateArrow and in the label offset. IN tags extend left with the cable
                        // number 13 units left of the connector; OUT tags extend right with it 5
                        // units right, and both labels sit 2 units up. Across every branch, the
                        // source head ends up pointing away from its connector and the destination
                        // head pointing back toward its own.
                        if (sideFrom == "IN" && sideTo == "IN")
                        {
                            CreateArrow(closestPointOut, transaction, dbOut, "IN", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            // Example: with ciOUT at (100, 50), the IN tag on the source drawing
                            // runs from x 100 left to x 75, and its cable number is placed at (87,
                            // 52), above the stem.
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X - 13, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateArrow(closestPointIn, transactionIn, dbIn, "IN", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X - 13, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            // A new xDataClass per branch. The two connection strings are built
                            // identically in all four branches, so only the geometry above depends
                            // on the side pair.
                            var xData = new xDataClass();
                            // Six '|'-separated fields per end: system name, connector info,
                            // connector description, an empty field, location, model. Example:
                            // Sysname P1, ConnectorInfo X1, Description LAN, Location R2, Model M
                            // give P1|X1|LAN||R2|M. Null properties become empty fields.
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            // Both connection strings are passed with the label of each drawing,
                            // together with that label's own database. Each call therefore pairs
                            // an ObjectId with the database it belongs to.
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);

                        }

                        else if (sideFrom == "OUT" && sideTo == "OUT")
                        {
                            // OUT/OUT reverses the IN/IN mirror pattern: the source tag is not
                            // mirrored and the destination tag is. Both cable numbers go 5 units
                            // right of their connectors.
                            CreateArrow(closestPointOut, transaction, dbOut, "OUT", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X + 5, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateArrow(closestPointIn, transactionIn, dbIn, "OUT", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X + 5, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        else if (sideFrom == "IN" && sideTo == "OUT")
                        {
                            // IN/OUT mirrors both tags. The source tag extends left of ciOUT and
                            // the destination tag right of ciIN, so the two labels use different
                            // offsets, -13 and +5.
                            CreateArrow(closestPointOut, transaction, dbOut, "IN", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X - 13, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateArrow(closestPointIn, transactionIn, dbIn, "OUT", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X + 5, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        else
                        {
                            // The else branch takes OUT/IN and every other pair, including
                            // misspelt or lower-case sides. It draws OUT on the source and IN on
                            // the destination, with neither tag mirrored.
                            CreateArrow(closestPointOut, transaction, dbOut, "OUT", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X + 5, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateArrow(closestPointIn, transactionIn, dbIn, "IN", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X - 13, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        // transactionIn commits before transaction, matching the order of the
                        // using blocks. Both commits happen before either SaveAs, so the saved
                        // files contain the new entities.
                        transactionIn.Commit();
                        }
                        transaction.Commit();
                    }
                        

                        try
                        {
                                // The destination is saved while dbIn is still alive inside its
                                // using block. SaveAs writes the in-memory database, now holding
                                // the tag, back over the path it was read from, in the AC1032 DWG
                                // format.
                                dbIn.SaveAs(deviceTo.DWG, DwgVersion.AC1032);
                        }
                        catch (Exception ex)
                        {
                            // A failed save is shown as a message. The source save below is still
                            // attempted, and the method returns false.
                            MessageBox.Show("Destination file was opened in the editor.");
                            // Cleared here, but the method continues so that the source drawing is
                            // still written after this.
                            saved = false;
                        }
                    }
                    try
                    {
                        // The source is saved last, after dbIn has been disposed. When both
                        // devices share one DWG path, the two databases are separate in-memory
                        // copies, and this save replaces the file just written for the
                        // destination, keeping only the source-side changes.
                        dbOut.SaveAs(deviceFrom.DWG, DwgVersion.AC1032);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Source file was opened in the editor.");
                        saved = false;
                    }

                }
            // True only when both saves succeeded. A false that reaches this point means both
            // transactions committed in memory but at least one file was not written.
            return saved;
        }

        /// <summary>
        /// Same flow as DrawArrow, but each end gets a feather-shaped tag that also carries the far
        /// device's system name and connector description.
        /// </summary>
        public static bool DrawFeather(Device deviceFrom, Device deviceTo, Connector ciIN, Connector ciOUT, string sideFrom, string sideTo, string cableNumber)
        {
            // Same result rule as DrawArrow: reads, the lock check and saves decide the return
            // value, while the drawing steps themselves report nothing.
            var saved = true;
            using (var dbOut = new Database(false, true))
            {
                // Attempt to open the AutoCAD drawing file
                try
                {
                    dbOut.ReadDwgFile(deviceFrom.DWG, FileShare.ReadWrite, false, "");
                    dbOut.CloseInput(true);
                }
                catch (Exception ex)
                {
                    // A read failure is reported and nothing is drawn.
                    MessageBox.Show("Could not read the source file");
                    return false;
                }
                using (var dbIn = new Database(false, true))
                {
                    try
                    {
                        // The destination is also read with FileShare.ReadWrite, so a file open in
                        // the editor still loads. The following IsFileLocked check is what turns
                        // that into an abort.
                        dbIn.ReadDwgFile(deviceTo.DWG, FileShare.ReadWrite, false, "");
                        dbIn.CloseInput(true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not read the destination file");
                        return false;
                    }

                    // Both files are already detached by CloseInput. A lock reported here means
                    // another process holds a handle, or the path no longer exists.
                    if (IsFileLocked(deviceFrom.DWG) || IsFileLocked(deviceTo.DWG))
                    {
                        System.Windows.MessageBox.Show("1 or 2 files are open in the editor. Operation aborted.");
                        return false;
                    }

                    using (Transaction transaction = dbOut.TransactionManager.StartTransaction())
                    {
                    using (Transaction transactionIn = dbIn.TransactionManager.StartTransaction())
                    {
                        // Each tag anchors at a connector's X and Y in its own drawing: ciOUT in
                        // the source, ciIN in the destination.
                        var closestPointOut = new Point3d(ciOUT.X, ciOUT.Y, 0);
                        var closestPointIn = new Point3d(ciIN.X, ciIN.Y, 0);


                        BlockTable bt = transaction.GetObject(dbOut.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        BlockTable btIn = transactionIn.GetObject(dbIn.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btrIn = transactionIn.GetObject(btIn[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;



                        if (sideFrom == "IN" && sideTo == "IN")
                        {
                            // Unlike CreateArrow, CreateFeather also writes the far device's
                            // system name and connector description inside the feather. With IN
                            // and mirror true on this source drawing, that text is deviceTo's
                            // Sysname with ciIN's Description.
                            CreateFeather(closestPointOut, transaction, dbOut, "IN", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            // The cable number starts 13 units left and 2 up of the connector,
                            // above the stem and clear of the feather body, which begins 25 units
                            // out.
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X - 13, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            // On the destination, IN with mirror false makes CreateFeather label
                            // the tag with deviceFrom's Sysname and ciOUT's Description, so this
                            // end names the source.
                            CreateFeather(closestPointIn, transactionIn, dbIn, "IN", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X - 13, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);

                        }

                        else if (sideFrom == "OUT" && sideTo == "OUT")
                        {
                            // OUT with mirror false on the source labels the feather with deviceTo
                            // and ciIN. The destination's OUT with mirror true labels it with
                            // deviceFrom and ciOUT, so each drawing names the other end.
                            CreateFeather(closestPointOut, transaction, dbOut, "OUT", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X + 5, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateFeather(closestPointIn, transactionIn, dbIn, "OUT", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X + 5, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        else if (sideFrom == "IN" && sideTo == "OUT")
                        {
                            // IN/OUT: the source feather (IN, mirror true) names deviceTo, and the
                            // destination feather (OUT, mirror true) names deviceFrom.
                            CreateFeather(closestPointOut, transaction, dbOut, "IN", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo );
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X - 13, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateFeather(closestPointIn, transactionIn, dbIn, "OUT", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X + 5, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        else
                        {
                            // Fallback for OUT/IN and any unrecognised pair: OUT with mirror false
                            // names deviceTo on the source, and IN with mirror false names
                            // deviceFrom on the destination.
                            CreateFeather(closestPointOut, transaction, dbOut, "OUT", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X + 5, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateFeather(closestPointIn, transactionIn, dbIn, "IN", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X - 13, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        // The destination transaction commits first, then the source one. Each
                        // holds its feather, the name text from CreateMText and the cable-number
                        // label.
                        transactionIn.Commit();
                    }
                    transaction.Commit();
                    }


                    try
                    {
                        // Same save order as DrawArrow: the destination is written first, and a
                        // failure here still lets the source save run.
                        dbIn.SaveAs(deviceTo.DWG, DwgVersion.AC1032);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Destination file was opened in the editor.");
                        saved = false;
                    }
                }
                try
                {
                    dbOut.SaveAs(deviceFrom.DWG, DwgVersion.AC1032);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Source file was opened in the editor.");
                    saved = false;
                }

                // Returned from inside the source using block, so dbOut is disposed after saved
                // has been read.
                return saved;
            }
        }

        /// <summary>
        /// Same flow as DrawFeather, but drawn with CreateRectangle. Its label uses the far
        /// device's Sysname and the device's own Description rather than a connector description.
        /// The side and mirror pairs per branch match DrawArrow.
        /// </summary>
        public static bool DrawRectangle(Device deviceFrom, Device deviceTo, Connector ciIN, Connector ciOUT, string sideFrom, string sideTo, string cableNumber)
        {
            // False only after a failed SaveAs; read and lock failures return false immediately
            // below.
            var saved = true;
            using (var dbOut = new Database(false, true))
            {
                // Attempt to open the AutoCAD drawing file
                try
                {
                    dbOut.ReadDwgFile(deviceFrom.DWG, FileShare.ReadWrite, false, "");
                    dbOut.CloseInput(true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not read the source file");
                    // Returning here disposes dbOut without saving, so the source file on disk is
                    // left as it was.
                    return false;
                }
                using (var dbIn = new Database(false, true))
                {
                    try
                    {
                        dbIn.ReadDwgFile(deviceTo.DWG, FileShare.ReadWrite, false, "");
                        dbIn.CloseInput(true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not read the destination file");
                        return false;
                    }

                    // Checked before any transaction starts, so an abort leaves both databases
                    // unmodified and both files untouched.
                    if (IsFileLocked(deviceFrom.DWG) || IsFileLocked(deviceTo.DWG))
                    {
                        System.Windows.MessageBox.Show("1 or 2 files are open in the editor. Operation aborted.");
                        return false;
                    }

                    using (Transaction transaction = dbOut.TransactionManager.StartTransaction())
                    {
                    using (Transaction transactionIn = dbIn.TransactionManager.StartTransaction())
                    {
                        // The rectangle's stem runs from these connector points, 25 units out in
                        // the direction set by the side string.
                        var closestPointOut = new Point3d(ciOUT.X, ciOUT.Y, 0);
                        var closestPointIn = new Point3d(ciIN.X, ciIN.Y, 0);


                        BlockTable bt = transaction.GetObject(dbOut.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        BlockTable btIn = transactionIn.GetObject(dbIn.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btrIn = transactionIn.GetObject(btIn[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;



                        // Side pairs map to (source side, mirror) and (destination side, mirror):
                        // IN/IN gives (IN, true), (IN, false); OUT/OUT gives (OUT, false), (OUT,
                        // true); IN/OUT gives (IN, true), (OUT, true); anything else gives (OUT,
                        // false), (IN, false).
                        if (sideFrom == "IN" && sideTo == "IN")
                        {
                            // For CreateRectangle, mirror only chooses which device the text
                            // names. The outline is identical for both mirror values on the same
                            // side.
                            CreateRectangle(closestPointOut, transaction, dbOut, "IN", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X - 13, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateRectangle(closestPointIn, transactionIn, dbIn, "IN", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X - 13, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);

                        }

                        else if (sideFrom == "OUT" && sideTo == "OUT")
                        {
                            // OUT/OUT puts both rectangles to the right of their connectors, with
                            // the cable numbers 5 units right and 2 up.
                            CreateRectangle(closestPointOut, transaction, dbOut, "OUT", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X + 5, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateRectangle(closestPointIn, transactionIn, dbIn, "OUT", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X + 5, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        else if (sideFrom == "IN" && sideTo == "OUT")
                        {
                            // IN/OUT: the source rectangle extends left, so its cable number goes
                            // at X - 13; the destination's extends right, so its number goes at X
                            // + 5.
                            CreateRectangle(closestPointOut, transaction, dbOut, "IN", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X - 13, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateRectangle(closestPointIn, transactionIn, dbIn, "OUT", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X + 5, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);                        }

                        else
                        {
                            // Every pair not matched above, including lower-case or misspelt
                            // sides, lands here as OUT on the source and IN on the destination.
                            CreateRectangle(closestPointOut, transaction, dbOut, "OUT", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X + 5, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateRectangle(closestPointIn, transactionIn, dbIn, "IN", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X - 13, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        // Both transactions commit before any save; a throw before this point
                        // aborts both and skips the saves.
                        transactionIn.Commit();
                    }
                    transaction.Commit();
                    }


                    try
                    {
                        // The destination save runs first, while dbIn is still in scope.
                        dbIn.SaveAs(deviceTo.DWG, DwgVersion.AC1032);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Destination file was opened in the editor.");
                        saved = false;
                    }
                }
                try
                {
                    // The source save runs after the destination database has been disposed; its
                    // failure also clears saved.
                    dbOut.SaveAs(deviceFrom.DWG, DwgVersion.AC1032);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Source file was opened in the editor.");
                    saved = false;
                }

                return saved;
            }
        }

        /// <summary>
        /// Same flow as DrawRectangle, but the rectangle's corners are rounded. The side pairs are
        /// those of DrawRectangle: IN/IN, OUT/OUT and IN/OUT keep their sides, and any other pair
        /// is drawn as OUT/IN.
        /// </summary>
        public static bool DrawRoundedRectangle(Device deviceFrom, Device deviceTo, Connector ciIN, Connector ciOUT, string sideFrom, string sideTo, string cableNumber)
        {
            // False only when a SaveAs throws; reads and the lock check return false themselves.
            var saved = true;
            using (var dbOut = new Database(false, true))
            {
                // Attempt to open the AutoCAD drawing file
                try
                {
                    dbOut.ReadDwgFile(deviceFrom.DWG, FileShare.ReadWrite, false, "");
                    dbOut.CloseInput(true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not read the source file");
                    return false;
                }
                using (var dbIn = new Database(false, true))
                {
                    try
                    {
                        dbIn.ReadDwgFile(deviceTo.DWG, FileShare.ReadWrite, false, "");
                        dbIn.CloseInput(true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not read the destination file");
                        return false;
                    }

                    if (IsFileLocked(deviceFrom.DWG) || IsFileLocked(deviceTo.DWG))
                    {
                        System.Windows.MessageBox.Show("1 or 2 files are open in the editor. Operation aborted.");
                        return false;
                    }

                    // Collapses the four-way branch of the other Draw methods into one side per
                    // drawing. Example: OUT/IN gives sideOut OUT and sideIn IN. With sideFrom "in"
                    // and sideTo "OUT", sideOut is OUT because the comparison is case-sensitive,
                    // and sideIn is IN because "in" is neither IN nor OUT.
                    var sideOut = sideFrom == "IN" && (sideTo == "IN" || sideTo == "OUT") ? "IN" : "OUT";
                    var sideIn = sideTo == "OUT" && (sideFrom == "IN" || sideFrom == "OUT") ? "OUT" : "IN";

                    using (Transaction transaction = dbOut.TransactionManager.StartTransaction())
                    {
                    using (Transaction transactionIn = dbIn.TransactionManager.StartTransaction())
                    {
                        // As in the other Draw methods, ciOUT anchors the source tag and ciIN the
                        // destination tag.
                        var closestPointOut = new Point3d(ciOUT.X, ciOUT.Y, 0);
                        var closestPointIn = new Point3d(ciIN.X, ciIN.Y, 0);


                        BlockTable bt = transaction.GetObject(dbOut.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        BlockTable btIn = transactionIn.GetObject(dbIn.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btrIn = transactionIn.GetObject(btIn[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        // As in DrawRectangle, an IN tag is mirrored on the source drawing and an
                        // OUT tag on the destination drawing, and the cable number sits 13 units
                        // left of an IN connector or 5 units right of an OUT connector.
                        CreateRoundedRectangle(closestPointOut, transaction, dbOut, sideOut, sideOut == "IN", cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                        // Example: ciOUT at (100, 50) puts the label at (87, 52) when sideOut is
                        // IN and at (105, 52) when it is OUT.
                        var idMTextOut = AddMText(new Point3d(closestPointOut.X + (sideOut == "IN" ? -13 : 5), closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                        // Mirror is true on the destination only when its side is OUT, the same
                        // rule the four branches of DrawRectangle follow.
                        CreateRoundedRectangle(closestPointIn, transactionIn, dbIn, sideIn, sideIn == "OUT", cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                        var idMTextIn = AddMText(new Point3d(closestPointIn.X + (sideIn == "IN" ? -13 : 5), closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                        // Both connection strings use the same six-field layout as in the other
                        // Draw methods and go to both drawings' labels.
                        var xData = new xDataClass();
                        var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                        var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                        xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                        xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);

                        // Inner transaction first, then the outer. Nothing is saved unless both
                        // commits are reached.
                        transactionIn.Commit();
                    }
                    transaction.Commit();
                    }


                    try
                    {
                        // The destination is saved first; if that throws, the source save below
                        // still runs.
                        dbIn.SaveAs(deviceTo.DWG, DwgVersion.AC1032);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Destination file was opened in the editor.");
                        saved = false;
                    }
                }
                try
                {
                    dbOut.SaveAs(deviceFrom.DWG, DwgVersion.AC1032);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Source file was opened in the editor.");
                    saved = false;
                }

                return saved;
            }
        }

        /// <summary>
        /// Same flow as DrawRectangle, with CreateHexagon drawing a tag whose two ends are pointed.
        /// The label text and side/mirror pairs per branch are the same as for the rectangle.
        /// </summary>
        public static bool DrawHexagon(Device deviceFrom, Device deviceTo, Connector ciIN, Connector ciOUT, string sideFrom, string sideTo, string cableNumber)
        {
            // Only the two SaveAs failures clear this flag; every earlier failure returns
            // directly.
            var saved = true;
            using (var dbOut = new Database(false, true))
            {
                // Attempt to open the AutoCAD drawing file
                try
                {
                    dbOut.ReadDwgFile(deviceFrom.DWG, FileShare.ReadWrite, false, "");
                    dbOut.CloseInput(true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not read the source file");
                    return false;
                }
                using (var dbIn = new Database(false, true))
                {
                    try
                    {
                        dbIn.ReadDwgFile(deviceTo.DWG, FileShare.ReadWrite, false, "");
                        dbIn.CloseInput(true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not read the destination file");
                        return false;
                    }

                    // The exclusive-open probe runs after both databases have detached from their
                    // files, so it only detects other processes' handles or missing paths.
                    if (IsFileLocked(deviceFrom.DWG) || IsFileLocked(deviceTo.DWG))
                    {
                        System.Windows.MessageBox.Show("1 or 2 files are open in the editor. Operation aborted.");
                        return false;
                    }

                    using (Transaction transaction = dbOut.TransactionManager.StartTransaction())
                    {
                    using (Transaction transactionIn = dbIn.TransactionManager.StartTransaction())
                    {
                        var closestPointOut = new Point3d(ciOUT.X, ciOUT.Y, 0);
                        var closestPointIn = new Point3d(ciIN.X, ciIN.Y, 0);


                        BlockTable bt = transaction.GetObject(dbOut.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        BlockTable btIn = transactionIn.GetObject(dbIn.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btrIn = transactionIn.GetObject(btIn[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;



                        // Same branch table as DrawRectangle: IN tags grow left and OUT tags grow
                        // right of the connector, and mirror only selects which device's name the
                        // hexagon shows.
                        if (sideFrom == "IN" && sideTo == "IN")
                        {
                            // Source IN with mirror true: the hexagon text names deviceTo.
                            CreateHexagon(closestPointOut, transaction, dbOut, "IN", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X - 13, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateHexagon(closestPointIn, transactionIn, dbIn, "IN", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X - 13, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);

                        }

                        else if (sideFrom == "OUT" && sideTo == "OUT")
                        {
                            // Source OUT with mirror false names deviceTo; destination OUT with
                            // mirror true names deviceFrom.
                            CreateHexagon(closestPointOut, transaction, dbOut, "OUT", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X + 5, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateHexagon(closestPointIn, transactionIn, dbIn, "OUT", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X + 5, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        else if (sideFrom == "IN" && sideTo == "OUT")
                        {
                            // IN/OUT mirrors both: the source hexagon extends left and names
                            // deviceTo, the destination's extends right and names deviceFrom.
                            CreateHexagon(closestPointOut, transaction, dbOut, "IN", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X - 13, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateHexagon(closestPointIn, transactionIn, dbIn, "OUT", true, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X + 5, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        else
                        {
                            // Fallback pair: source OUT and destination IN, neither mirrored; the
                            // texts still name the far device on each drawing.
                            CreateHexagon(closestPointOut, transaction, dbOut, "OUT", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextOut = AddMText(new Point3d(closestPointOut.X + 5, closestPointOut.Y + 2, 0), cableNumber, transaction, btr);
                            CreateHexagon(closestPointIn, transactionIn, dbIn, "IN", false, cableNumber, ciIN, ciOUT, deviceFrom, deviceTo);
                            var idMTextIn = AddMText(new Point3d(closestPointIn.X - 13, closestPointIn.Y + 2, 0), cableNumber, transactionIn, btrIn);

                            var xData = new xDataClass();
                            var conStrOut = $"{deviceFrom.Sysname}|{ciOUT.ConnectorInfo}|{ciOUT.Description}||{deviceFrom.Location}|{deviceFrom.Model}";
                            var conStrIn = $"{deviceTo.Sysname}|{ciIN.ConnectorInfo}|{ciIN.Description}||{deviceTo.Location}|{deviceTo.Model}";

                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextOut, dbOut);
                            xData.AttachXDataToSelectionSetObjects(cableNumber, conStrOut, conStrIn, idMTextIn, dbIn);
                        }

                        // Destination transaction commits first; both commits precede the saves.
                        transactionIn.Commit();
                    }
                    transaction.Commit();
                    }


                    try
                    {
                        // The destination is written back to its own path before the source.
                        dbIn.SaveAs(deviceTo.DWG, DwgVersion.AC1032);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Destination file was opened in the editor.");
                        saved = false;
                    }
                }
                try
                {
                    // The source is saved after dbIn has been disposed; a failure here is reported
                    // and clears saved.
                    dbOut.SaveAs(deviceFrom.DWG, DwgVersion.AC1032);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Source file was opened in the editor.");
                    saved = false;
                }

                // True only when both SaveAs calls succeeded.
                return saved;
            }
        }

        /// <summary>
        /// Create an AutoCAD MText
        /// </summary>
        /// <param name="location"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static ObjectId AddMText(Point3d location, string content, Transaction tr, BlockTableRecord ms)
        {
            // Create MText
            using (MText mtext = new MText())
            {
                // Location is the insertion point. The Draw methods pass the connector point
                // shifted by -13 or +5 in X and +2 in Y.
                mtext.Location = location;
                // Contents holds the raw cable number. Any MText formatting codes it contains are
                // interpreted as formatting, not shown as literal text.
                mtext.Contents = content;
                // 1.8 units tall, slightly smaller than the 2-unit name text that CreateMText
                // writes inside the tags.
                mtext.TextHeight = 1.8;  // Set desired height, using same as attributes

                // Add the MText to the Model Space and notify the transaction
                ms.AppendEntity(mtext);
                // ms must be open for write in tr. The append has to come before
                // AddNewlyCreatedDBObject, and the ObjectId returned below is only valid once the
                // text is in the database.
                tr.AddNewlyCreatedDBObject(mtext, true);

                return mtext.ObjectId; // Return the ObjectId of the MText for further operations if needed
            }
        }

        /// <summary>
        /// handle the creation of an arrow at the end where the cursor has clicked
        /// </summary>
        /// <param name="closestPoint"></param>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <param name="side"></param>
        /// <param name="mirror">when opening the destination</param>
        /// <param name="cableNumber"></param>
        private static void CreateArrow(Point3d closestPoint, Transaction tr, Database db, string side, bool mirror, string cableNumber, Connector ciIn, Connector ciOut, Device dvOut, Device dvIn)
        {
            // Arrowhead sizes in drawing units: offsetY is the half-height of the head, offsetX
            // how far the tip or tail reaches past pointOut, and offsetTT how far the corners and
            // notch sit back from their edge.
            double offsetX = 1.5;
            double offsetY = 1.6;
            double offsetTT = 1.6;


            // Model space is looked up again from db through tr, so this helper works on either
            // drawing as long as tr belongs to db.
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // OUT
            if (side == "OUT")
            {
                // An OUT tag runs 25 units right of the connector. The polyline starts at the
                // connector, so stem and head form one entity.
                var pointOut = new Point3d(closestPoint.X + 25, closestPoint.Y, 0);
                var pointBack = new Point3d(closestPoint.X + 10, closestPoint.Y, 0);

                using (Polyline pline = new Polyline())
                {
                    if (mirror)
                    {
                        // Mirrored OUT head for a connector at (100, 50): (100,50), (123.4,50),
                        // (125,48.4), (126.5,48.4), (124.9,50), (126.5,51.6), (125,51.6),
                        // (123.4,50). The point at x 123.4 faces back toward the connector, with
                        // the notch on the far side.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X - offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X + offsetX, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X + offsetX - offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X + offsetX, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X - offsetTT, pointOut.Y), 0, 0, 0);
                    }
                    else
                    {
                        // Non-mirrored OUT head for the same connector: (100,50), (125,50),
                        // (123.4,48.4), (124.9,48.4), (126.5,50), (124.9,51.6), (123.4,51.6),
                        // (125,50). This gives a point at x 126.5 facing away from the connector.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X - offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X + offsetX - offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X + offsetX, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X + offsetX - offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X - offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        // The last vertex repeats vertex 1, which closes the head outline without
                        // setting Closed. Closed would instead add a segment back to vertex 0 at
                        // the connector.
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                    }

                    // Add the polyline to the model space
                    btr.AppendEntity(pline);
                    // The polyline must be appended and registered with tr before its ObjectId is
                    // handed to xDataClass.
                    tr.AddNewlyCreatedDBObject(pline, true);

                    var xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);
                }
            }

            // IN
            else
            {
                // An IN tag mirrors the OUT geometry about the connector, running 25 units to the
                // left.
                var pointOut = new Point3d(closestPoint.X - 25, closestPoint.Y, 0);
                var pointBack = new Point3d(closestPoint.X - 10, closestPoint.Y, 0);

                using (Polyline pline = new Polyline())
                {
                    if (mirror)
                    {
                        // Mirrored IN head for (100, 50): (100,50), (75,50), (76.6,48.4),
                        // (75.1,48.4), (73.5,50), (75.1,51.6), (76.6,51.6), (75,50). The point at
                        // x 73.5 faces away from the connector.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0); //click point
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X + offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X - offsetX + offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X - offsetX, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X - offsetX + offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X + offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                    }
                    else
                    {
                        // Non-mirrored IN head for (100, 50) ends its stem at x 76.6 and puts the
                        // point there, facing toward the connector, with the tail corners at x
                        // 73.5.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X + offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X - offsetX, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X - offsetX + offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X - offsetX, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X + offsetTT, pointOut.Y), 0, 0, 0);
                    }

                    // Add the polyline to the model space
                    btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);

                    var xData = new xDataClass();
                    // Only the outline is passed here; the cable-number label is handled
                    // separately by the Draw method.
                    xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);
                }
            }
        }

        /// <summary>
        /// handle the creation of a feather at the end where the cursor has clicked
        /// </summary>
        /// <param name="closestPoint"></param>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <param name="side"></param>
        /// <param name="mirror">when opening the destination</param>
        /// <param name="cableNumber"></param>
        public static void CreateFeather(Point3d closestPoint, Transaction tr, Database db, string side, bool mirror, string cableNumber, Connector ciIn, Connector ciOut, Device dvOut, Device dvIn)
        {
            // length is set in each branch from the label text, so the feather body grows with the
            // name it carries.
            double length;
            double offsetY = 1.6;
            double offsetTT = 1.6;


            // Model space of db, opened for write in tr, receives both the feather and its text.
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // OUT
            if (side == "OUT")
            {
                // OUT feathers start 25 units right of the connector, and the body extends further
                // right by length.
                var pointOut = new Point3d(closestPoint.X + 25, closestPoint.Y, 0);
                var pointBack = new Point3d(closestPoint.X + 10, closestPoint.Y, 0);

                using (Polyline pline = new Polyline())
                {
                    if (mirror)
                    {
                        // The width estimate is taken from the exact string written by CreateMText
                        // below, so the body matches the label. For OUT with mirror true, this is
                        // dvOut's Sysname and ciOut's Description.
                        length = GetStringLength($"{dvOut.Sysname} {ciOut.Description}");
                        // Example with length 10 and connector (100, 50): vertices (100,50),
                        // (123.4,50), (125,48.4), (135,48.4), (133.4,50), (135,51.6), (125,51.6),
                        // (123.4,50). The point faces the connector and the notch is at the far
                        // end.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X - offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X + length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X + length - offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X + length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X - offsetTT, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(pointOut, tr, db, $"{dvOut.Sysname} {ciOut.Description}", false, cableNumber);
                    }
                    else
                    {
                        // Non-mirrored OUT uses dvIn's name and ciIn's description instead, the
                        // far device when called for the source drawing.
                        length = GetStringLength($"{dvIn.Sysname} {ciIn.Description}");

                        // Same example, non-mirrored: (100,50), (125,50), (123.4,48.4),
                        // (133.4,48.4), (135,50), (133.4,51.6), (123.4,51.6), (125,50). Here the
                        // notch is at the connector end and the point at x 135.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X - offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X + length - offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X + length, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X + length - offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X - offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(pointOut, tr, db, $"{dvIn.Sysname} {ciIn.Description}", false, cableNumber);
                    }

                    // The text from CreateMText was appended before this polyline; both belong to
                    // the same transaction and commit or abort together.
                    btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);

                    var xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);

                }
            }

            // IN
            else
            {
                // IN feathers start 25 units left of the connector and extend further left by
                // length.
                var pointOut = new Point3d(closestPoint.X - 25, closestPoint.Y, 0);
                var pointBack = new Point3d(closestPoint.X - 10, closestPoint.Y, 0);

                using (Polyline pline = new Polyline())
                {
                    if (mirror)
                    {
                        // Mirrored IN shows dvIn's name and ciIn's description, the far device
                        // when called for the source drawing.
                        length = GetStringLength($"{dvIn.Sysname} {ciIn.Description}");
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X + offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X - length + offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X - length, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X - length + offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X + offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        // The outline ends on pointOut, repeating vertex 1, so it closes without
                        // reaching back to the connector.
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(new Point3d(pointOut.X - length + offsetTT, pointOut.Y, 0), tr, db, $"{dvIn.Sysname} {ciIn.Description}", true, cableNumber);

                    }
                    else
                    {
                        // Non-mirrored IN shows dvOut's name and ciOut's description, the far
                        // device when called for the destination drawing.
                        length = GetStringLength($"{dvOut.Sysname} {ciOut.Description}");
                        // Example with length 10 and connector (100, 50): the point sits at x
                        // 76.6, the corners at 75 and 65, and the notch at 66.6. The name text
                        // then starts at 66.6 + 1 = 67.6.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X + offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X - length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X - length + offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X - length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X + offsetTT, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(new Point3d(pointOut.X - length + offsetTT, pointOut.Y, 0), tr, db, $"{dvOut.Sysname} {ciOut.Description}", true, cableNumber);
                    }

                    // Registered with tr before xDataClass receives its ObjectId, as in the OUT
                    // branch.
                    btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);

                    var xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);

                }
            }
        }

        /// <summary>
        /// handle the creation of a rectangle at the end where the cursor has clicked
        /// </summary>
        /// <param name="closestPoint"></param>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <param name="side"></param>
        /// <param name="mirror">when opening the destination</param>
        /// <param name="cableNumber"></param>
        public static void CreateRectangle(Point3d closestPoint, Transaction tr, Database db, string side, bool mirror, string cableNumber, Connector ciIn, Connector ciOut, Device dvOut, Device dvIn)
        {
            // length comes from the label in each branch; only offsetY shapes the outline, giving
            // a body 3.2 units tall.
            double length;
            double offsetY = 1.6;
            double offsetTT = 1.6;


            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // OUT
            if (side == "OUT")
            {
                // OUT rectangles start 25 units right of the connector and grow right by the label
                // width.
                var pointOut = new Point3d(closestPoint.X + 25, closestPoint.Y, 0);
                var pointBack = new Point3d(closestPoint.X + 10, closestPoint.Y, 0);

                using (Polyline pline = new Polyline())
                {
                    if (mirror)
                    {
                        // Label is the device's Sysname and its own Description, not a connector
                        // description. Mirrored OUT uses dvOut.
                        length = GetStringLength($"{dvOut.Sysname} {dvOut.Description}");
                        // Example with length 10 and connector (100, 50): (100,50), (125,50),
                        // (125,48.4), (135,48.4), (135,50), (135,51.6), (125,51.6), (125,50). The
                        // box spans 125 to 135 in x and 48.4 to 51.6 in y.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X + length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X + length, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X + length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(pointOut, tr, db, $"{dvOut.Sysname} {dvOut.Description}", false, cableNumber);
                    }
                    else
                    {
                        // Non-mirrored OUT names dvIn; the outline built below is the same as in
                        // the mirrored case.
                        length = GetStringLength($"{dvIn.Sysname} {dvIn.Description}");

                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X + length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X + length, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X + length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(pointOut, tr, db, $"{dvIn.Sysname} {dvIn.Description}", false, cableNumber);
                    }

                    // Appended after its text; both are committed or discarded with tr.
                    btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);

                    var xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);

                }
            }

            // IN
            else
            {
                // IN rectangles start 25 units left of the connector and grow left by the label
                // width.
                var pointOut = new Point3d(closestPoint.X - 25, closestPoint.Y, 0);
                var pointBack = new Point3d(closestPoint.X - 10, closestPoint.Y, 0);

                using (Polyline pline = new Polyline())
                {
                    if (mirror)
                    {
                        // Mirrored IN names dvIn. The text is anchored at the far-left edge,
                        // pointOut.X - length, so it reads left to right inside the box.
                        length = GetStringLength($"{dvIn.Sysname} {dvIn.Description}");
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X - length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X - length, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X - length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(new Point3d(pointOut.X - length, pointOut.Y, 0), tr, db, $"{dvIn.Sysname} {dvIn.Description}", true, cableNumber);

                    }
                    else
                    {
                        // Non-mirrored IN names dvOut, with the same outline and text anchoring as
                        // the mirrored branch.
                        length = GetStringLength($"{dvOut.Sysname} {dvOut.Description}");
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X - length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X - length, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X - length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(new Point3d(pointOut.X - length, pointOut.Y, 0), tr, db, $"{dvOut.Sysname} {dvOut.Description}", true, cableNumber);
                    }

                    // Registered with tr before its ObjectId goes to xDataClass.
                    btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);

                    var xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);

                }
            }
        }


        /// <summary>
        /// handle the creation of a rounded rectangle at the end where the cursor has clicked
        /// </summary>
        /// <param name="closestPoint"></param>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <param name="side"></param>
        /// <param name="mirror">when opening the destination</param>
        /// <param name="cableNumber"></param>
        public static void CreateRoundedRectangle(Point3d closestPoint, Transaction tr, Database db, string side, bool mirror, string cableNumber, Connector ciIn, Connector ciOut, Device dvOut, Device dvIn)
        {
            // Half-height of the body; the corner radius is derived from it.
            double offsetY = 1.6;
            // Each corner is a quarter circle of radius 0.8. A bulge of tan(22.5°) bends a segment
            // into a quarter circle; it is negative when the tag runs to the left, which turns the
            // outline the other way round.
            double radius = offsetY / 2;
            // direction is +1 for OUT and -1 for any other side string, so an unrecognised side
            // draws to the left like IN.
            double direction = side == "OUT" ? 1 : -1;
            double bulge = Math.Tan(Math.PI / 8) * direction;


            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // The tag names the same device as CreateRectangle's: dvOut for a mirrored OUT tag or
            // an IN tag that is not mirrored, dvIn otherwise.
            var device = (side == "OUT") == mirror ? dvOut : dvIn;
            // Same label format as CreateRectangle: the chosen device's Sysname and Description
            // joined by a space.
            var content = $"{device.Sysname} {device.Description}";
            double length = GetStringLength(content);
            // Example: connector (100, 50), length 10. Side OUT gives pointOut (125, 50) and farX
            // 135; side IN gives pointOut (75, 50) and farX 65.
            var pointOut = new Point3d(closestPoint.X + 25 * direction, closestPoint.Y, 0);
            double farX = pointOut.X + length * direction;

            using (Polyline pline = new Polyline())
            {
                // OUT example vertices: (100,50), (125,50), (125,49.2), (125.8,48.4),
                // (134.2,48.4), (135,49.2), (135,50.8), (134.2,51.6), (125.8,51.6), (125,50.8),
                // (125,50).
                pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                // A polyline bulge shapes the segment that starts at its vertex. So bulges on
                // vertices 2, 4, 6 and 8 turn the four corner segments into arcs, while the
                // straight sides keep bulge 0.
                pline.AddVertexAt(2, new Point2d(pointOut.X, pointOut.Y - offsetY + radius), bulge, 0, 0);
                pline.AddVertexAt(3, new Point2d(pointOut.X + radius * direction, pointOut.Y - offsetY), 0, 0, 0);
                pline.AddVertexAt(4, new Point2d(farX - radius * direction, pointOut.Y - offsetY), bulge, 0, 0);
                pline.AddVertexAt(5, new Point2d(farX, pointOut.Y - offsetY + radius), 0, 0, 0);
                pline.AddVertexAt(6, new Point2d(farX, pointOut.Y + offsetY - radius), bulge, 0, 0);
                pline.AddVertexAt(7, new Point2d(farX - radius * direction, pointOut.Y + offsetY), 0, 0, 0);
                pline.AddVertexAt(8, new Point2d(pointOut.X + radius * direction, pointOut.Y + offsetY), bulge, 0, 0);
                pline.AddVertexAt(9, new Point2d(pointOut.X, pointOut.Y + offsetY - radius), 0, 0, 0);
                // Eleven vertices. The last returns to pointOut, so the body closes onto the stem
                // without setting Closed.
                pline.AddVertexAt(10, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                // Create MText
                CreateMText(side == "OUT" ? pointOut : new Point3d(pointOut.X - length, pointOut.Y, 0), tr, db, content, side != "OUT", cableNumber);

                // The text was appended by CreateMText before this outline; both commit or abort
                // together with tr.
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);

                var xData = new xDataClass();
                xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);
            }
        }

        /// <summary>
        /// handle the creation of a hexagon at the end where the cursor has clicked
        /// </summary>
        /// <param name="closestPoint"></param>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <param name="side"></param>
        /// <param name="mirror">when opening the destination</param>
        /// <param name="cableNumber"></param>
        public static void CreateHexagon(Point3d closestPoint, Transaction tr, Database db, string side, bool mirror, string cableNumber, Connector ciIn, Connector ciOut, Device dvOut, Device dvIn)
        {
            // length is set per branch from the label; offsetTT is both the inset of the near
            // corners and how far the far point sticks out.
            double length;
            double offsetY = 1.6;
            double offsetTT = 1.6;


            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // OUT
            if (side == "OUT")
            {
                // OUT hexagons start 25 units right of the connector.
                var pointOut = new Point3d(closestPoint.X + 25, closestPoint.Y, 0);
                var pointBack = new Point3d(closestPoint.X + 10, closestPoint.Y, 0);

                using (Polyline pline = new Polyline())
                {
                    if (mirror)
                    {
                        // The OUT outline is the same for both mirror values; mirror only picks
                        // dvOut (true) or dvIn (false) for the text.
                        length = GetStringLength($"{dvOut.Sysname} {dvOut.Description}");
                        // Example with length 10 and connector (100, 50): (100,50), (125,50),
                        // (126.6,48.4), (135,48.4), (136.6,50), (135,51.6), (126.6,51.6),
                        // (125,50). The ends are pointed at x 125 and 136.6, so the span is length
                        // + 1.6.
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X + offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X + length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X + length + offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X + length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X + offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(pointOut, tr, db, $"{dvOut.Sysname} {dvOut.Description}", false, cableNumber);
                    }
                    else
                    {
                        // Non-mirrored OUT names dvIn, the far device when called for the source
                        // drawing.
                        length = GetStringLength($"{dvIn.Sysname} {dvIn.Description}");

                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X + offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X + length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X + length + offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X + length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X + offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(pointOut, tr, db, $"{dvIn.Sysname} {dvIn.Description}", false, cableNumber);
                    }

                    // Appended after its text and registered with tr before xDataClass receives
                    // the ObjectId.
                    btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);

                    var xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);

                }
            }

            // IN
            else
            {
                // IN hexagons start 25 units left of the connector and grow left.
                var pointOut = new Point3d(closestPoint.X - 25, closestPoint.Y, 0);
                var pointBack = new Point3d(closestPoint.X - 10, closestPoint.Y, 0);

                using (Polyline pline = new Polyline())
                {
                    if (mirror)
                    {
                        // Mirrored IN names dvIn. For the connector (100, 50) with length 10, the
                        // points are at x 75 and 63.4, and the text anchors at 65 (66 after
                        // CreateMText's shift).
                        length = GetStringLength($"{dvIn.Sysname} {dvIn.Description}");
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X - offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X - length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X - length - offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X - length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X - offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(new Point3d(pointOut.X - length, pointOut.Y, 0), tr, db, $"{dvIn.Sysname} {dvIn.Description}", true, cableNumber);

                    }
                    else
                    {
                        // Non-mirrored IN names dvOut, with the same outline as the mirrored
                        // branch.
                        length = GetStringLength($"{dvOut.Sysname} {dvOut.Description}");
                        pline.AddVertexAt(0, new Point2d(closestPoint.X, closestPoint.Y), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(2, new Point2d(pointOut.X - offsetTT, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(3, new Point2d(pointOut.X - length, pointOut.Y - offsetY), 0, 0, 0);
                        pline.AddVertexAt(4, new Point2d(pointOut.X - length - offsetTT, pointOut.Y), 0, 0, 0);
                        pline.AddVertexAt(5, new Point2d(pointOut.X - length, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(6, new Point2d(pointOut.X - offsetTT, pointOut.Y + offsetY), 0, 0, 0);
                        pline.AddVertexAt(7, new Point2d(pointOut.X, pointOut.Y), 0, 0, 0);

                        // Create MText
                        CreateMText(new Point3d(pointOut.X - length, pointOut.Y, 0), tr, db, $"{dvOut.Sysname} {dvOut.Description}", true, cableNumber);
                    }

                    // Registered with tr before the xData call below.
                    btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);

                    var xData = new xDataClass();
                    xData.AttachXDataToSelectionSetObjects(cableNumber, pline.ObjectId, db);

                }
            }
        }

        /// <summary>
        /// Create MText for the arrow
        /// </summary>
        /// <param name="closestPoint"></param>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <param name="content"></param>
        /// <param name="mirror"></param>
        /// <param name="cableNumber"></param>
        private static void CreateMText(Point3d closestPoint, Transaction tr, Database db, string content, bool mirror, string cableNumber)
        {
            // Model space is looked up through tr, so the text lands in whichever drawing db is.
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            using (MText mtext = new MText())
            {
                // The same string the caller measured with GetStringLength, so the outline length
                // and the text agree.
                mtext.Contents = content;
                // The 1-unit shift in X and Y places MText's default top-left insertion point just
                // inside the tag. The top of the text sits 1 unit above the centre line, within
                // the outline's 1.6 half-height.
                mtext.Location = new Point3d(closestPoint.X + 1, closestPoint.Y + 1, 0);
                // 2 units tall, larger than the 1.8-unit cable-number labels from AddMText.
                mtext.TextHeight = 2;
                btr.AppendEntity(mtext);
                // Appended and registered with tr; if the transaction aborts, this text is
                // discarded too.
                tr.AddNewlyCreatedDBObject(mtext, true);

                var xData = new xDataClass();
                // Each drawn piece is passed to xDataClass individually with the cable number, so
                // the text and its outline are handed over as separate objects.
                xData.AttachXDataToSelectionSetObjects(cableNumber, mtext.ObjectId, db);
            }
        }

        /// <summary>
        /// Create MText for the arrow
        /// </summary>
        /// <param name="closestPoint"></param>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <param name="content"></param>
        /// <param name="mirror"></param>
        /// <param name="cableNumber"></param>
        private static void CreateMTextLeft(Point3d closestPoint, Transaction tr, Database db, string content, bool mirror, string cableNumber)
        {
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            using (MText mtext = new MText())
            {
                mtext.Contents = content;
                mtext.Location = new Point3d(closestPoint.X, closestPoint.Y + 1, 0);
                mtext.TextHeight = 2;
                btr.AppendEntity(mtext);
                tr.AddNewlyCreatedDBObject(mtext, true);

                var xData = new xDataClass();
                xData.AttachXDataToSelectionSetObjects(cableNumber, mtext.ObjectId, db);
            }
        }

        /// <summary>
        /// Returns the length of a given string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static double GetStringLength(string str)
        {
            // Starts at 0, so an empty string gives 0. Callers always pass at least the space
            // between name and description, so their result is at least 1.5; null properties
            // inside the interpolation count as empty text.
            double length = 0;

            // A foreach over a string visits UTF-16 code units, so a character outside the Basic
            // Multilingual Plane counts as two 1.5-unit characters.
            foreach (char c in str)
            {
                // Estimated width per character: 2.2 for upper-case letters and 1.5 for everything
                // else, including lower case, digits, spaces and punctuation. Example: "PUMP 1 In"
                // has five capitals (11) and four others (6), for 17.
                if (Char.IsLower(c))
                    length += 1.5;
                else if (Char.IsUpper(c))
                    length += 2.2;
                else
                   length += 1.5; 
            }

            // In drawing units; used directly as the body length of feather, rectangle,
            // rounded-rectangle and hexagon tags.
            return length;
        }
    }
}
