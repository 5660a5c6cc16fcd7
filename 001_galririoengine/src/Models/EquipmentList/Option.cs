namespace galririo_engine.Models.EquipmentList
{
    /// <summary>
    /// The base type for hard and soft options, which add nothing to GalririoItem.
    /// </summary>
    public abstract class Option : GalririoItem
    {
    }
}
