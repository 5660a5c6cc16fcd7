namespace galririo_engine.Models.FloorPlans
{
    /// <summary>
    /// Класс дополнительного компонента.
    /// </summary>
    public class AdditionalComponent
    {
        /// <summary>
        /// Quantity defaults to 0 until it is set.
        /// </summary>
        public string Model { get; set; }
        public int Quantity { get; set; }
    }
}
