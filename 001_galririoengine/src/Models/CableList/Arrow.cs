/*
 * A Cable subtype with no members of its own.
 */
namespace galririo_engine.Models.CableList
{
    public class Arrow : Cable
    {
    }
}
