namespace evnevia.Models
{
    public class Project
    {
        public string Name { get; }
        public string Description { get; }
        public string FilePath { get; }
    }
}
