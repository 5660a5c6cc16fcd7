using System;
using System.Collections.Generic;
using galririo_engine.Models.EquipmentList;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace galririo_engine.CadInteraction {
    /// <summary>
    /// Finds a block's input and output connectors from the short lines drawn inside it.
    /// </summary>
    internal static class Connectors {
        /// <summary>
        ///     Gets the connectors from a block
        /// </summary>
        /// <param name="br">BlockReference</param>
        /// <param name="dv">Device</param>
        /// <param name="db">Database</param>
        internal static void GetConnectors(BlockReference br, Device dv, Database db) {
            // Maps world coordinates into the drawing's current UCS, built from its origin and X
            // and Y axes, with Z as their cross product.
            var ecsConversion = Matrix3d.AlignCoordinateSystem(new Point3d(0, 0, 0), new Vector3d(1, 0, 0),
                new Vector3d(0, 1, 0), new Vector3d(0, 0, 1),
                db.Ucsorg, db.Ucsxdir, db.Ucsydir, db.Ucsxdir.CrossProduct(db.Ucsydir));

            dv.Ins = new List<Connector>();
            dv.Outs = new List<Connector>();

            var dco = new DBObjectCollection();
            br.Explode(dco);
            var scale = br.ScaleFactors;
            // A connector stub is 6 drawing units long before scaling, so with an X scale of 2
            // (or -2, mirrored) only lines of length 12 count. Lengths are compared after rounding
            // to two decimals.
            var correctLength = 6 * Math.Abs(scale.X);

            foreach (Entity ent in dco) {
                if (ent is Line) {
                    var line = (Line) ent;

                    // Stubs pointing in negative X are inputs and those pointing in positive X are
                    // outputs. A stub of the right length with no X change matches neither and is
                    // skipped.
                    if (Math.Round(line.Length, 2) == Math.Round(correctLength, 2) && line.Delta.X < 0) {
                        var conn = StaticGeometry.GetConnectorInfo(br, line.EndPoint, ecsConversion);
                        dv.Ins.Add(conn);
                    }
                    else if (Math.Round(line.Length, 2) == Math.Round(correctLength, 2) && line.Delta.X > 0) {
                        var conn = StaticGeometry.GetConnectorInfo(br, line.EndPoint, ecsConversion);
                        dv.Outs.Add(conn);
                    }
                }
            }
            foreach (DBObject obj in dco)
                obj.Dispose();
        }
    }
}
