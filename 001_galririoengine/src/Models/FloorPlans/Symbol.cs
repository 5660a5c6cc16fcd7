namespace galririo_engine.Models.FloorPlans
{
    /// <summary>
    /// Класс символа.
    /// </summary>
    public class Symbol
    {
    }
}
