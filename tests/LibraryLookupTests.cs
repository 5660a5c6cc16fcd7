/*
 * A shared fixture moves the process working directory to a temporary folder and builds two SQLite
 * library files there. One is a manufacturer library, and the other holds parameter names and
 * per-model values. The tests then read these files through the engine: equipment-list
 * descriptions come from a saved drawing, device properties are merged from the library and a
 * project parameter file, and connectors come from the library. The fixture restores the previous
 * directory when the class's tests finish.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using galririo_engine.CadInteraction;
using galririo_engine.Models.EquipmentList;
using Xunit;

namespace GalririoProjectManager.Tests
{
    /// <summary>
    /// Makes the fixed library folder C:\Users\Public\SharedLibrary resolve under a working folder
    /// of the tests' own: on these machines that text is a relative name.
    /// </summary>
    public sealed class SharedLibrary : IDisposable
    {
        private const string Folder = @"C:\Users\Public\SharedLibrary";
        private readonly string _previous = Environment.CurrentDirectory;

        public SharedLibrary()
        {
            // The working directory is process-wide, so every later relative path in this class's
            // tests resolves under this temporary folder until Dispose runs.
            Environment.CurrentDirectory = Drawing.TempFolder();
            Directory.CreateDirectory(Folder);
            // The manufacturer library is named after the manufacturer with an .xml extension but
            // is written as an SQLite database. Full_Table gives each model's description and
            // sizes, and Options and Options_Hard give descriptions for OPTION and HARD attribute
            // values.
            Database(Path.Combine(Folder, "Acme") + ".xml",
                "create table Full_Table (Manufacturer TEXT, Model TEXT, Comment TEXT, Width REAL, Height REAL, Depth REAL, Power REAL, INs TEXT, OUTs TEXT)",
                "insert into Full_Table values ('Acme', 'X 200', 'Acme 24 port switch', 440, 44, 300, 150, '', '')",
                "create table Options (Manufacturer TEXT, OptName TEXT, Comment TEXT)",
                "insert into Options values ('Acme', 'Dante', 'Dante audio licence')",
                "create table Options_Hard (Manufacturer TEXT, OptName TEXT, Comment TEXT)",
                "insert into Options_Hard values ('Acme', 'Fan kit', 'Spare fan tray')");
            // Devices links a manufacturer and model to a parameter id and value. X 200 gets only
            // Colour (id 2), and the Weight row belongs to Z 9.
            Database(Folder + @"\Parameters.sqlite3",
                "create table Parameters (id INTEGER, parameter TEXT)",
                "insert into Parameters values (1, 'Weight'), (2, 'Colour')",
                "create table Devices (manufacturer TEXT, model TEXT, parameter INTEGER, value TEXT)",
                "insert into Devices values ('Acme', 'X 200', 2, 'Black'), ('Acme', 'Z 9', 1, '9 kg')");
        }

        /// <summary>
        /// Starts from a new empty file at path and runs the statements in the given order on one
        /// connection, so create statements must come before the inserts that use them.
        /// </summary>
        public static void Database(string path, params string[] statements)
        {
            SQLiteConnection.CreateFile(path);
            using (var connection = new SQLiteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                foreach (var sql in statements) new SQLiteCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public void Dispose() => Environment.CurrentDirectory = _previous;
    }

    /// <summary>
    /// xUnit builds one SharedLibrary before this class's first test and disposes it after the
    /// last, so all three tests see the same library files.
    /// </summary>
    public class LibraryLookupTests : IClassFixture<SharedLibrary>
    {
        [Fact]
        public void EquipmentListTakesDescriptionsFromTheManufacturerLibrary()
        {
            var folder = Drawing.TempFolder();
            string path;
            using (var drawing = new Drawing())
            {
                var block = drawing.DeviceBlock("DEV");
                drawing.Insert(block, 0, 0, ("SYSNAME", "SW-01"), ("LOCATION", "Room 2"), ("MODEL", "Acme X 200"), ("POWER", "150"), ("IP", ""),
                    ("OPTION1", "dante"), ("HARD1", "Fan kit"), ("HARD2", "Rail kit"));
                drawing.Insert(block, 0, 0, ("SYSNAME", "SW-02"), ("LOCATION", "Room 2"), ("MODEL", "Acme Z 9"), ("POWER", "1"), ("IP", ""));
                path = drawing.Save(folder, "plan.dwg");
            }

            var items = GetInfo.GetItems(path);

            // This is a trace of the expected list. X 200 is found, and Z 9 has no Full_Table row.
            // Fan kit matches Options_Hard. The lowercase "dante" still matches the Dante option,
            // so the test relies on case-insensitive option lookup. Rail kit matches nothing. The
            // two missing-entry texts differ in letter case and must stay exactly as written.
            Assert.Equal(new[] { "Acme 24 port switch", "Not In Database", "Spare fan tray", "Dante audio licence", "Not in Database" },
                items.Select(x => x.Description));
        }

        [Fact]
        public void DevicePropertiesAreTheLibraryParametersSizesAndTheProjectAttributesOfItsSysname()
        {
            var project = Path.Combine(Drawing.TempFolder(), "project");
            // This is the project's own parameter file, keyed additionally by sysname. Only the
            // SW-01 row applies to the device below.
            SharedLibrary.Database(project + @"\GalririoParameters.sqlite3",
                "create table Parameters (id INTEGER, parameter TEXT)",
                "insert into Parameters values (1, 'Room'), (2, 'Owner')",
                "create table Devices (manufacturer TEXT, model TEXT, sysname TEXT, parameter INTEGER, value TEXT)",
                "insert into Devices values ('Acme', 'X 200', 'SW-01', 1, 'B12'), ('Acme', 'X 200', 'SW-02', 2, 'IT')");
            var device = new Device { Manufacturer = "Acme", Model = "X 200", Sysname = "SW-01" };

            var properties = device.GetProperties(project);

            // Weight is "" because the library has no X 200 row for id 1, and Colour is Black.
            // Room is B12 from SW-01, while Owner is "" because the IT value belongs to SW-02.
            // Sizes 440/44/300 come from the REAL columns without decimals. Only the project
            // entries are not Parameter instances.
            Assert.Equal(new[] { ("Weight", "", true), ("Colour", "Black", true), ("Room", "B12", false), ("Owner", "", false),
                    ("Width", "440", true), ("Height", "44", true), ("Depth", "300", true) },
                properties.Select(x => (x.Key, x.Value, x is Parameter)));
        }

        [Fact]
        public void DeviceWithoutManufacturerGetsNoLibraryConnectors()
        {
            var device = new Device { Model = "X 200" };

            device.GetIns();
            device.GetOuts();

            // With no Manufacturer set, both lookups must leave their connector lists empty rather
            // than failing.
            Assert.Empty(device.DatabaseIns.Concat(device.DatabaseOuts));
        }
    }
}
