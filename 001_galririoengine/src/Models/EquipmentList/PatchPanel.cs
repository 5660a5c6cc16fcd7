/*
 * Patch panel item whose only properties are the generic parameters from the shared
 * Parameters.sqlite3, looked up by Manufacturer and Model in the same Devices table that devices
 * use. GetDescription leaves Description unchanged. Both GetProperties overloads ignore any path,
 * so unlike Device they add no project attributes or dimensions.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using galririo_engine.Models.EquipmentList.Additional;
using System.IO;
using galririo_engine.SqliteInteraction;

namespace galririo_engine.Models.EquipmentList
{
    public class PatchPanel : Panel
    {
        public override string GetConnections()
        {
            throw new NotImplementedException();
        }

        public override void GetDescription()
        {

        }

        /// <summary>
        /// Yields one entry per name in the Parameters table, holding this panel's stored value or
        /// an empty string; a missing file gives an empty list, and an exception gives a partial
        /// one.
        /// </summary>
        public List<Parameter> GetParameters()
        {
            var result = new List<Parameter>();
            try
            {
                if (File.Exists(@"C:\Users\Public\SharedLibrary\Parameters.sqlite3"))
                {
                    var listOfParametersString = SqliteMethods.ReturnList(@"Data Source=C:\Users\Public\SharedLibrary\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                    var listOfDevicesParameters = SqliteMethods.ReturnParameters(@"Data Source=C:\Users\Public\SharedLibrary\Parameters.sqlite3", "SELECT * FROM Devices WHERE manufacturer=@manufacturer AND model=@model", new SQLiteParameter("@manufacturer", Manufacturer ?? string.Empty), new SQLiteParameter("@model", Model ?? string.Empty));
                    foreach (var param in listOfParametersString)
                    {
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

        public override List<AdditionalInformation> GetProperties()
        {
            var result = new List<AdditionalInformation>();
            result.AddRange(GetParameters());
            return result;
        }

        /// <summary>
        /// filePath is not read, so the result equals that of the parameterless overload.
        /// </summary>
        public override List<AdditionalInformation> GetProperties(string filePath)
        {
            var result = new List<AdditionalInformation>();
            result.AddRange(GetParameters());
            return result;
        }
    }
}
