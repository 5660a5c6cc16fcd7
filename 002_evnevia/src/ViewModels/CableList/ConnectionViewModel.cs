/*
 * Wraps one Connection as a read-only row for the cable list. Each endpoint and cable value is
 * passed straight through from the model; only DWG, the source drawing path, is held here and can
 * be set.
 */
using galririo_engine.Models.CableList;


namespace evnevia.ViewModels.CableList
{
    public class ConnectionViewModel
    {
        private Connection _conn;
        public string CableNumber => _conn.CableNumber;
        public string SysnameOut => _conn.SysnameOut;
        public string ConnectorOut => _conn.ConnectorOut;
        public string PortOut => _conn.PortOut;
        public string LocationOut => _conn.LocationOut;
        public string ModelOut => _conn.ModelOut;
        public string SysnameIn => _conn.SysnameIn;
        public string ConnectorIn => _conn.ConnectorIn;
        public string PortIn => _conn.PortIn;
        public string LocationIn => _conn.LocationIn;
        public string ModelIn => _conn.ModelIn;
        public string CableType => _conn.CableType;
        public string CableLength => _conn.CableLength;
        public string CableRoutes => _conn.CableRoutes;
        public string CableColor => _conn.CableColor;
        public string DWG { get; set; }

        public ConnectionViewModel(Connection conn)
        { 
            _conn = conn;
        }

        /// <summary>
        /// Two rows are equal when these thirteen values match. CableLength, CableColor and DWG are
        /// ignored, so the same cable read from two drawings, or with different lengths, compares
        /// equal. Strings compare by value, and two nulls count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ConnectionViewModel other)
            {
                return CableNumber == other.CableNumber
                    && SysnameOut == other.SysnameOut
                    && ConnectorOut == other.ConnectorOut
                    && PortOut == other.PortOut
                    && LocationOut == other.LocationOut
                    && ModelOut == other.ModelOut
                    && SysnameIn == other.SysnameIn
                    && ConnectorIn == other.ConnectorIn
                    && PortIn == other.PortIn
                    && LocationIn == other.LocationIn
                    && ModelIn == other.ModelIn
                    && CableType == other.CableType
                    && CableRoutes == other.CableRoutes;
            }
            return false;
        }

        /// <summary>
        /// Hashes the same thirteen values as Equals through an anonymous type, which combines the
        /// member hashes and accepts null members, so equal rows always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return new { CableNumber, SysnameOut, ConnectorOut, PortOut, LocationOut, ModelOut, SysnameIn, ConnectorIn, PortIn, LocationIn, ModelIn, CableType, CableRoutes }.GetHashCode();
        }
    }
}
