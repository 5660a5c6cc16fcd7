/*
 * Models a folder tree for display. Each folder keeps subfolders and files in two observable
 * collections and exposes both through one composite collection, subfolders first, then files.
 * Files split their path into name and extension.
 */
using galririo_engine.Models.FloorPlans;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace evnevia.ViewModels.Files
{
    public class FolderViewModel : BaseViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsRootFolder { get; set; }
        public bool IsExpanded { get; set; }
        public ObservableCollection<FolderViewModel> SubFolders { get; set; }
        public ObservableCollection<FileViewModel> Files { get; set; }
        public CompositeCollection Items { get; }

        public FolderViewModel(string path)
        {
            Name = System.IO.Path.GetFileName(path);
            Path = path;
            SubFolders = new ObservableCollection<FolderViewModel>();
            Files = new ObservableCollection<FileViewModel>();

            // The containers hold the collection objects themselves, so items added to SubFolders
            // or Files later appear in Items; assigning a new collection to either property does
            // not update Items.
            Items = new CompositeCollection
            {
                new CollectionContainer { Collection = SubFolders },
                new CollectionContainer { Collection = Files }
            };
        }
    }

    public class FileViewModel: BaseViewModel
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string FileType { get; set; }
        /// <summary>
        /// Example: "plan.dwg" gives FileName "plan", FileType ".dwg" and DisplayName "plan.dwg".
        /// </summary>
        public string DisplayName => FileName + FileType;

        public FileViewModel(string filePath)
        {
            FilePath = filePath;
            FileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            FileType = System.IO.Path.GetExtension(filePath);
        }

        public override string ToString()
        {
            return FileName + FileType;
        }
    }
}
