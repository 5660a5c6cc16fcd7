/*
 * Key/value entry for device parameters and dimensions; DatabaseLocation holds the shared-library
 * folder path as a compile-time constant.
 */
using System;
using galririo_engine.Models.EquipmentList.Additional;
using galririo_engine.SqliteInteraction;

namespace galririo_engine.Models.EquipmentList
{
    public class Parameter : AdditionalInformation
    {
        public const string DatabaseLocation = @"C:\Users\Public\SharedLibrary";
        public override void GetInfo()
        {
            throw new NotImplementedException();
        }
    }
}
