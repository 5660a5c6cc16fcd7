// Stand-in for the CAD system's database objects (Autodesk.AutoCAD.DatabaseServices): objects,
// extended data, symbol tables and block table records. The CAD program is a host that is not
// rebuilt here; only the members the project calls, and those a drawing is written with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }

        public void Add(TypedValue value) => _values.Add(value);

        public TypedValue[] AsArray() => _values.ToArray();

        public IEnumerator<TypedValue> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// The body is empty because this stub holds no unmanaged memory, whereas AutoCAD's
        /// ResultBuffer wraps a native buffer that Dispose releases.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class DBObject : IDisposable
    {
        // Extended data per application, in the order the applications were first attached.
        private readonly List<KeyValuePair<string, List<TypedValue>>> _xdata = new List<KeyValuePair<string, List<TypedValue>>>();

        public Database Database { get; private set; }
        public ObjectId ObjectId => Database == null ? default : new ObjectId(Database, Handle);
        private long Handle { get; set; }

        internal virtual string DxfName => "AcDb" + GetType().Name;

        internal void Attach(Database database, long handle)
        {
            Database = database;
            Handle = handle;
        }

        /// <summary>Gives every application's group, or null when the object has none.</summary>
        public ResultBuffer XData
        {
            get
            {
                if (_xdata.Count == 0) return null;
                var buffer = new ResultBuffer();
                foreach (var group in _xdata)
                {
                    buffer.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, group.Key));
                    foreach (var value in group.Value) buffer.Add(value);
                }
                return buffer;
            }
            set
            {
                // Each application named in the buffer has its group replaced by a copy of the
                // values that follow it; an application with no values loses its group.
                string app = null;
                var groups = new List<KeyValuePair<string, List<TypedValue>>>();
                foreach (var item in value ?? new ResultBuffer())
                {
                    if (item.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    {
                        app = (string)item.Value;
                        if (Database != null && !Database.IsRegistered(app))
                            throw new InvalidOperationException("eRegappIdNotFound: " + app);
                        groups.Add(new KeyValuePair<string, List<TypedValue>>(app, new List<TypedValue>()));
                    }
                    else if (app == null) throw new InvalidOperationException("eBadDxfSequence");
                    else groups[groups.Count - 1].Value.Add(item);
                }
                foreach (var group in groups)
                {
                    var index = _xdata.FindIndex(x => string.Equals(x.Key, group.Key, StringComparison.OrdinalIgnoreCase));
                    if (group.Value.Count == 0)
                    {
                        if (index >= 0) _xdata.RemoveAt(index);
                    }
                    else if (index >= 0) _xdata[index] = group;
                    else _xdata.Add(group);
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var group = _xdata.FirstOrDefault(x => string.Equals(x.Key, applicationName, StringComparison.OrdinalIgnoreCase));
            if (group.Key == null) return null;
            var buffer = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, group.Key));
            foreach (var value in group.Value) buffer.Add(value);
            return buffer;
        }

        public void UpgradeOpen()
        {
            Database?.TransactionManager.TopTransaction?.BeforeWrite(this);
        }

        /// <summary>A copy that belongs to no database.</summary>
        public object Clone()
        {
            var copy = Create(GetType().Name);
            var state = new XElement("State");
            Save(state);
            copy.Load(state);
            return copy;
        }

        /// <summary>Disposing the wrapper leaves a database-resident object in place.</summary>
        public void Dispose() { }

        internal virtual void Save(XElement e)
        {
            foreach (var group in _xdata)
                e.Add(new XElement("XData", new XAttribute("App", group.Key),
                    group.Value.Select(v => new XElement("Value", new XAttribute("Code", v.TypeCode),
                        new XAttribute("Type", v.Value.GetType().Name),
                        Convert.ToString(v.Value, CultureInfo.InvariantCulture)))));
        }

        internal virtual void Load(XElement e)
        {
            _xdata.Clear();
            foreach (var group in e.Elements("XData"))
                _xdata.Add(new KeyValuePair<string, List<TypedValue>>(group.Attribute("App").Value,
                    group.Elements("Value").Select(v => new TypedValue((int)v.Attribute("Code"),
                        Convert.ChangeType(v.Value, Type.GetType("System." + v.Attribute("Type").Value), CultureInfo.InvariantCulture))).ToList()));
        }

        internal static DBObject Create(string typeName)
        {
            switch (typeName)
            {
                case nameof(BlockTable): return new BlockTable();
                case nameof(BlockTableRecord): return new BlockTableRecord();
                case nameof(RegAppTable): return new RegAppTable();
                case nameof(RegAppTableRecord): return new RegAppTableRecord();
                case nameof(BlockReference): return new BlockReference();
                case nameof(AttributeReference): return new AttributeReference();
                case nameof(AttributeDefinition): return new AttributeDefinition();
                case nameof(Line): return new Line();
                case nameof(Polyline): return new Polyline();
                case nameof(MText): return new MText();
                default: throw new InvalidOperationException("Unknown object type " + typeName);
            }
        }
    }

    public class DBObjectCollection : IEnumerable<DBObject>
    {
        private readonly List<DBObject> _items = new List<DBObject>();

        internal void Add(DBObject obj) => _items.Add(obj);

        public IEnumerator<DBObject> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.SetAttributeValue("Name", Name);
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            Name = (string)e.Attribute("Name");
        }
    }

    /// <summary>Records are found by name without regard to case.</summary>
    public abstract class SymbolTable : DBObject
    {
        private readonly List<long> _records = new List<long>();

        private SymbolTableRecord Find(string name) =>
            _records.Select(h => (SymbolTableRecord)Database.Lookup(h))
                .FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Has(string name) => Find(name) != null;

        public ObjectId this[string name] =>
            Find(name)?.ObjectId ?? throw new InvalidOperationException("eKeyNotFound: " + name);

        /// <summary>
        /// No open mode is tracked here, so a table can gain records without having been opened for
        /// write, unlike AutoCAD, which throws eNotOpenForWrite on a table opened for read.
        /// </summary>
        public ObjectId Add(SymbolTableRecord record)
        {
            if (Has(record.Name)) throw new InvalidOperationException("eDuplicateRecordName: " + record.Name);
            return Database.Register(record, _records);
        }

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.Add(_records.Select(h => new XElement("Record", new XAttribute("Handle", h))));
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            _records.Clear();
            _records.AddRange(Xml.Handles(e, "Record"));
        }
    }

    public class BlockTable : SymbolTable { }

    public class RegAppTable : SymbolTable { }

    public class RegAppTableRecord : SymbolTableRecord { }

    /// <summary>A block definition, or model space; enumerates the ids of its entities in the order they were appended.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";

        private readonly List<long> _entities = new List<long>();

        /// <summary>
        /// Appending works here without UpgradeOpen because no open mode is kept, unlike AutoCAD,
        /// which throws eNotOpenForWrite when the block table record was opened for read.
        /// </summary>
        public ObjectId AppendEntity(Entity entity)
        {
            var id = Database.Register(entity, _entities);
            entity.OnAppended();
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Database.Ids(_entities);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override void Save(XElement e)
        {
            base.Save(e);
            e.Add(_entities.Select(h => new XElement("Entity", new XAttribute("Handle", h))));
        }

        internal override void Load(XElement e)
        {
            base.Load(e);
            _entities.Clear();
            _entities.AddRange(Xml.Handles(e, "Entity"));
        }
    }
}
