/*
 * A Panel whose properties come from a shared SQLite file. Every parameter name listed in the
 * Parameters table is paired with this device's value from the Devices table, matched on
 * manufacturer and model. A name the device lacks gets "". Both GetProperties overloads return
 * this same parameter list.
 */
using galririo_engine.Models.CableList;
using galririo_engine.Models.EquipmentList.Additional;
using galririo_engine.SqliteInteraction;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace galririo_engine.Models.EquipmentList
{
    class TerminationPanel : Panel
    {
        public override string GetConnections()
        {
            throw new NotImplementedException();
        }

        public override void GetDescription()
        {

        }

        public List<Parameter> GetParameters()
        {
            List<Parameter> parameters = new List<Parameter>();
            // Any exception is swallowed, so the caller gets whatever was added before the
            // failure, possibly nothing.
            try
            {
                // If the file is absent, an empty list is returned.
                if (File.Exists("C:\\Users\\Public\\SharedLibrary\\Parameters.sqlite3"))
                {
                    List<string> _parametersInDataBase = SqliteMethods.ReturnList("Data Source=C:\\Users\\Public\\SharedLibrary\\Parameters.sqlite3", "SELECT * FROM Parameters", "parameter");
                    // Single quotes are doubled so the names fit inside the quoted SQL literals,
                    // so "A'B" becomes "A''B".
                    string manufacturer = this.Manufacturer?.Replace("'", "''");
                    string model = this.Model?.Replace("'", "''");
                    List<Parameter> _parametersOfDevices = SqliteMethods.ReturnParameters("Data Source=C:\\Users\\Public\\SharedLibrary\\Parameters.sqlite3", $"SELECT * FROM Devices WHERE manufacturer='{manufacturer}' AND model='{model}'");
                    // When the device has several entries for one key, the first one wins.
                    foreach (var param in _parametersInDataBase)
                        parameters.Add(new Parameter { Key = param, Value = _parametersOfDevices.Where(x => x.Key == param).ToList().Count > 0 ? _parametersOfDevices.Where(x => x.Key == param).ToList().First().Value : "" });
                }
            }
            catch (Exception) { }
            return parameters;
        }

        public override List<AdditionalInformation> GetProperties()
        {
            var properties = new List<AdditionalInformation>();
            properties.AddRange(GetParameters());
            return properties;
        }

        public override List<AdditionalInformation> GetProperties(string filePath)
        {
            var properties = new List<AdditionalInformation>();
            properties.AddRange(GetParameters());
            return properties;
        }
    }
}
