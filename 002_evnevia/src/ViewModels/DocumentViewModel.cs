/*
 * Adapts a Document model for binding. Name, FilePath, Type and Group read and write through to
 * the wrapped model, while the selection, open-in-CAD and expansion flags live only on the view
 * model.
 */
using evnevia.Models;
using System;

namespace evnevia.ViewModels
{
    public class DocumentViewModel : BaseViewModel
    {
        private readonly Document _document;

        public long Id => _document.Id;

        public string Name
        {
            get => _document.Name;
            set => _document.Name = value;
        }

        public string FilePath
        {
            get => _document.FilePath;
            set => _document.FilePath = value;
        }

        public string Type
        {
            get => _document.Type;
            set => _document.Type = value;
        }

        public string Group
        {
            get => _document.Group;
            set => _document.Group = value;
        }

        public bool IsSelected { get; set; }

        public bool IsOpenedInCad { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// Joins Name and Type with no separator, as ToString does; Name "Plan" and Type ".dwg"
        /// give "Plan.dwg".
        /// </summary>
        public string DisplayName
        {
            get { return this.Name + this.Type; }
        }

        public DocumentViewModel(Document document)
        {
            _document = document;
        }

        public DocumentViewModel()
        {
            // Создаем новый экземпляр документа для привязки данных по умолчанию
            _document = new Document();
        }

        public override string ToString()
        {
            return Name + Type;
        }

        /// <summary>
        /// Equality uses Name, FilePath, Type and Group but not Id, so wrappers of two records with
        /// the same values compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DocumentViewModel other)
            {
                return Name == other.Name
                    && FilePath == other.FilePath
                    && Type == other.Type
                    && Group == other.Group;
            }
            return false;
        }

        /// <summary>
        /// Group is left out of the hash. Equal objects still hash alike; documents that differ
        /// only by Group simply share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Name, FilePath, Type);
        }
    }
}
