/*
 * A concrete Connection subtype that adds no members.
 */
namespace galririo_engine.Models.CableList
{
    public class Cable : Connection
    {
    }
}
