using galririo_engine.Models.EquipmentList;
using galririo_engine.Models.EquipmentList.Additional;

namespace evnevia.Models
{
    /// <summary>
    /// One property of an equipment item. Type tells where it comes from: "Parameter" for the
    /// library's parameters and "Project Attribute" for the project's attributes.
    /// </summary>
    public class GalririoItemPropertyModel
    {
        public string Key { get; }
        public string Value { get; }
        public string Type { get; }

        public GalririoItemPropertyModel(AdditionalInformation info)
        {
            Key = info.Key;
            Value = info.Value;
            Type = info is ProjectAttribute ? "Project Attribute" : info is Parameter ? "Parameter" : string.Empty;
        }
    }
}
