// Stand-in for the CAD system's entities (Autodesk.AutoCAD.DatabaseServices): block references
// with attributes, attribute definitions, lines, lightweight polylines with bulges and MText.
// The CAD program is a host that is not rebuilt here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";

        /// <summary>Only block references break up; they give copies of their definition's entities in world coordinates.</summary>
        public virtual void Explode(DBObjectCollection entitySet)
        {
            throw new InvalidOperationException("eCannotExplodeEntity");
        }

        internal abstract void Transform(Matrix3d m);

        internal virtual void OnAppended() { }

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.SetAttributeValue("Layer", Layer);
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            Layer = (string)e.Attribute("Layer") ?? "0";
        }
    }

    public class Line : Entity
    {
        public Line() { }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            StartPoint = pointer1;
            EndPoint = pointer2;
        }

        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public double Length => StartPoint.DistanceTo(EndPoint);
        public Vector3d Delta => new Vector3d(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y, EndPoint.Z - StartPoint.Z);

        internal override void Transform(Matrix3d m)
        {
            StartPoint = StartPoint.TransformBy(m);
            EndPoint = EndPoint.TransformBy(m);
        }

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.SetAttributeValue("Start", Xml.Text(StartPoint));
            e.SetAttributeValue("End", Xml.Text(EndPoint));
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            StartPoint = Xml.Point(e.Attribute("Start").Value);
            EndPoint = Xml.Point(e.Attribute("End").Value);
        }
    }

    /// <summary>A lightweight polyline; the bulge of a vertex bends the segment that starts there.</summary>
    public class Polyline : Entity
    {
        private readonly List<(Point2d Point, double Bulge, double StartWidth, double EndWidth)> _vertices =
            new List<(Point2d, double, double, double)>();

        internal override string DxfName => "AcDbPolyline";

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            _vertices.Insert(index, (pt, bulge, startWidth, endWidth));
        }

        public double Length
        {
            get
            {
                double length = 0;
                for (var i = 0; i + 1 < _vertices.Count; i++)
                {
                    var chord = _vertices[i].Point.DistanceTo(_vertices[i + 1].Point);
                    var angle = 4 * Math.Atan(_vertices[i].Bulge);
                    length += Math.Abs(angle) < 1e-12 ? chord : Math.Abs(chord * angle / (2 * Math.Sin(angle / 2)));
                }
                return length;
            }
        }

        internal override void Transform(Matrix3d m)
        {
            for (var i = 0; i < _vertices.Count; i++)
            {
                var p = new Point3d(_vertices[i].Point.X, _vertices[i].Point.Y, 0).TransformBy(m);
                _vertices[i] = (new Point2d(p.X, p.Y), _vertices[i].Bulge, _vertices[i].StartWidth, _vertices[i].EndWidth);
            }
        }

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.Add(_vertices.Select(v => new XElement("Vertex",
                new XAttribute("Point", Xml.Text(new Point3d(v.Point.X, v.Point.Y, 0))),
                new XAttribute("Bulge", Xml.Text(v.Bulge)),
                new XAttribute("StartWidth", Xml.Text(v.StartWidth)),
                new XAttribute("EndWidth", Xml.Text(v.EndWidth)))));
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            _vertices.Clear();
            foreach (var v in e.Elements("Vertex"))
            {
                var p = Xml.Point(v.Attribute("Point").Value);
                _vertices.Add((new Point2d(p.X, p.Y), Xml.Number(v, "Bulge"), Xml.Number(v, "StartWidth"), Xml.Number(v, "EndWidth")));
            }
        }
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        public double TextHeight { get; set; }

        internal override void Transform(Matrix3d m) => Location = Location.TransformBy(m);

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.SetAttributeValue("Location", Xml.Text(Location));
            e.SetAttributeValue("Contents", Contents);
            e.SetAttributeValue("TextHeight", Xml.Text(TextHeight));
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            Location = Xml.Point(e.Attribute("Location").Value);
            Contents = (string)e.Attribute("Contents");
            TextHeight = Xml.Number(e, "TextHeight");
        }
    }

    /// <summary>Text with a position; attribute tags are kept here, as given, spaces included.</summary>
    public abstract class DBText : Entity
    {
        public Point3d Position { get; set; }
        public string TextString { get; set; } = "";
        public string Tag { get; set; } = "";

        internal override void Transform(Matrix3d m) => Position = Position.TransformBy(m);

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.SetAttributeValue("Position", Xml.Text(Position));
            e.SetAttributeValue("TextString", TextString);
            e.SetAttributeValue("Tag", Tag);
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            Position = Xml.Point(e.Attribute("Position").Value);
            TextString = (string)e.Attribute("TextString");
            Tag = (string)e.Attribute("Tag");
        }
    }

    public class AttributeDefinition : DBText
    {
    }

    public class AttributeReference : DBText
    {
        internal override string DxfName => "AcDbAttribute";
    }

    /// <summary>The attribute references of one block reference, enumerated as ids.</summary>
    public class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference _owner;
        internal readonly List<long> Handles = new List<long>();
        internal readonly List<AttributeReference> Pending = new List<AttributeReference>();

        internal AttributeCollection(BlockReference owner) { _owner = owner; }

        /// <summary>The attribute joins the reference's database, or does when the reference is appended.</summary>
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            if (_owner.Database == null)
            {
                Pending.Add(attribute);
                return default;
            }
            return _owner.Database.Register(attribute, Handles);
        }

        public IEnumerator<ObjectId> GetEnumerator() => _owner.Database?.Ids(Handles) ?? Enumerable.Empty<ObjectId>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockReference : Entity
    {
        private long _block;

        internal BlockReference() { AttributeCollection = new AttributeCollection(this); }

        public BlockReference(Point3d position, ObjectId blockTableRecord) : this()
        {
            Position = position;
            _block = blockTableRecord.Handle;
        }

        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1, 1, 1);
        public AttributeCollection AttributeCollection { get; }
        public ObjectId BlockTableRecord => new ObjectId(Database, _block);

        internal override void OnAppended()
        {
            foreach (var attribute in AttributeCollection.Pending) AttributeCollection.AppendAttribute(attribute);
            AttributeCollection.Pending.Clear();
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            var transform = Matrix3d.BlockTransform(Position, Rotation, ScaleFactors);
            foreach (var id in (BlockTableRecord)Database.Lookup(_block))
            {
                var copy = (Entity)id.Database.Lookup(id.Handle).Clone();
                copy.Transform(transform);
                entitySet.Add(copy);
            }
        }

        internal override void Transform(Matrix3d m) => Position = Position.TransformBy(m);

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.SetAttributeValue("Block", _block);
            e.SetAttributeValue("Position", Xml.Text(Position));
            e.SetAttributeValue("Rotation", Xml.Text(Rotation));
            e.SetAttributeValue("Scale", Xml.Text(new Point3d(ScaleFactors.X, ScaleFactors.Y, ScaleFactors.Z)));
            e.Add(AttributeCollection.Handles.Select(h => new XElement("Attribute", new XAttribute("Handle", h))));
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            _block = (long)e.Attribute("Block");
            Position = Xml.Point(e.Attribute("Position").Value);
            Rotation = Xml.Number(e, "Rotation");
            var scale = Xml.Point(e.Attribute("Scale").Value);
            ScaleFactors = new Scale3d(scale.X, scale.Y, scale.Z);
            AttributeCollection.Handles.Clear();
            AttributeCollection.Handles.AddRange(Xml.Handles(e, "Attribute"));
        }
    }
}
