/*
 * Exposes one connector's description, connector info, layer and position for display, reading
 * each from the wrapped model on every access; the quantity is returned as text.
 */
using galririo_engine.Models.EquipmentList;

namespace evnevia.ViewModels.EquipmentList
{
    public class ConnectorViewModel
    {
        private Connector _conn;

        public string Description => _conn.Description;

        public string Connector => _conn.ConnectorInfo;

        public string Quantity => _conn.Quantity.ToString();

        public string Layer => _conn.Layer;

        public double X => _conn.X;
        public double Y => _conn.Y;

        public ConnectorViewModel(Connector conn) 
        {
            _conn = conn;
        }
    }
}
