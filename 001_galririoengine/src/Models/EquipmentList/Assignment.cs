/*
 * An item with no database access: the constructor sets Sysname to an empty string, GetDescription
 * copies Description into Model, and both GetProperties overloads return a new empty list and
 * ignore any path.
 */
using System.Collections.Generic;
using galririo_engine.Models.EquipmentList.Additional;

namespace galririo_engine.Models.EquipmentList
{
    public class Assignment : GalririoItem
    {
        public Assignment()
        {
            Sysname = string.Empty;
        }

        public override void GetDescription()
        {
            Model = Description;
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
