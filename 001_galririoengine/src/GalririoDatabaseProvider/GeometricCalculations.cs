/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
namespace GalririoDatabaseProvider
{
    class GeometricCalculations
    {
        public GeometricCalculations()
        {
        }


    }
}
