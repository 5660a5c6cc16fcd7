namespace evnevia.Models
{
    /// <summary>
    /// A root folder on disk, stored as one row of the Folders table.
    /// </summary>
    public class Folder
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string Type { get; set; }
        public string Groups { get; set; }
    }
}
