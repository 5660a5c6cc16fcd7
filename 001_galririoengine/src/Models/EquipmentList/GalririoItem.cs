/*
 * Abstract root of the equipment items, holding shared identity, location, quantity and power
 * fields. Each subclass fills Description through GetDescription and reports extra key/value
 * information through the two GetProperties overloads, one of which takes a project folder path.
 */
using System.Collections.Generic;
using galririo_engine.Interfaces;
using galririo_engine.Models.EquipmentList.Additional;

namespace galririo_engine.Models.EquipmentList
{
public abstract class GalririoItem : IGalririoDescriptionDataProvider, IGalririoGetProperties
{
public long Id { get; set; }
public string Number { get; set; }
public string Type { get; set; }
public string Sysname { get; set; }
public string Manufacturer { get; set; }
public string Description { get; set; }
public string Model { get; set; }
public int Point { get; set; }
public string Ip { get; set; }
public string Location { get; set; }
public string DWG { get; set; }
public int Quantity { get; set; }
public double Power { get; set; }
        public abstract void GetDescription();
        private List<AdditionalInformation> Properties { get; set; }
        /// <summary>
        /// Public field that Device's parameterless GetProperties reads as the project folder.
        /// </summary>
        public string ProjectLocation;
        public abstract List<AdditionalInformation> GetProperties();

        public abstract List<AdditionalInformation> GetProperties(string filePath);
    }
}
