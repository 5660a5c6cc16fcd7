namespace evnevia.Models
{
    /// <summary>
    /// The group a document is filed under, a backslash-separated path such as "A\B".
    /// </summary>
    public class Group
    {
        public string GroupName { get; set; }
    }
}
