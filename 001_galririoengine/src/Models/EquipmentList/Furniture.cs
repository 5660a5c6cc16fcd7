namespace galririo_engine.Models.EquipmentList
{
    internal abstract class Furniture : GalririoItem
    {
        // Стойки, столы, etc.
    }
}
