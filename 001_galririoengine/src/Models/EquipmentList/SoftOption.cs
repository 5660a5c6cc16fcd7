/*
 * Software option whose constructor sets Type, Manufacturer and Model and immediately reads its
 * description from the Options table of the manufacturer's file, comparing upper-cased names. A
 * missing row or a null argument makes the lookup throw and sets "Not In Database", while a
 * missing file leaves Description empty. It reports no additional properties.
 */
using System;
using System.Collections.Generic;
using galririo_engine.Models.EquipmentList.Additional;
using galririo_engine.SqliteInteraction;

namespace galririo_engine.Models.EquipmentList
{
    /// <summary>
    /// Программная опция не имеет собственного блока, но описана в главном файле БД.
    /// </summary>
    public class SoftOption : Option
    {
        public SoftOption(string manufacturer, string model)
        {
            Type = "Soft Option";
            Manufacturer = manufacturer;
            Model = model;
            GetDescription();
        }

        public override void GetDescription()
        {
            try
            {
                Description = SqliteMethods.GetSoftOptionDescription(Manufacturer, Model);
            }
            catch
            {
                Description = "Not In Database";
            }
        }

        public override List<AdditionalInformation> GetProperties()
        {
            return new List<AdditionalInformation>();
        }

        public override List<AdditionalInformation> GetProperties(string filePath)
        {
            return new List<AdditionalInformation>();
        }
    }
}
