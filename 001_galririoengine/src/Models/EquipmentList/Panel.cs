namespace galririo_engine.Models.EquipmentList
{
    public abstract class Panel : ConnectionElement
    {
        // Кроссы и т.д.
    }
}
