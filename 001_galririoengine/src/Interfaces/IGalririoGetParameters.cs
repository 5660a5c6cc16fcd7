/*
 * Contract for a provider that returns a list of equipment parameters.
 */
using galririo_engine.Models.EquipmentList;
using System.Collections.Generic;

namespace galririo_engine.Interfaces
{
    public interface IGalririoGetParameters
    {
        List<Parameter> GetParameters();
    }
}
