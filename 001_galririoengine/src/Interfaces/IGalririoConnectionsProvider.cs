/*
 * Contract for a provider that returns its connections as one string.
 */
namespace galririo_engine.Interfaces
{
    internal interface IGalririoConnectionsProvider
    {
        string GetConnections();
    }
}
