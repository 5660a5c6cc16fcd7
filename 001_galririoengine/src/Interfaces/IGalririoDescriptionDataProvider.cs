/*
 * Contract for a provider that loads description data and returns nothing.
 */
namespace galririo_engine.Interfaces
{
    public interface IGalririoDescriptionDataProvider
    {
        void GetDescription();
    }
}
