using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace GalririoProjectManager.Tests
{
    /// <summary>
    /// Writes test drawings through the CAD API, as the CAD program would have saved them.
    /// </summary>
    internal sealed class Drawing : IDisposable
    {
        private readonly Database _db = new Database(true, true);
        private readonly Transaction _tr;
        private readonly BlockTableRecord _modelSpace;

        public Drawing()
        {
            _tr = _db.TransactionManager.StartTransaction();
            var blockTable = (BlockTable)_tr.GetObject(_db.BlockTableId, OpenMode.ForWrite);
            _modelSpace = (BlockTableRecord)_tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
        }

        public static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "galririo-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A device block: an input stub to the left, an output stub to the right, each labelled by attribute definitions.</summary>
        public ObjectId DeviceBlock(string name)
        {
            return Block(name,
                new Line(new Point3d(0, 0, 0), new Point3d(-6, 0, 0)),
                new AttributeDefinition { Position = new Point3d(-7, 0.5, 0), TextString = "IN1", Layer = "AV_Info" },
                new AttributeDefinition { Position = new Point3d(-7, -1, 0), TextString = "HDMI", Layer = "VIDEO_Desc" },
                new Line(new Point3d(10, 10, 0), new Point3d(16, 10, 0)),
                new AttributeDefinition { Position = new Point3d(17, 10.5, 0), TextString = "OUT1", Layer = "AV_Info" },
                new AttributeDefinition { Position = new Point3d(17, 9, 0), TextString = "SDI", Layer = "AUDIO_Desc" },
                new Line(new Point3d(0, -5, 0), new Point3d(10, -5, 0)));
        }

        public ObjectId Block(string name, params Entity[] entities)
        {
            var blockTable = (BlockTable)_tr.GetObject(_db.BlockTableId, OpenMode.ForWrite);
            var record = new BlockTableRecord { Name = name };
            var id = blockTable.Add(record);
            foreach (var entity in entities) record.AppendEntity(entity);
            return id;
        }

        public BlockReference Insert(ObjectId block, double x, double y, params (string Tag, string Text)[] attributes)
        {
            var reference = new BlockReference(new Point3d(x, y, 0), block);
            _modelSpace.AppendEntity(reference);
            foreach (var (tag, text) in attributes)
                reference.AttributeCollection.AppendAttribute(new AttributeReference { Tag = tag, TextString = text });
            return reference;
        }

        public T Add<T>(T entity, string app = null, params string[] values) where T : Entity
        {
            _modelSpace.AppendEntity(entity);
            if (app != null) XData(entity, app, values);
            return entity;
        }

        public void XData(Entity entity, string app, params string[] values)
        {
            var regApps = (RegAppTable)_tr.GetObject(_db.RegAppTableId, OpenMode.ForWrite);
            if (!regApps.Has(app)) regApps.Add(new RegAppTableRecord { Name = app });
            var buffer = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, app));
            foreach (var value in values) buffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, value));
            entity.XData = buffer;
        }

        public static MText Text(string contents) => new MText { Contents = contents, Location = new Point3d(0, 0, 0) };

        public static Polyline Polyline(params (double X, double Y, double Bulge)[] vertices)
        {
            var polyline = new Polyline();
            for (var i = 0; i < vertices.Length; i++)
                polyline.AddVertexAt(i, new Point2d(vertices[i].X, vertices[i].Y), vertices[i].Bulge, 0, 0);
            return polyline;
        }

        public string Save(string folder, string name)
        {
            _tr.Commit();
            var path = Path.Combine(folder, name);
            _db.SaveAs(path, DwgVersion.AC1032);
            return path;
        }

        public void Dispose()
        {
            _tr.Dispose();
            _db.Dispose();
        }
    }
}
