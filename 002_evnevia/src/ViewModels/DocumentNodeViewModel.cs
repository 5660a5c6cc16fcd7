/*
 * Wraps one entry of a document tree: either a group node with no DocumentViewModel attached, or a
 * document node that points at its DocumentViewModel. When IsExpanded actually changes, the new
 * value is pushed to the wrapped DocumentViewModel if one is attached.
 */
using System.Collections.Generic;

namespace evnevia.ViewModels
{
    public class DocumentNodeViewModel : BaseViewModel
    {
        private bool isExpanded;
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsDocument { get; set; }
        public bool IsSelected { get; set; }
        public bool IsContext { get; set; }
        public List<DocumentNodeViewModel>Children { get; set; } = new List<DocumentNodeViewModel>();
        public long Id { get; set; }
        public string Group { get; set; }

        public DocumentViewModel DocumentViewModel { get; set; }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    if (DocumentViewModel != null)
                    {
                        DocumentViewModel.IsExpanded = isExpanded; // Synchronisiert den IsExpanded-Zustand des DocumentViewModel
                    }
                }
            }
        }

        public DocumentNodeViewModel() { }
        public DocumentNodeViewModel(DocumentViewModel dvm)
        {
            Name = dvm.Name;
            Path = dvm.FilePath;
            Id = dvm.Id;
            Group = dvm.Group;
            // This runs before DocumentViewModel is attached, so the value is only stored here and
            // is not written back to dvm.
            IsExpanded = dvm.IsExpanded;
            DocumentViewModel = dvm;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
