using System;

namespace evnevia.Models
{
    /// <summary>
    /// A drawing or other file linked to the project, stored as one row of the Documents table.
    /// </summary>
    public class Document
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string FilePath { get; set; }
        public string Type { get; set; }
        public string Group { get; set; }

        /// <summary>
        /// Equality ignores Id, as DocumentViewModel's does, so a new document that is not yet
        /// stored is found among the stored ones by its fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Document other)
            {
                return Name == other.Name
                    && FilePath == other.FilePath
                    && Type == other.Type
                    && Group == other.Group;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Name, FilePath, Type);
        }
    }
}
