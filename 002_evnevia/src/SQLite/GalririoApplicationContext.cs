/*
 * Keeps a project's documents, folders and named settings in one SQLite file whose path is
 * remembered in the application's CurrentProject setting. Every method opens its own connection
 * from filePath, runs one or two statements and then closes it, so no connection is held between
 * calls. A new file is set up through EnsureCreated, which makes the Documents and Folders tables.
 * The Settings table and the System column of Documents are added on demand by EnsureSettingsTable
 * and EnsureColumnExists. Rows are read into Document and Folder objects, and the System column
 * carries a document's Group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using evnevia.Models;

namespace evnevia.SQLite
{
    public class GalririoApplicationContext : IDisposable
    {
        /// <summary>
        /// Result of EnsureCreated: Created when this call made the file and its tables, Existed
        /// when a file was already at filePath, and Error when any step threw.
        /// </summary>
        public enum DatabaseStatus
        {
            Created,
            Existed,
            Error
        }

        /// <summary>
        /// Path of the SQLite file, fixed at construction and used to build the connection string
        /// in every method.
        /// </summary>
        public readonly string filePath;
        /// <summary>
        /// Reads the path last saved as CurrentProject without changing the setting, so this
        /// context opens whatever project the other constructor last chose.
        /// </summary>
        public GalririoApplicationContext()
        {
            filePath = Properties.Settings.Default.CurrentProject;
        }

        /// <summary>
        /// Opens the given file and records it as CurrentProject, saving the settings at once so
        /// the parameterless constructor finds it later.
        /// </summary>
        public GalririoApplicationContext(string filePath)

        {
            this.filePath = filePath;
            Properties.Settings.Default.CurrentProject = filePath;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Only the file's presence is checked, so an existing file returns Existed with its tables
        /// untouched, even if it lacks some. The steps run in the order file, Documents, Folders.
        /// If a later step throws, the file and any earlier tables stay on disk and the result is
        /// Error, and a following call then sees the file and returns Existed.
        /// </summary>
        public DatabaseStatus EnsureCreated()
        {
            try
            {
                if (File.Exists(filePath))
                {
                    return DatabaseStatus.Existed;
                }

                CreateDatabase();
                CreateDocumentsTable();
                CreateFoldersTable();

                return DatabaseStatus.Created;
            }
            catch (Exception)
            {
                return DatabaseStatus.Error;
            }
        }

        /// <summary>
        /// Makes an empty database file at filePath; the tables are added by the two methods after
        /// it.
        /// </summary>
        public void CreateDatabase()
        {
            SQLiteConnection.CreateFile(filePath);
        }

        public void CreateDocumentsTable()
        {
            SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;");

            sqliteConnection.Open();
            // Plain CREATE TABLE, so running this on a file that already has Documents throws;
            // EnsureCreated only reaches it for a new file. The System column holds the value
            // exposed as Document.Group.
            string sql = "create table Documents (Id INTEGER PRIMARY KEY NOT NULL, Name TEXT, FilePath TEXT, Type TEXT, System TEXT)";
            SQLiteCommand command = new SQLiteCommand(sql, sqliteConnection);
            command.ExecuteNonQuery();
            sqliteConnection.Close();
        }

        public void CreateFoldersTable()
        {
            SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;");

            sqliteConnection.Open();
            // Same schema that EnsureFoldersTable builds; GetFolders reads every one of these
            // columns by name.
            string sql = "create table Folders (Id INTEGER PRIMARY KEY NOT NULL, Name TEXT, Path TEXT, Type TEXT, Groups TEXT)";
            SQLiteCommand command = new SQLiteCommand(sql, sqliteConnection);
            command.ExecuteNonQuery();
            sqliteConnection.Close();
        }


        /// <summary>
        /// Looks up one Settings row by name. Returns null when no row matches, and an empty string
        /// when the row exists with a NULL Value, because DBNull converts to an empty string. The
        /// Settings table must already exist (see EnsureSettingsTable), otherwise the query throws.
        /// </summary>
        public string GetSettingValue(string settingName)
        {
            string connectionString = "Data Source=" + filePath + ";Version=3;";
            string settingValue = null;

            using (SQLiteConnection sqliteConnection = new SQLiteConnection(connectionString))
            {
                sqliteConnection.Open();

                string sql = "SELECT Value FROM Settings WHERE Name = @Name";
                using (SQLiteCommand command = new SQLiteCommand(sql, sqliteConnection))
                {
                    command.Parameters.AddWithValue("@Name", settingName);

                    object result = command.ExecuteScalar();
                    if (result != null)
                    {
                        settingValue = result.ToString();
                    }
                }
            }

            return settingValue;
        }


        /// <summary>
        /// Adds the Folders table to a file that lacks it; an existing table is left as it is, with
        /// whatever columns it has.
        /// </summary>
        public void EnsureFoldersTable()
        {
            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();

                string checkTableSql = "SELECT name FROM sqlite_master WHERE type='table' AND name='Folders'";
                SQLiteCommand checkTableCommand = new SQLiteCommand(checkTableSql, sqliteConnection);
                // ExecuteScalar returns the first column of the first row, so a missing table
                // yields no row and therefore null.
                object result = checkTableCommand.ExecuteScalar();

                if (result == null) // Table doesn't exist
                {
                    string createTableSql = "CREATE TABLE Folders (Id INTEGER PRIMARY KEY NOT NULL, Name TEXT, Path TEXT, Type TEXT, Groups TEXT)";
                    SQLiteCommand createTableCommand = new SQLiteCommand(createTableSql, sqliteConnection);
                    createTableCommand.ExecuteNonQuery();
                }

                sqliteConnection.Close();
            }
        }

        /// <summary>
        /// Creates the Settings table when it is absent. EnsureCreated does not make this table, so
        /// this method must run before GetSettingValue on a new file.
        /// </summary>
        public void EnsureSettingsTable()
        {
            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();

                string checkTableSql = "SELECT name FROM sqlite_master WHERE type='table' AND name='Settings'";
                SQLiteCommand checkTableCommand = new SQLiteCommand(checkTableSql, sqliteConnection);
                object result = checkTableCommand.ExecuteScalar();

                if (result == null) // Table doesn't exist
                {
                    // UNIQUE on Name keeps at most one row per setting, which is what lets
                    // GetSettingValue read a single scalar.
                    string createTableSql = @"CREATE TABLE IF NOT EXISTS Settings (" +
                        "Id INTEGER PRIMARY KEY AUTOINCREMENT," +
                        "Name TEXT NOT NULL UNIQUE," +
                        "Value TEXT)";
                    SQLiteCommand createTableCommand = new SQLiteCommand(createTableSql, sqliteConnection);
                    createTableCommand.ExecuteNonQuery();
                }

                sqliteConnection.Close();
            }
        }



        /// <summary>
        /// Reads every Documents row in the order SQLite returns them, with no sorting or filter.
        /// </summary>
        public List<Document> GetDocuments()

        {
            List<Document> Documents = new List<Document>();

            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();
                // Older files may have a Documents table without System. Adding the column here,
                // on the same open connection, lets the reader below ask for it without failing.
                // Added columns start as NULL, which the ToString calls turn into empty strings.
                EnsureColumnExists(sqliteConnection, "Documents", "System", "TEXT");

                using (SQLiteCommand command = sqliteConnection.CreateCommand())
                {
                    command


                        .CommandText = "select * from Documents";
                    command.CommandType = CommandType.Text;

                    SQLiteDataReader sqliteDataReader = command.ExecuteReader();

                    while (sqliteDataReader.Read())
                    {
                        Document doc = new Document();

                        doc.Id = Convert.ToInt64(sqliteDataReader["Id"]);
                        doc.Name = sqliteDataReader["Name"].ToString();
                        doc.FilePath = sqliteDataReader["FilePath"].ToString();
                        doc.Type = sqliteDataReader["Type"].ToString();
                        // Column System is read into Group, the same mapping AddDocuments and
                        // UpdateDocumentGroup use in the other direction.
                        doc.Group = sqliteDataReader["System"].ToString();

                        Documents.Add(doc);
                    }
                }

                sqliteConnection.Close();
            }

            return Documents;
        }



        /// <summary>
        /// Reads all Folders rows. Unlike GetDocuments it runs no column check, so every column
        /// read below must exist in the table.
        /// </summary>
        public List<Folder> GetFolders()
        {
            List<Folder> folders = new List<Folder>();

            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {

                sqliteConnection.Open();

                using (SQLiteCommand command = sqliteConnection.CreateCommand())
                {

                    command.CommandText = "SELECT * FROM Folders";
                    command.CommandType = CommandType.Text;

                    SQLiteDataReader sqliteDataReader = command.ExecuteReader();

                    while (sqliteDataReader.Read())
                    {

                        Folder folder = new Folder();
                        folder.Id = Convert.ToInt64(sqliteDataReader["Id"]);

                        folder.Name = sqliteDataReader["Name"].ToString();
                        folder.Path = sqliteDataReader["Path"].ToString();
                        folder.Type = sqliteDataReader["Type"].ToString();
                        folder.Groups = sqliteDataReader["Groups"].ToString();

                        folders.Add(folder);
                    }
                }
                sqliteConnection.Close();
            }

            return folders;
        }


        /// <summary>
        /// Writes the group into the System column; an id with no row changes nothing and raises no
        /// error.
        /// </summary>
        public void UpdateDocumentGroup(long id, string group)
        {
            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))

            {
                sqliteConnection.Open();

                using (SQLiteCommand command = sqliteConnection.CreateCommand())

                {
                    command.CommandText = "UPDATE Documents SET System = @Group WHERE Id = @Id";
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@Group", group);
                    command.Parameters.AddWithValue("@Id", id);

                    command.ExecuteNonQuery();
                }

                sqliteConnection.Close();
            }
        }


        private void EnsureColumnExists(SQLiteConnection connection, string tableName, string columnName, string columnType)
        {
            string checkColumnSql = $"PRAGMA table_info({tableName});";
            SQLiteCommand checkColumnCommand = new SQLiteCommand(checkColumnSql, connection);
            SQLiteDataReader reader = checkColumnCommand.ExecuteReader();

            bool columnExists = false;
            while (reader.Read())
            {
                string currentColumnName = reader["name"].ToString();
                if (currentColumnName == columnName)
                {
                    columnExists = true;
                    break;
                }
            }
            // The reader is closed before the ALTER runs on the same connection.
            reader.Close();

            if (!columnExists)
            {
                string addColumnSql = $"ALTER TABLE {tableName} ADD COLUMN {columnName} {columnType};";
                SQLiteCommand addColumnCommand = new SQLiteCommand(addColumnSql, connection);
                addColumnCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts one row, with SQLite assigning the Id, and stores null fields as empty strings.
        /// The returned list is always empty and the new Id is not read back, so callers reload
        /// through GetDocuments to see the row.
        /// </summary>
        public List<Document> AddDocuments(Document doc)
        {
            List<Document> docs = new List<Document>();

            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();
                using (SQLiteCommand command = sqliteConnection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO Documents(Type,FilePath,Name,System) VALUES(@Type, @FilePath, @Name, @Group)";
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@Type", doc.Type ?? string.Empty);
                    command.Parameters.AddWithValue("@FilePath", doc.FilePath ?? string.Empty);
                    command.Parameters.AddWithValue("@Name", doc.Name ?? string.Empty);
                    command.Parameters.AddWithValue("@Group", doc.Group ?? string.Empty);

                    command.ExecuteNonQuery();
                }

                sqliteConnection.Close();
            }

            return docs;
        }

        /// <summary>
        /// Works like AddDocuments, but for Folders. Nulls become empty strings, SQLite assigns the
        /// Id, and the returned list is always empty.
        /// </summary>
        public List<Folder> AddFolder(Folder folder)
        {
            List<Folder> folders = new List<Folder>();

            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();

                using (SQLiteCommand command = sqliteConnection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO Folders(Name, Path, Type, Groups) " + "VALUES(@Name, @Path, @Type, @Groups)";
                    command.Parameters.AddWithValue("@Name", folder.Name ?? string.Empty);
                    command.Parameters.AddWithValue("@Path", folder.Path ?? string.Empty);
                    command.Parameters.AddWithValue("@Type", folder.Type ?? string.Empty);
                    command.Parameters.AddWithValue("@Groups", folder.Groups ?? string.Empty);

                    command.CommandType = CommandType.Text;

                    command.ExecuteNonQuery();
                }

                sqliteConnection.Close();
            }

            return folders;
        }

        public void RemoveDocument(long id)
        {
            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();
                using (SQLiteCommand command = sqliteConnection.CreateCommand())
                {
                    // The id is a long, so formatting it into the text yields a plain number, as
                    // in DELETE FROM Documents WHERE Id = 42. If no row matches, nothing is
                    // deleted.
                    command.CommandText = string.Format("DELETE FROM Documents WHERE Id = {0}", id);
                    command.CommandType = CommandType.Text;

                    command.ExecuteNonQuery();
                }
                sqliteConnection.Close();
            }
        }

        public void RemoveFolder(long id)
        {
            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();

                using (SQLiteCommand command = sqliteConnection.CreateCommand())
                {
                    // Removes only the Folders row; Documents rows are not touched.
                    command.CommandText = string.Format("DELETE FROM Folders WHERE Id = {0}", id);
                    command.CommandType = CommandType.Text;

                    command.ExecuteNonQuery();
                }

                sqliteConnection.Close();
            }
        }

        /// <summary>
        /// Changes only the stored Name; the file at FilePath is not renamed. The connection is
        /// closed when the using block disposes it.
        /// </summary>
        public void RenameDocument(long id, string newName)
        {
            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();

                using (SQLiteCommand command = sqliteConnection.CreateCommand())
                {
                    command.CommandText = "UPDATE Documents SET Name = @NewName WHERE Id = @Id";
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@NewName", newName);
                    command.Parameters.AddWithValue("@Id", id);

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Changes only the stored FilePath for the row; no file is moved or checked.
        /// </summary>
        public void UpdateFilePath(long id, string newFilePath)
        {
            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + filePath + ";Version=3;"))
            {
                sqliteConnection.Open();

                using (SQLiteCommand command = sqliteConnection.CreateCommand())
                {
                    command.CommandText = "UPDATE Documents SET FilePath = @FilePath WHERE Id = @Id";
                    command.CommandType = CommandType.Text;
                    command.Parameters.AddWithValue("@FilePath", newFilePath);
                    command.Parameters.AddWithValue("@Id", id);

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Empty because every method opens and disposes its own connection, so the context holds
        /// nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
