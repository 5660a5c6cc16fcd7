/*
 * These tests drive the project database context through its whole life. A new file is created,
 * then documents, folders and settings are stored in it. The project is reopened through the
 * parameterless constructor, and its records are edited and removed. A hand-built file in an older
 * layout, whose Documents table lacks Group and which has no Folders or Settings tables, must open
 * and accept the same operations. Both tests belong to the "Settings" collection, so xUnit runs
 * them one after another rather than in parallel.
 */
using System.Data.SQLite;
using System.IO;
using System.Linq;
using evnevia.Models;
using evnevia.SQLite;
using Xunit;

namespace GalririoProjectManager.Tests
{
    [Collection("Settings")]
    public class ProjectDatabaseTests
    {
        private static Document Doc(string name, string group) =>
            new Document { Name = name, FilePath = Path.Combine("C:", name + ".dwg"), Type = ".dwg", Group = group };

        [Fact]
        public void NewProjectStoresDocumentsAndFoldersAndBecomesTheCurrentProject()
        {
            var path = Path.Combine(Drawing.TempFolder(), "Project.db");
            using (var context = new GalririoApplicationContext(path))
            {
                // The first call creates the schema, and a second call on the same file reports
                // Existed.
                Assert.Equal(GalririoApplicationContext.DatabaseStatus.Created, context.EnsureCreated());
                Assert.Equal(GalririoApplicationContext.DatabaseStatus.Existed, context.EnsureCreated());
                context.EnsureSettingsTable();
                context.AddDocuments(Doc("Plan", "A\\B"));
                context.AddDocuments(Doc("Riser", null));
                context.AddFolder(new Folder { Name = "/data/drawings", Path = "/data/drawings", Type = "Folder" });
            }

            // Every command opens the current project through the parameterless constructor.
            using (var context = new GalririoApplicationContext())
            {
                Assert.Equal(path, context.filePath);
                var docs = context.GetDocuments();
                // The document stored with a null group reads back with an empty string.
                Assert.Equal(new[] { ("Plan", "A\\B"), ("Riser", "") }, docs.Select(d => (d.Name, d.Group)));
                // Equality must hold for a freshly built Document without a stored Id that has the
                // same fields, and must fail when only Group differs.
                Assert.Contains(Doc("Plan", "A\\B"), docs);
                Assert.DoesNotContain(Doc("Plan", "A"), docs);

                var plan = docs[0];
                context.UpdateDocumentGroup(plan.Id, "C");
                context.RenameDocument(plan.Id, "Plan 2");
                context.UpdateFilePath(plan.Id, "/data/drawings/Plan 2.dwg");
                context.RemoveDocument(docs[1].Id);
                var stored = Assert.Single(context.GetDocuments());
                // Each update changes only its own field, so the Id and Type survive the rename,
                // group change and path change.
                Assert.Equal((plan.Id, "Plan 2", "/data/drawings/Plan 2.dwg", ".dwg", "C"), (stored.Id, stored.Name, stored.FilePath, stored.Type, stored.Group));

                var folder = Assert.Single(context.GetFolders());
                // Groups was never set, so it reads back as an empty string.
                Assert.Equal(("/data/drawings", "/data/drawings", "Folder", ""), (folder.Name, folder.Path, folder.Type, folder.Groups));
                context.RemoveFolder(folder.Id);
                Assert.Empty(context.GetFolders());

                // A key that was never written yields null.
                Assert.Null(context.GetSettingValue("ProjectAttributeFilePath"));
            }
        }

        [Fact]
        public void OlderProjectFileIsBroughtUpToDate()
        {
            var path = Path.Combine(Drawing.TempFolder(), "Old.db");
            // This is the older layout. There is no Group column and there are no Folders or
            // Settings tables.
            SQLiteConnection.CreateFile(path);
            using (var connection = new SQLiteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                new SQLiteCommand("create table Documents (Id INTEGER PRIMARY KEY NOT NULL, Name TEXT, FilePath TEXT, Type TEXT);" +
                                  "insert into Documents (Name, FilePath, Type) values ('Plan', 'C:\\Plan.dwg', '.dwg')", connection).ExecuteNonQuery();
            }

            using (var context = new GalririoApplicationContext(path))
            {
                // The old row then reads with Group "" and accepts a group update, so the missing
                // column is handled when the file is opened.
                Assert.Equal(GalririoApplicationContext.DatabaseStatus.Existed, context.EnsureCreated());
                var doc = Assert.Single(context.GetDocuments());
                Assert.Equal(("Plan", ""), (doc.Name, doc.Group));
                context.UpdateDocumentGroup(doc.Id, "Risers");
                Assert.Equal("Risers", Assert.Single(context.GetDocuments()).Group);

                context.EnsureFoldersTable();
                context.EnsureSettingsTable();
                // The second call checks that repeating the setup on an existing table is
                // harmless.
                context.EnsureSettingsTable();
                Assert.Empty(context.GetFolders());
                Assert.Null(context.GetSettingValue("ProjectAttributeFilePath"));
            }
        }
    }
}
