/*
 * Holds one connector's layer, quantity, info text, description, X and Y coordinates and the
 * IsInSide flag, with no logic of its own.
 */
namespace galririo_engine.Models.EquipmentList
{
    public class Connector
    {
        public string Layer { get; set; }
        public int Quantity { get; set; }
        public string ConnectorInfo { get; set; }
        public string Description { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public bool IsInSide { get; set; }
    }
}
