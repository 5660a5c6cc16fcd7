/*
 * Holds both ends of a connection and the cable's attributes. Each end has a system name,
 * connector, port, location and model. The cable has a number, type, length, routes and colour.
 * Both port setters strip a leading prefix from the value they are given.
 */
using System.Text.RegularExpressions;

namespace galririo_engine.Models.CableList
{
    public abstract class Connection
    {
        public string CableNumber { get; set; }
        public string SysnameOut { get; set; }
        public string ConnectorOut { get; set; }
        /// <summary>
        /// Matches a non-word character at the start, then non-space characters up to a digit and a
        /// semicolon. For example, "#A12;port3" is stored as "port3".
        /// </summary>
        private readonly string _patternForNumber = @"^(\W)\S*\d;";

        private string portOut;

        public string PortOut
        {
            get => portOut;
            // A value that does not start with a non-word character is kept unchanged. A null
            // value makes Regex.Replace throw.
            set
            {
                string temp = value;
                var r = new Regex(_patternForNumber);
                portOut = r.Replace(temp, "");
            }
        }

        public string LocationOut { get; set; }
        public string ModelOut { get; set; }
        public string SysnameIn { get; set; }
        public string ConnectorIn { get; set; }

        private string portIn;

        public string PortIn
        {
            get => portIn;
            // Strips the same prefix as PortOut.
            set
            {
                string temp = value;
                var r = new Regex(_patternForNumber);
                portIn = r.Replace(temp, "");
            }
        }
        public string LocationIn { get; set; }
        public string ModelIn { get; set; }
        public string CableType { get; set; }
        public string CableLength { get; set; }
        public string CableRoutes { get; set; }
        public string CableColor { get; set; }
    }
}
