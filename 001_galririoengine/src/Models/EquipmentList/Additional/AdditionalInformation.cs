/*
 * An abstract key/value pair whose subclasses must implement GetInfo.
 */
namespace galririo_engine.Models.EquipmentList.Additional
{
    public abstract class AdditionalInformation
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public abstract void GetInfo();
    }
}
