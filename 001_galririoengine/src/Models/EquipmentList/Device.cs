/*
 * Fills a device's description, connector lists, parameters and properties from SQLite files in
 * the shared-library folder, keyed by Manufacturer and Model, so both should be set before any of
 * these calls. GetDescription and the dimension lookups go through SqliteMethods. GetIns and
 * GetOuts query the manufacturer's file directly and replace DatabaseIns or DatabaseOuts with
 * connectors parsed by BlockCalculations.GetConnectors. GetProperties merges generic parameters,
 * project attributes and Width, Height and Depth into one list. Each lookup absorbs its own
 * failures and falls back to a marker string, an empty list or the previous connector lists.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using galririo_engine.Interfaces;
using galririo_engine.Models.EquipmentList.Additional;
using galririo_engine.SqliteInteraction;

namespace galririo_engine.Models.EquipmentList
{
    /// <summary>
    /// Описание и подключения берутся автоматически из БД;
    /// </summary>
    public class Device : ConnectionElement, IGalririoDatabaseDataProvider, IGalririoGetParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Device"/> class.
        /// </summary>
        public Device()
        {
            // All four lists start empty so callers can enumerate them before any lookup; GetIns
            // and GetOuts replace the connector lists only when a lookup succeeds, and the option
            // lists are not reassigned anywhere in this class.
            HardOptions = new List<HardOption>();
            SoftOptions = new List<SoftOption>();
            DatabaseIns = new List<Connector>();
            DatabaseOuts = new List<Connector>();
        }
        /// <summary>
        /// This property is separate from the inherited Ip, so setting one does not change the
        /// other.
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Data from general Database
        /// </summary>
        public List<Connector> DatabaseIns { get; private set; }
        public List<Connector> DatabaseOuts { get; private set; }
        public List<HardOption> HardOptions { get; private set; }
        public List<SoftOption> SoftOptions { get; private set; }
        public override string GetConnections()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null Manufacturer or Model makes GetDeviceDescription throw before its own catch, so
        /// this handler supplies the fallback; a missing manufacturer file yields an empty
        /// Description rather than the marker.
        /// </summary>
        public override void GetDescription()
        {
            try
            {
                Description = SqliteMethods.GetDeviceDescription(Manufacturer, Model);
            }
            catch (Exception)
            {
                Description = "Not in Database";
            }
        }

        public void GetIns()
        {
            var path = @"C:\Users\Public\SharedLibrary";
            // Builds a connection to the manufacturer's file opened as SQLite version 3; with
            // Manufacturer "X" the data source is C:\Users\Public\SharedLibrary\X.xml.
            var connection = "Data Source=\"" + Path.Combine(path, Manufacturer ?? string.Empty) + ".xml\";Version=3";
            // Compares the stored Manufacturer and Model columns directly, without the upper()
            // folding used by the SqliteMethods lookups.
            var command = "select INs from Full_Table where Manufacturer=@manufacturer and Model=@model";
            var result = string.Empty;
            try
            {
                // When no row matches, ExecuteScalar yields null and ReturnValue throws on
                // ToString, which lands in the catch below; a missing file instead returns an
                // empty string without throwing.
                result = SqliteMethods.ReturnValue(connection, command, new SQLiteParameter("@manufacturer", Manufacturer ?? string.Empty), new SQLiteParameter("@model", Model ?? string.Empty));
            }
            catch (Exception)
            {
                result = "Not in Database";
            }

            // Only the marker keeps the existing list; an empty result from a missing file still
            // reaches GetConnectors.
            if (result != "Not in Database")
            {
                DatabaseIns =
                    CadInteraction.BlockCalculations.GetConnectors(result);
            }
        }
        /// <summary>
        /// Mirrors GetIns, reading the OUTs column and replacing DatabaseOuts under the same rules.
        /// </summary>
        public void GetOuts()
        {
            var path = @"C:\Users\Public\SharedLibrary";
            var connection = "Data Source=\"" + Path.Combine(path, Manufacturer ?? string.Empty) + ".xml\";Version=3";
            var command = "select OUTs from Full_Table where Manufacturer=@manufacturer and Model=@model";
            var result = string.Empty;
            try
            {
                result = SqliteMethods.ReturnValue(connection, command, new SQLiteParameter("@manufacturer", Manufacturer ?? string.Empty), new SQLiteParameter("@model", Model ?? string.Empty));
            }
            catch (Exception)
            {
                result = "Not in Database";
            }
            if (result != "Not in Database")
            {
                DatabaseOuts = CadInteraction.BlockCalculations.GetConnectors(result);
            }
        }

        public void GetPower()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Produces one Parameter per name in the shared Parameters table, in table order. Each
        /// takes this device's value when a Devices row has that key, and an empty string
        /// otherwise; for example, names [A, B] with stored rows {A: 5} give A=5 and B="".
        /// </summary>
        public List<Parameter> GetParameters()
        {
            var result = new List<Parameter>();
            try
            {
                // Without the file the result is empty; any exception after this point is
                // swallowed, and the method returns whatever entries were already added.
                if (File.Exists(@"C:\Users\Public\SharedLibrary\Parameters.sqlite3"))
                {
                    var listOfParametersString = SqliteMethods.ReturnList(@"Data Source=C:\Users\Public\SharedLibrary\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                    var listOfDevicesParameters = SqliteMethods.ReturnParameters(@"Data Source=C:\Users\Public\SharedLibrary\Parameters.sqlite3", "SELECT * FROM Devices WHERE manufacturer=@manufacturer AND model=@model", new SQLiteParameter("@manufacturer", Manufacturer ?? string.Empty), new SQLiteParameter("@model", Model ?? string.Empty));
                    foreach (var param in listOfParametersString)
                    {
                        // If several device rows share a key, the first row's value is used.
                        result.Add(new Parameter()
                        {
                            Key = param,
                            Value = listOfDevicesParameters.Where(x => x.Key == param).ToList().Count > 0 ? listOfDevicesParameters.Where(x => x.Key == param).ToList().First().Value : string.Empty
                        });
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// Works like GetParameters but reads GalririoParameters.sqlite3 inside filePath, and
        /// device rows must also match Sysname, so the same model can hold different values per
        /// system name within a project.
        /// </summary>
        public List<ProjectAttribute> GetProjectAttributes(string filePath)
        {
            var result = new List<ProjectAttribute>();
            try
            {
                // Checking first keeps SQLite from opening, and so creating, a missing project
                // database, and leaves the result empty.
                if (File.Exists(filePath + @"\GalririoParameters.sqlite3"))
                {
                    var listOfParametersString = SqliteMethods.ReturnList("Data Source=" + filePath + @"\GalririoParameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                    var listOfDevicesParameters = SqliteMethods.ReturnParameters("Data Source=" + filePath + @"\GalririoParameters.sqlite3", "SELECT * FROM Devices WHERE manufacturer=@manufacturer AND model=@model AND sysname=@sysname", new SQLiteParameter("@manufacturer", Manufacturer ?? string.Empty), new SQLiteParameter("@model", Model ?? string.Empty), new SQLiteParameter("@sysname", Sysname ?? string.Empty));
                    foreach (var param in listOfParametersString)
                    {
                        result.Add(new ProjectAttribute()
                        {
                            Key = param,
                            Value = listOfDevicesParameters.Where(x => x.Key == param).ToList().Count > 0 ? listOfDevicesParameters.Where(x => x.Key == param).ToList().First().Value : string.Empty
                        });
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// Takes the project folder from the ProjectLocation field; the order is generic
        /// parameters, then project attributes, then Width, Height and Depth.
        /// </summary>
        public override List<AdditionalInformation> GetProperties()
        {
            var result = new List<AdditionalInformation>();
            var parameters = GetParameters();
            var projectAttribute = GetProjectAttributes(ProjectLocation);
            result.AddRange(parameters);
            result.AddRange(projectAttribute);
            // The dimensions are parsed with double.TryParse, so a missing file gives 0. A missing
            // row or a null Manufacturer throws; any dimension added before the failure stays in
            // the list and the rest are dropped.
            try
            {
                result.Add(new Parameter()
                {
                    Key = "Width",
                    Value = SqliteMethods.GetWidth(Manufacturer, Model).ToString()
                });
                result.Add(new Parameter()
                {
                    Key = "Height",
                    Value = SqliteMethods.GetHeight(Manufacturer, Model).ToString()
                });
                result.Add(new Parameter()
                {
                    Key = "Depth",
                    Value = SqliteMethods.GetDepth(Manufacturer, Model).ToString()
                });
            }
            catch (Exception)
            {
                // ignored
            }
            return result;

        }

        /// <summary>
        /// Identical to the parameterless overload, except that the project folder comes from
        /// filePath instead of ProjectLocation.
        /// </summary>
        public override List<AdditionalInformation> GetProperties(string filePath)
        {
            var result = new List<AdditionalInformation>();
            var parameters = GetParameters();
            var projectAttribute = GetProjectAttributes(filePath);
            result.AddRange(parameters);
            result.AddRange(projectAttribute);

            try
            {
                result.Add(new Parameter()
                {
                    Key = "Width",
                    Value = SqliteMethods.GetWidth(Manufacturer, Model).ToString()
                });
                result.Add(new Parameter()
                {
                    Key = "Height",
                    Value = SqliteMethods.GetHeight(Manufacturer, Model).ToString()
                });
                result.Add(new Parameter()
                {
                    Key = "Depth",
                    Value = SqliteMethods.GetDepth(Manufacturer, Model).ToString()
                });
            }
            catch (Exception)
            {
                // ignored
            }

            return result;
        }

        
    }
}
