/*
 * Holds the state behind the main window: the loaded project name, the flat list of documents read
 * from the database, the tree of group and document nodes built from that list, and the root
 * folder views. UpdateDocuments reloads the documents and rebuilds the tree, and UpdateFolders
 * reloads the folders. Each change to the search text restarts a 200 ms timer. When the timer
 * fires, PerformSearch rebuilds the tree and the folders filtered by that text and leaves
 * Documents untouched. The commands receive this instance so they can read and change that state.
 */
using evnevia.Commands.Documents;
using evnevia.Commands.FeathersArrows;
using evnevia.Commands.FloorPlans;
using evnevia.Commands.Projects;
using evnevia.Models;
using evnevia.SQLite;
using evnevia.ViewModels.CableList;
using evnevia.ViewModels.Clashes;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.Files;
using evnevia.ViewModels.FloorPlans;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;



namespace evnevia.ViewModels
{
    public class MainWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// One-shot debounce timer: every change of SearchText restarts it and its Tick handler
        /// stops it, so a search runs only once typing pauses. It is created at the end of the
        /// constructor, so SearchText must not be assigned before that point.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _searchTimer;
        
        private string _searchText;
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged("SearchText");

                    // Reset timer on each keystroke
                    _searchTimer.Stop();
                    _searchTimer.Start();
                }
            }
        }

        private string currentProject;
        private string currentProjectAttributesFile;
        private string filePath;

        public string CurrentProject
        {
            get
            {
                return currentProject;
            }
            set
            {
                currentProject = value;
                // Title and DocumentsAreEnabled are also announced because both are computed from
                // currentProject and have no setters of their own.
                OnPropertyChanged("CurrentProject");
                OnPropertyChanged("Title");
                OnPropertyChanged("DocumentsAreEnabled");
            }
        }

        public string CurrentProjectAttributesFile
        {
            get
            {
                return currentProjectAttributesFile;
            }
            set
            {
                currentProjectAttributesFile = value;
                OnPropertyChanged("CurrentProjectAttributesFile");
            }
        }

        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }

        public bool DocumentsAreEnabled
        {
            get
            {
                if (CurrentProject != null)
                    return true;
                else
                    return false;
            }
        }

        private ObservableCollection<DocumentViewModel> documents;
        public ObservableCollection<Files.FolderViewModel> RootFolders { get; set; }

        public string Title
        {
            get
            {
                // For example, "Site 12" gives "Site 12 - GALRIRIO Project Manager".
                var projectTitle = currentProject ?? "No project loaded";
                return projectTitle + " - GALRIRIO Project Manager";
            }
        }
        public EquipmentListPageViewModel EquipmentListPageViewModel { get; set; }
        public CableListPageViewModel CableListPageViewModel { get; set; }
        public FloorPlansPageViewModel FloorPlansPageViewModel { get; set; }
        public ClashesPageViewModel ClashesPageViewModel { get; set; }
        public ObservableCollection<DocumentViewModel> Documents
        {
            get { return documents; }
            set { 
                documents = value;
                OnPropertyChanged("Documents");
                // This only announces DocumentNodes and does not rebuild the tree; rebuilding
                // happens in UpdateDocuments and PerformSearch.
                OnPropertyChanged("DocumentNodes");

            }
        }

        private ObservableCollection<DocumentNodeViewModel> documentNodes;
        public ObservableCollection<DocumentNodeViewModel> DocumentNodes 
        {
            get { return documentNodes; }
            set
            {
                documentNodes = value;
                OnPropertyChanged("DocumentNodes");
            }
        }
        public ICommand NewProjectCommand { get; }
        public ICommand OpenProjectCommand { get; }
        public ICommand AddQuickLinkCommand { get; }
        public ICommand AddToQuickLinkCommand { get; }
        public ICommand AddFolderCommand { get; }
        public ICommand DocumentChangedCommand { get; }
        public  ICommand RenameDocumentFromProjectCommand { get; }

        public ICommand DeleteDocumentFromProjectCommand { get; }

        public ICommand CreateExcelReportAllDocsCommand { get; }
       
        public ICommand CreateExcelCableListAllDocsCommand { get; }
       
        public ICommand CreateConduitListAllDocsCommand { get; }

        public ICommand OpenDocumentInCadCommand { get; }

        public ICommand OpenSettingsCommand { get; }

        public ICommand SendFeatherArrowCommand { get; }
        public ICommand RefreshProjectCommand { get; }
        public ICommand OpenUserManualCommand { get; }

        public ICommand CheckUpdatesCommand { get; }
        public MainWindowViewModel()
        {
            NewProjectCommand = new NewProjectCommand(this);
            OpenProjectCommand = new OpenProjectCommand(this);
            AddQuickLinkCommand = new AddQuickLinkCommand(this);
            AddToQuickLinkCommand = new AddToQuickLinksCommand(this);
            AddFolderCommand = new AddFolderCommand(this);
            DocumentChangedCommand = new DocumentChangedCommand(this);
            Documents = new ObservableCollection<DocumentViewModel>();
            DocumentNodes = new ObservableCollection<DocumentNodeViewModel>();
            RenameDocumentFromProjectCommand = new RenameDocumentFromProjectCommand(this);
            DeleteDocumentFromProjectCommand = new DeleteDocumentFromProjectCommand(this);
            CreateExcelReportAllDocsCommand = new CreateExcelReportAllDocsCommand(this);
            CreateExcelCableListAllDocsCommand = new CreateExcelCableListAllDocsCommand(this);
            CreateConduitListAllDocsCommand = new CreateConduitListAllDocsCommand(this);
            OpenSettingsCommand = new OpenSettingsCommand(this);
            OpenDocumentInCadCommand = new OpenDocumentInCadCommand();
            SendFeatherArrowCommand = new SendFeatherArrowCommand(this);
            RefreshProjectCommand = new RefreshProjectCommand(this);
            OpenUserManualCommand = new OpenUserManualCommand();
            CheckUpdatesCommand = new CheckUpdatesCommand("1.6");

            RootFolders = new ObservableCollection<Files.FolderViewModel>();



            _searchTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(200) // Search delay in ms
            };
            _searchTimer.Tick += OnSearchTimerTick;
        }

        /// <summary>
        /// Stopping the timer before searching means one pause in typing gives exactly one search.
        /// For example, typing three letters 100 ms apart restarts the timer three times, and
        /// PerformSearch runs once, 200 ms after the last letter.
        /// </summary>
        private void OnSearchTimerTick(object sender, EventArgs e)
        {
            _searchTimer.Stop();
            PerformSearch();
        }

        /// <summary>
        /// Reloads every document from a fresh database context into Documents, then replaces
        /// DocumentNodes with a newly built tree. The earlier node objects, with their selection
        /// and expansion, are dropped, and group nodes come back expanded. The new tree ignores
        /// SearchText, so an active filter is not reapplied.
        /// </summary>
        public void UpdateDocuments()
        {

            Documents.Clear();
            using (GalririoApplicationContext context = new GalririoApplicationContext())
            {
                foreach (var doc in context.GetDocuments())
                {
                    Documents.Add(new DocumentViewModel(doc));
                }
            }
            DocumentNodes = new ObservableCollection<DocumentNodeViewModel>(CreateTreeStructure(Documents));

        }

        /// <summary>
        /// Rebuilds RootFolders from the folders stored in the database, with no search filter;
        /// each entry gets the stored Id and is marked as a root folder.
        /// </summary>
        public void UpdateFolders()
        {
            RootFolders.Clear();
            using (GalririoApplicationContext context = new GalririoApplicationContext())
            {
                foreach (var folder in context.GetFolders())
                {
                    Files.FolderViewModel folderViewModel = FolderHierarchyBuilder.BuildFolderHierarchy(folder.Name, null);
                    folderViewModel.Id = folder.Id;
                    folderViewModel.IsRootFolder = true;
                    RootFolders.Add(folderViewModel);
                }
            }
        }

        /// <summary>
        /// Depth-first search in pre-order: each node is checked before its children, and the first
        /// selected node found is returned. If several nodes are selected, the one highest and
        /// earliest in the tree wins. Returns null when nothing is selected or the list is empty.
        /// </summary>
        public DocumentNodeViewModel FindSelectedNode(List<DocumentNodeViewModel> nodes)
        {
            foreach (var node in nodes)
            {
                if (node.IsSelected)
                {
                    return node;
                }
                var selectedNode = FindSelectedNode(node.Children);
                if (selectedNode != null)
                {
                    return selectedNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a sorted tree from the flat list. Each document's Group is split on backslashes,
        /// and for each segment a group node is found or created at the current level before
        /// descending. For example, Group "Plans\Level 1", Name "A" and Type ".dwg" give root
        /// "Plans", child "Level 1" and a document node "A.dwg" under it. Documents with an empty
        /// Group go straight into the root list.
        /// </summary>
        public List<DocumentNodeViewModel> CreateTreeStructure(ObservableCollection<DocumentViewModel> documents)
        {
            List<DocumentNodeViewModel> root = new List<DocumentNodeViewModel>();

            foreach (var doc in documents)
            {
                // Group must not be null here, or Split throws.
                string[] groupParts = doc.Group.Split('\\');
                List<DocumentNodeViewModel> currentLevel = root;
                DocumentNodeViewModel parentNode = null;

                // Split always returns at least one element, so the real test is on the first
                // segment. An empty Group gives one empty segment, and the document stays at the
                // root level.
                if (groupParts.Length > 0 && groupParts[0] != string.Empty)
                {
                    foreach (var groupPart in groupParts)
                    {
                        // Matching uses ==, so it is case-sensitive: "Plans" and "plans" become
                        // two separate sibling groups.
                        parentNode = currentLevel.FirstOrDefault(n => n.Name == groupPart);

                        if (parentNode == null)
                        {
                            // New group nodes start expanded and carry no DocumentViewModel, so
                            // their IsExpanded is not synced anywhere.
                            parentNode = new DocumentNodeViewModel
                            {
                                Name = groupPart,
                                IsDocument = false,
                                IsExpanded = true,
                            };
                            currentLevel.Add(parentNode);
                            // Re-sorting after every insert keeps each level in case-insensitive
                            // alphabetical order. Group nodes and document nodes at the same level
                            // are sorted together by name.
                            currentLevel.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));

                        }

                        // Descend so that the next segment, or finally the document, is added one
                        // level deeper.
                        currentLevel = parentNode.Children;

                    }
                }
                

                // Unlike the DocumentNodeViewModel constructor that takes a DocumentViewModel,
                // this initializer copies neither IsExpanded nor Group from doc, so document nodes
                // start collapsed with Group null.
                var docNode = new DocumentNodeViewModel
                {
                    Name = doc.Name + doc.Type,
                    Path = doc.FilePath,
                    IsDocument = true,
                    Id = doc.Id,
                    DocumentViewModel = doc
                };

                currentLevel.Add(docNode);
                currentLevel.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            }

            return root;
        }

        /// <summary>
        /// Collects every document node in the subtree of selectedNode, in pre-order, including
        /// selectedNode itself when it is a document. A group with no documents below it gives an
        /// empty list, and selectedNode must not be null.
        /// </summary>
        public List<DocumentNodeViewModel> GetDocumentNodes(DocumentNodeViewModel selectedNode)
        {
            var documentNodes = new List<DocumentNodeViewModel>();

            if (selectedNode.IsDocument)
            {
                documentNodes.Add(selectedNode);
            }

            foreach (var node in selectedNode.Children)
            {
                documentNodes.AddRange(GetDocumentNodes(node));
            }

            return documentNodes;
        }


        /// <summary>
        /// Filtering works on copies and never changes Documents, so clearing the search text
        /// rebuilds the full tree from it without reading the database. Folders, however, are
        /// reloaded from the database on every run.
        /// </summary>
        private void PerformSearch()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                // CreateTreeStructure takes an ObservableCollection, so the copied list is wrapped
                // into one.
                var remainingDocumentData = Documents.ToList();
                ObservableCollection<DocumentViewModel> remaining = new ObservableCollection<DocumentViewModel>(remainingDocumentData);
                List<DocumentNodeViewModel> tree = CreateTreeStructure(remaining);
                DocumentNodes = new ObservableCollection<DocumentNodeViewModel>(tree);


                RootFolders.Clear();
                using (GalririoApplicationContext context = new GalririoApplicationContext())
                {
                    foreach (var folder in context.GetFolders())
                    {
                        Files.FolderViewModel folderViewModel = FolderHierarchyBuilder.BuildFolderHierarchy(folder.Name, null);
                        folderViewModel.Id = folder.Id;
                        folderViewModel.IsRootFolder = true;
                        RootFolders.Add(folderViewModel);
                    }
                }
            }
            else
            {
                // Matches case-insensitively by upper-casing both sides, looking for the text as a
                // substring of DisplayName, Group or Type. Because Group is included, a term that
                // matches a group keeps every document in it: searching "lev" keeps all documents
                // in "Plans\Level 1". The tree is rebuilt only from the matches, so groups with no
                // matching document do not appear.
                var filteredData = Documents.Where(x => x.DisplayName.ToUpper().Contains(SearchText.ToUpper()) || x.Group.ToUpper().Contains(SearchText.ToUpper()) || x.Type.ToUpper().Contains(SearchText.ToUpper())).ToList();
                ObservableCollection<DocumentViewModel> filtered = new ObservableCollection<DocumentViewModel>(filteredData);
                List<DocumentNodeViewModel> tree = CreateTreeStructure(filtered);
                DocumentNodes = new ObservableCollection<DocumentNodeViewModel>(tree);

                RootFolders.Clear();
                using (GalririoApplicationContext context = new GalririoApplicationContext())
                {
                    foreach (var folder in context.GetFolders())
                    {
                        // The same search text is passed to FolderHierarchyBuilder as a predicate
                        // on child names, while every stored root folder is still added.
                        Files.FolderViewModel folderViewModel = FolderHierarchyBuilder.BuildFolderHierarchy(folder.Name, child => child.ToUpper().Contains(SearchText.ToUpper()));
                        folderViewModel.Id = folder.Id;
                        folderViewModel.IsRootFolder = true;
                        RootFolders.Add(folderViewModel);
                    }
                }
            }
        }
    }
}
