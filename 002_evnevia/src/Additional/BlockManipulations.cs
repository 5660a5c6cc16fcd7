/*
 * Parses connector description text into Connector records, and works out how many pin rows a
 * block needs from its input and output connector lists.
 */
using galririo_engine.Models.EquipmentList;
using evnevia.ViewModels.EquipmentList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace evnevia.Additional
{
    public static class BlockManipulations
    {

        /// <summary>
        /// A match needs text before a colon, then digits, an underscore and an opening
        /// parenthesis. Groups 2, 4, 6 and 10 supply Layer, Quantity, ConnectorInfo and
        /// Description.
        /// </summary>
        static Regex _connectorsRegex = new Regex(@"((.[^:]+)(:)(\d+)(_)((^$)|([^(]*))?([(])(.[^\\]*)?([\\])?)");
        /// <summary>
        /// Returns an empty list when nothing matches. int.Parse throws if the digit run is too
        /// large for an int.
        /// </summary>
        public static List<Connector> GetConnectorList(string connectorsString)
        {
            List<Connector> connectorList = new List<Connector>();
            if (_connectorsRegex.IsMatch(connectorsString))
            {
                MatchCollection connectorMatches = _connectorsRegex.Matches(connectorsString);
                foreach (Match connector in connectorMatches)
                {
                    Match m = _connectorsRegex.Match(connector.Value);
                    Connector addConnector = new Connector()
                    {
                        Layer = m.Groups[2].Value,
                        Quantity = int.Parse(m.Groups[4].Value),
                        ConnectorInfo = m.Groups[6].Value,
                        Description = m.Groups[10].Value
                    };
                    connectorList.Add(addConnector);
                }
            }
            return connectorList;
        }

        /// <summary>
        /// Returns the larger of the two summed quantities. For example, inputs 2+3 and outputs 4
        /// give 5, and two empty lists give 0.
        /// </summary>
        public static double BlockHeight(this List<ConnectorViewModel> listIns, List<ConnectorViewModel> listOuts)
        {
            int maxIns = listIns.Sum(x => Convert.ToInt32(x.Quantity));
            int maxOuts = listOuts.Sum(x => Convert.ToInt32(x.Quantity));
            return maxIns < maxOuts ? maxOuts : maxIns;
        }
    }
}
