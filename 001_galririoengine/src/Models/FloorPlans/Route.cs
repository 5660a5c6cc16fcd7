/*
 * Route record: an identifier, a model, and a length kept as text.
 */
namespace galririo_engine.Models.FloorPlans
{
    /// <summary>
    /// Класс трассы.
    /// </summary>
    public class Route
    {
        public string UniqueId { get; set; }
        public string Model { get; set; }
        public string Length { get; set; }
    }
}
