/*
 * Runs SQLite queries against per-manufacturer files named <manufacturer>.xml in the
 * shared-library folder, or against any connection string a caller passes. The lookup methods
 * upper-case the manufacturer and the model or option name and compare them with upper() of the
 * stored columns. They then pass the query to ReturnValue, which returns one scalar as a string.
 * ReturnList reads one column from every row, and ReturnParameters turns rows into key/value
 * Parameters by resolving each parameter id to its name through a nested ReturnValue. Error
 * handling differs from method to method, and each of them can throw on some input.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using galririo_engine.Models.EquipmentList;
using galririo_engine.Models.EquipmentList.Additional;

namespace galririo_engine.SqliteInteraction
{
    public static class SqliteMethods
    {
        /// <summary>
        /// Root folder for the per-manufacturer files; lookups append the manufacturer name and
        /// ".xml", so "X" maps to C:\Users\Public\SharedLibrary\X.xml.
        /// </summary>
        private const string _pathToDatabases = @"C:\Users\Public\SharedLibrary";

        #region Database Methods
        #region Power

        /// <summary>
        /// Returns 0 when the file is missing or the stored Power is empty or not numeric; a
        /// missing row throws from ReturnValue instead.
        /// </summary>
        public static double GetPower(string manufacturer, string model)
        {
            var command =
                "SELECT Power FROM Full_Table WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model";
            var parameters = ModelParameters(manufacturer, model);
            var connection = "Data Source=\"" + Path.Combine(_pathToDatabases, manufacturer) + ".xml\";Version=3";
            double result;
            double.TryParse(ReturnValue(connection, command, parameters), out result);
            return result;
        }

        #endregion

        #region Width
        /// <summary>
        /// Same pattern as GetPower for the Width column: "600" yields 600, and an empty result
        /// yields 0.
        /// </summary>
        public static double GetWidth(string manufacturer, string model)
        {
            var command =
                "SELECT Width FROM Full_Table WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model";
            var parameters = ModelParameters(manufacturer, model);
            var connection = "Data Source=\"" + Path.Combine(_pathToDatabases, manufacturer) + ".xml\";Version=3";
            double result;
            double.TryParse(ReturnValue(connection, command, parameters), out result);
            return result;
        }
        #endregion

        #region Height
        /// <summary>
        /// Same pattern for Height, with the same 0 fallback and the same exception on a missing
        /// row.
        /// </summary>
        public static double GetHeight(string manufacturer, string model)
        {
            var command =
                "SELECT Height FROM Full_Table WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model";
            var parameters = ModelParameters(manufacturer, model);
            var connection = "Data Source=\"" + Path.Combine(_pathToDatabases, manufacturer) + ".xml\";Version=3";
            double result;
            double.TryParse(ReturnValue(connection, command, parameters), out result);
            return result;
        }

        #endregion

        #region Depth
        /// <summary>
        /// Same pattern for Depth; Device.GetProperties calls Width, Height and Depth in turn
        /// inside one try block.
        /// </summary>
        public static double GetDepth(string manufacturer, string model)
        {
            var command =
                "SELECT Depth FROM Full_Table WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model";
            var parameters = ModelParameters(manufacturer, model);
            var connection = "Data Source=\"" + Path.Combine(_pathToDatabases, manufacturer) + ".xml\";Version=3";
            double result;
            double.TryParse(ReturnValue(connection, command, parameters), out result);
            return result;
        }
        #endregion

        #region Description

        /// <summary>
        /// ModelParameters and Path.Combine run before the try, so null arguments throw to the
        /// caller. Inside the try, a missing row becomes "Not in Database", while a missing file
        /// returns an empty string.
        /// </summary>
        public static string GetDeviceDescription(string manufacturer, string model)
        {
            var command =
                "SELECT Comment FROM Full_Table WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model";
            var parameters = ModelParameters(manufacturer, model);
            var connection = "Data Source=\"" + Path.Combine(_pathToDatabases, manufacturer) + ".xml\";Version=3";
            try
            {
                return ReturnValue(connection, command, parameters);
            }
            catch
            {
                return "Not in Database";
            }
        }

        /// <summary>
        /// Looks up the Options table by OptName; there is no catch here, so a missing row's null
        /// scalar throws to the caller, which SoftOption handles.
        /// </summary>
        public static string GetSoftOptionDescription(string manufacturer, string optName)
        {
            var command =
                "SELECT Comment FROM Options WHERE upper(Manufacturer) = @manufacturer AND upper(OptName) = @optName";
            var parameters = new[]
            {
                new SQLiteParameter("@manufacturer", manufacturer.ToUpper()),
                new SQLiteParameter("@optName", optName.ToUpper())
            };
            var connection = "Data Source=\"" + Path.Combine(_pathToDatabases, manufacturer) + ".xml\";Version=3";
            return ReturnValue(connection, command, parameters);
        }

        /// <summary>
        /// Same as GetSoftOptionDescription but against Options_Hard, whose failures HardOption
        /// handles.
        /// </summary>
        public static string GetHardOptionDescription(string manufacturer, string optName)
        {
            var command =
                "SELECT Comment FROM Options_Hard WHERE upper(Manufacturer) = @manufacturer AND upper(OptName) = @optName";
            var parameters = new[]
            {
                new SQLiteParameter("@manufacturer", manufacturer.ToUpper()),
                new SQLiteParameter("@optName", optName.ToUpper())
            };
            var connection = "Data Source=\"" + Path.Combine(_pathToDatabases, manufacturer) + ".xml\";Version=3";
            return ReturnValue(connection, command, parameters);
        }

        #endregion
        #endregion

        /// <summary>
        /// Upper-cases both values to match the upper() comparisons in the lookup queries; a null
        /// value throws NullReferenceException here.
        /// </summary>
        private static SQLiteParameter[] ModelParameters(string manufacturer, string model)
        {
            return new[]
            {
                new SQLiteParameter("@manufacturer", manufacturer.ToUpper()),
                new SQLiteParameter("@model", model.ToUpper())
            };
        }

        /// <summary>
        /// Returns the column named by whatToParse from every row as strings, with NULLs becoming
        /// empty strings through Convert.ToString. Opening happens outside the try, so connection
        /// failures propagate. A SQLiteException during the query is swallowed, and the rows read
        /// so far are returned.
        /// </summary>
        public static List<string> ReturnList(string connection, string command, string whatToParse)
        {
            var list = new List<string>();
            using (var dbCon = new SQLiteConnection(connection))
            {
                // This method does no file check, so the callers shown test File.Exists before
                // calling it.
                dbCon.Open();
                using (var dbCmd = dbCon.CreateCommand())
                {
                    try
                    {
                        dbCmd.CommandText = command;
                        dbCmd.CommandType = CommandType.Text;
                        using (var reader = dbCmd.ExecuteReader())
                        while (reader.Read())
                        {
                            list.Add(Convert.ToString(reader[whatToParse]));
                        }
                    }
                    catch (SQLiteException)
                    {
                        // ignored
                    }
                    finally
                    {
                        dbCon.Close();
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Convenience overload that binds no parameters.
        /// </summary>
        public static List<Parameter> ReturnParameters(string connection, string command)
        {
            return ReturnParameters(connection, command, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Each result row must have "parameter" and "value" columns. The parameter id is resolved
        /// to a name by a second query on the same connection string, which opens one extra
        /// connection per row. For a row (parameter 3, value "220") and a Parameters row with id 3
        /// named Voltage, the entry is Voltage=220.
        /// </summary>
        internal static List<Parameter> ReturnParameters(string connection, string command, params SQLiteParameter[] parameters)
        {
            var list = new List<Parameter>();
            using (var dbCon = new SQLiteConnection(connection))
            {
                dbCon.Open();
                using (var dbCmd = dbCon.CreateCommand())
                {
                    try
                    {
                        dbCmd.CommandText = command;
                        dbCmd.CommandType = CommandType.Text;
                        dbCmd.Parameters.AddRange(parameters);
                        using (var reader = dbCmd.ExecuteReader())
                        while (reader.Read())
                        {
                            var parameter = new Parameter();
                            // An id with no Parameters row makes the nested ReturnValue throw
                            // NullReferenceException, which the SQLiteException handler does not
                            // catch, so it escapes to the caller.
                            parameter.Key = ReturnValue(connection, "SELECT parameter FROM Parameters WHERE id=@id", new SQLiteParameter("@id", reader["parameter"].ToString()));
                            parameter.Value = reader["value"].ToString();
                            list.Add(parameter);
                        }
                    }
                    catch (SQLiteException)
                    {
                        // ignored
                    }
                    finally
                    {
                        dbCon.Close();
                    }
                }

                return list;
            }
        }


        /// <summary>
        /// Binds no parameters, so it suits only queries without placeholders.
        /// </summary>
        public static string ReturnValue(string connection, string command)
        {
            return ReturnValue(connection, command, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Returns the first column of the first row as a string. It returns an empty string when
        /// the connection string has no Data Source or the file does not exist, so a missing file
        /// and an empty stored value look the same to callers.
        /// </summary>
        internal static string ReturnValue(string connection, string command, params SQLiteParameter[] parameters)
        {
            var result = string.Empty;
            // The capture stops at the first ';', and the quotes that some callers put around the
            // path are dropped, so the file check sees the path itself.
            var regex = @"Data Source=([^;]+)";
            var match = Regex.Match(connection, regex);
            if (!match.Success)
                return result;
            var path = match.Groups[1].Value.Trim('"');
            // Checking before Open keeps SQLite from creating an empty database file at a missing
            // path.
            if (!File.Exists(path))
                return result;
            using (var dbCon = new SQLiteConnection(connection))
            {
                dbCon.Open();
                using (var dbCmd = dbCon.CreateCommand())
                {
                    dbCmd.CommandText = command;
                    dbCmd.CommandType = CommandType.Text;
                    dbCmd.Parameters.AddRange(parameters);
                    // ExecuteScalar returns null when no row matches, so ToString throws
                    // NullReferenceException; a NULL column value comes back as DBNull and becomes
                    // an empty string.
                    result = dbCmd.ExecuteScalar().ToString();
                }
                dbCon.Close();
            }
            return result;
        }
    }
}
