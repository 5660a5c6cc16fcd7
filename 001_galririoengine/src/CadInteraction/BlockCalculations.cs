/*
 * Works out a block's drawn height from its connector counts, and parses a connector description
 * string into Connector objects. GetConnectors yields the lists that BlockHeight totals by
 * Quantity.
 */
using galririo_engine.Models.EquipmentList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace galririo_engine.CadInteraction
{
    public static class BlockCalculations
    {
        static Regex _connectorsRegex = new Regex(@"((.[^:]+)(:)(\d+)(_)((^$)|([^(]*))?([(])(.[^\\]*)?([\\])?)");

        /// <summary>
        /// Uses the larger of the input and output quantity totals, times 4 plus 8. For example,
        /// inputs of 3 and outputs of 5 give 5*4+8 = 28.
        /// </summary>
        public static double BlockHeight(List<Connector> listIns, List<Connector> listOuts)
        {
            int listInsCount = listIns.Sum(x => Convert.ToInt32(x.Quantity));
            int listOutsCount = listOuts.Sum(x => Convert.ToInt32(x.Quantity));
            if (listInsCount < listOutsCount)
            {
                return listOutsCount * 4 + 8;
            }
            else
            {
                return listInsCount * 4 + 8;
            }
        }

        public static List<Connector> GetConnectors(string connectors)
        {
            List<Connector> adapters = new List<Connector>();
            
            if (_connectorsRegex.IsMatch(connectors))
            {
                MatchCollection matches = _connectorsRegex.Matches(connectors);
                foreach (Match m in matches)
                {
                    // Each match is parsed again on its own text. For "L1:2_RJ45(LAN\", this gives
                    // Layer "L1", Quantity 2, ConnectorInfo "RJ45" and Description "LAN".
                    Match match = _connectorsRegex.Match(m.Value);
                    Connector connector = new Connector
                    {
                        Layer = match.Groups[2].Value,
                        Quantity = Convert.ToInt16(match.Groups[4].Value),
                        ConnectorInfo = match.Groups[6].Value,
                        Description = match.Groups[10].Value
                    };
                    adapters.Add(connector);
                }
            }
            return adapters;
        }
    }
}
