/*
 * Builds a Connector for one circle point by reading the attribute definitions of an exploded
 * block reference.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using galririo_engine.Models.EquipmentList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace galririo_engine.CadInteraction
{
    internal static class StaticGeometry
    {
        public static Connector GetConnectorInfo(BlockReference br, Point3d circlePoint, Matrix3d ucs2wcs)
        {
            var explode = new DBObjectCollection();
            // Exploding yields temporary objects that are outside the database, and they are
            // disposed before returning.
            br.Explode(explode);
            List<AttributeDefinition> attDefs = new List<AttributeDefinition>();
            List<MText> mtexts = new List<MText>();
            foreach (Entity entity in explode)
            {
                if (entity is AttributeDefinition)
                {
                    AttributeDefinition attDef = (AttributeDefinition)entity;
                    attDefs.Add(attDef);
                }
                if (entity is MText)
                {
                    var mtext = (MText)entity;
                    mtexts.Add(mtext);
                }
            }
            Connector conn = new Connector();
            // Positions are transformed with ucs2wcs before measuring. ConnectorInfo takes the
            // definition nearest circlePoint, and this throws if the block has no attribute
            // definitions.
            attDefs = attDefs.OrderBy(x => circlePoint.DistanceTo(x.Position.TransformBy(ucs2wcs))).ToList();
            conn.ConnectorInfo = attDefs.ElementAt(0).TextString;
            var newPoint = new Point3d(circlePoint.X, circlePoint.Y - 1, 0);
            // Only vertical distance to a point one unit below the circle counts. With the circle
            // at Y=10, definitions at Y=9.2 and Y=10 score 0.2 and 1, so the first wins.
            attDefs = attDefs.OrderBy(x => Math.Abs(newPoint.Y - x.Position.TransformBy(ucs2wcs).Y)).ToList();
            conn.Description = attDefs.ElementAt(0).TextString;

            // Keeps the layer text before the first underscore, so POWER_IN gives POWER.
            conn.Layer = attDefs.ElementAt(0).Layer.Split('_').ElementAt(0);

            conn.Quantity = 1;
            conn.X = circlePoint.X;
            conn.Y = circlePoint.Y;
            foreach (DBObject obj in explode)
                obj.Dispose();

            return conn;
        }
    }
}
