/*
 * Key/value entry for project-specific attributes; a constructor may record a database location,
 * which stays readonly afterwards and is null when the parameterless constructor is used.
 */
using System;
using galririo_engine.Models.EquipmentList.Additional;

namespace galririo_engine.Models.EquipmentList
{
    public class ProjectAttribute : AdditionalInformation
    {
        public readonly string DatabaseLocation;
        public override void GetInfo()
        {
            throw new NotImplementedException();
        }

        public ProjectAttribute(string databaseLocation)
        {
            DatabaseLocation = databaseLocation;
        }

        public ProjectAttribute()
        {
        }
    }
}
