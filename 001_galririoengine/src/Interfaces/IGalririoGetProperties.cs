/*
 * Contract for a provider that returns a list of additional information entries.
 */
using galririo_engine.Models.EquipmentList.Additional;
using System.Collections.Generic;

namespace galririo_engine.Interfaces
{
    public interface IGalririoGetProperties
    {
        List<AdditionalInformation> GetProperties();
    }
}
