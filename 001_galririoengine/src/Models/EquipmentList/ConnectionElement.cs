/*
 * Abstract base that gives an item lists of input and output connectors and requires subclasses to
 * report their connections as a single string.
 */
using System.Collections.Generic;
using galririo_engine.Interfaces;

namespace galririo_engine.Models.EquipmentList
{
    /// <summary>
    /// Base class for devices and panels.
    /// </summary>
    public abstract class ConnectionElement : GalririoItem, IGalririoConnectionsProvider
    {
        public List<Connector> Ins { get; set; }
        public List<Connector> Outs { get; set; }

        public abstract string GetConnections();
    }
}
