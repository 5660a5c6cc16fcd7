// Stand-in for the CAD system's drawing database (Autodesk.AutoCAD.DatabaseServices): the CAD
// program is a host that is not rebuilt here. A drawing is kept in an XML format of this
// stand-in's own, written by SaveAs and read by ReadDwgFile; it is not DWG.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }

    public enum DwgVersion { AC1032 = 33 }

    public enum DxfCode { ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001 }

    public class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> _objects = new Dictionary<long, DBObject>();
        private long _nextHandle = 1;
        private long _blockTable, _regAppTable;
        private FileStream _input;

        /// <summary>With buildDefaultDrawing set, the database gets a block table with model space and a RegApp table.</summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            Ucsxdir = new Vector3d(1, 0, 0);
            Ucsydir = new Vector3d(0, 1, 0);
            if (!buildDefaultDrawing) return;
            var blockTable = new BlockTable();
            _blockTable = Register(blockTable).Handle;
            blockTable.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            var regApps = new RegAppTable();
            _regAppTable = Register(regApps).Handle;
            regApps.Add(new RegAppTableRecord { Name = "ACAD" });
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId => new ObjectId(this, _blockTable);
        public ObjectId RegAppTableId => new ObjectId(this, _regAppTable);
        public Point3d Ucsorg { get; private set; }
        public Vector3d Ucsxdir { get; private set; }
        public Vector3d Ucsydir { get; private set; }

        internal ObjectId Register(DBObject obj)
        {
            if (obj.Database == this) return obj.ObjectId;
            var handle = _nextHandle++;
            obj.Attach(this, handle);
            _objects[handle] = obj;
            TransactionManager.TopTransaction?.OnUndo(() => _objects.Remove(handle));
            return obj.ObjectId;
        }

        /// <summary>Registers the object and lists it among its owner's handles; an abort takes both back.</summary>
        internal ObjectId Register(DBObject obj, List<long> ownerHandles)
        {
            var id = Register(obj);
            ownerHandles.Add(id.Handle);
            TransactionManager.TopTransaction?.OnUndo(() => ownerHandles.Remove(id.Handle));
            return id;
        }

        /// <summary>The ids of the handles, taken at the moment of the call.</summary>
        internal IEnumerator<ObjectId> Ids(List<long> handles) =>
            handles.Select(h => new ObjectId(this, h)).ToList().GetEnumerator();

        internal DBObject Lookup(long handle)
        {
            if (_objects.TryGetValue(handle, out var obj)) return obj;
            throw new InvalidOperationException("eUnknownHandle: no object with handle " + handle + " in this database.");
        }

        internal bool IsRegistered(string appName)
        {
            return _regAppTable != 0 && ((RegAppTable)Lookup(_regAppTable)).Has(appName);
        }

        /// <summary>
        /// Reads a drawing written by SaveAs; throws when the file is missing, locked or not such a drawing.
        /// As in the CAD system, the file stays open with the given share until CloseInput(true) or Dispose.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare share, bool allowCPConversion, string password)
        {
            _input?.Dispose();
            _input = new FileStream(fileName, FileMode.Open, FileAccess.Read, share);
            var doc = XDocument.Load(_input);
            var root = doc.Root;
            if (root == null || root.Name != "Drawing") throw new InvalidDataException("eBadDwgHeader: " + fileName);
            _objects.Clear();
            _nextHandle = (long)root.Attribute("NextHandle");
            _blockTable = (long)root.Attribute("BlockTable");
            _regAppTable = (long)root.Attribute("RegAppTable");
            Ucsorg = Xml.Point(root.Attribute("Ucsorg").Value);
            var x = Xml.Point(root.Attribute("Ucsxdir").Value);
            var y = Xml.Point(root.Attribute("Ucsydir").Value);
            Ucsxdir = new Vector3d(x.X, x.Y, x.Z);
            Ucsydir = new Vector3d(y.X, y.Y, y.Z);
            foreach (var element in root.Elements())
            {
                var obj = DBObject.Create(element.Name.LocalName);
                var handle = (long)element.Attribute("Handle");
                obj.Attach(this, handle);
                obj.Load(element);
                _objects[handle] = obj;
            }
        }

        /// <summary>Writes the whole drawing to the path, replacing any file there.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            var root = new XElement("Drawing",
                new XAttribute("Format", "CAD stand-in drawing, not DWG"),
                new XAttribute("Version", version.ToString()),
                new XAttribute("NextHandle", _nextHandle),
                new XAttribute("BlockTable", _blockTable),
                new XAttribute("RegAppTable", _regAppTable),
                new XAttribute("Ucsorg", Xml.Text(Ucsorg)),
                new XAttribute("Ucsxdir", Xml.Text(new Point3d(Ucsxdir.X, Ucsxdir.Y, Ucsxdir.Z))),
                new XAttribute("Ucsydir", Xml.Text(new Point3d(Ucsydir.X, Ucsydir.Y, Ucsydir.Z))));
            foreach (var pair in _objects.OrderBy(p => p.Key))
            {
                var element = new XElement(pair.Value.GetType().Name, new XAttribute("Handle", pair.Key));
                pair.Value.Save(element);
                root.Add(element);
            }
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                new XDocument(root).Save(stream);
        }

        public void CloseInput(bool closeFile)
        {
            if (!closeFile) return;
            _input?.Dispose();
            _input = null;
        }

        public void Dispose()
        {
            CloseInput(true);
        }
    }

    public class TransactionManager
    {
        private readonly Database _database;
        private readonly List<Transaction> _open = new List<Transaction>();

        internal TransactionManager(Database database) { _database = database; }

        public Transaction TopTransaction => _open.Count == 0 ? null : _open[_open.Count - 1];

        public Transaction StartTransaction()
        {
            var transaction = new Transaction(_database, TopTransaction);
            _open.Add(transaction);
            return transaction;
        }

        internal void End(Transaction transaction)
        {
            if (TopTransaction != transaction) throw new InvalidOperationException("eNotTopTransaction");
            _open.RemoveAt(_open.Count - 1);
        }
    }

    /// <summary>
    /// Objects are live in the database; a transaction records how to undo what was done through
    /// it. Dispose without Commit undoes it; Commit hands the record on to the enclosing
    /// transaction, or makes the changes permanent when there is none.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Database _database;
        private readonly Transaction _outer;
        private readonly List<Action> _undo = new List<Action>();
        private readonly HashSet<long> _saved = new HashSet<long>();
        private bool _ended;

        internal Transaction(Database database, Transaction outer)
        {
            _database = database;
            _outer = outer;
        }

        internal void OnUndo(Action action) => _undo.Add(action);

        internal void BeforeWrite(DBObject obj)
        {
            if (!_saved.Add(obj.ObjectId.Handle)) return;
            var state = new XElement("State");
            obj.Save(state);
            _undo.Add(() => obj.Load(state));
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (_ended) throw new InvalidOperationException("eNoActiveTransactions");
            var obj = id.Database.Lookup(id.Handle);
            if (mode == OpenMode.ForWrite) BeforeWrite(obj);
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) _database.Register(obj);
        }

        public void Commit()
        {
            if (_ended) throw new InvalidOperationException("eNoActiveTransactions");
            _outer?._undo.AddRange(_undo);
            _ended = true;
            _database.TransactionManager.End(this);
        }

        public void Dispose()
        {
            if (_ended) return;
            for (var i = _undo.Count - 1; i >= 0; i--) _undo[i]();
            _ended = true;
            _database.TransactionManager.End(this);
        }
    }

    public struct ObjectId
    {
        internal ObjectId(Database database, long handle)
        {
            Database = database;
            Handle = handle;
        }

        internal Database Database { get; }
        internal long Handle { get; }

        public Runtime.RXClass ObjectClass => new Runtime.RXClass(Database.Lookup(Handle).DxfName);

        /// <summary>Opens the object through the top transaction of its database.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            var transaction = Database.TransactionManager.TopTransaction
                              ?? throw new InvalidOperationException("eNoActiveTransactions");
            return transaction.GetObject(this, mode);
        }

        public override string ToString() => "(" + Handle + ")";
    }

    internal static class Xml
    {
        internal static string Text(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        internal static string Text(Point3d p) => Text(p.X) + " " + Text(p.Y) + " " + Text(p.Z);

        internal static double Number(XElement e, string name) =>
            double.Parse(e.Attribute(name).Value, CultureInfo.InvariantCulture);

        internal static Point3d Point(string text)
        {
            var parts = text.Split(' ').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(parts[0], parts[1], parts[2]);
        }

        internal static List<long> Handles(XElement e, string name) =>
            e.Elements(name).Select(x => (long)x.Attribute("Handle")).ToList();
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public class RXClass
    {
        internal RXClass(string name) { Name = name; }

        public string Name { get; }
    }
}
