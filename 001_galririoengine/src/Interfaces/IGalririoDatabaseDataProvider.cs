/*
 * Contract for loading power, input and output data, with no return values.
 */
namespace galririo_engine.Interfaces
{
    internal interface IGalririoDatabaseDataProvider
    {
        void GetPower();
        void GetIns();
        void GetOuts();
    }
}
