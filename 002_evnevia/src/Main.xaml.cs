/*
 * Builds the main view model, gives it one view model per page, loads four pages into frames and
 * hands each page its view model when that page finishes loading. The constructor that takes a
 * project path also opens that project's database, reads its documents sorted by name and builds
 * the document tree from them. The other handlers drive the document and folder trees: right-click
 * selection, context menus whose entries are shown or hidden by position, and dragging a document
 * node onto another node to change its group in the database. The right-click and left-press
 * handlers share the _isContextMenuOpen flag, and the press, move and drop handlers share the drag
 * fields.
 */
using galririo_engine;
using evnevia.Models;
using evnevia.SQLite;
using evnevia.ViewModels;
using evnevia.ViewModels.CableList;
using evnevia.ViewModels.Clashes;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.Files;
using evnevia.ViewModels.FloorPlans;
using evnevia.Views;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace evnevia
{
    public partial class MainWindow : Window
    {
        // ViewModels
        private MainWindowViewModel _mvm;
        /// <summary>
        /// Page view models. Each one is built with the main view model and then stored on it, so
        /// the two refer to each other. They must exist before the frames finish loading, because
        /// the LoadCompleted handlers hand them out.
        /// </summary>
        private EquipmentListPageViewModel _elvm;
        private CableListPageViewModel _clvm;
        private ClashesPageViewModel _clpvm;
        private FloorPlansPageViewModel _fpvm;

        // TREE VIEW
		//Drag Drop Logic
		private TreeViewItem _treeViewDragItem;
		/// <summary>
		/// Node recorded by a left press on a node whose document has a Group. When it is null,
		/// mouse moves start no drag. It is cleared at every press and after every drag.
		/// </summary>
		private DocumentNodeViewModel _draggedItem;
		/// <summary>
		/// True only while DragDrop.DoDragDrop runs, and the drop handler ignores any drop while it
		/// is false.
		/// </summary>
		private bool _isDragging;
		/// <summary>
		/// Window-relative point of the press that recorded _draggedItem.
		/// </summary>
		System.Windows.Point _dragStartPoint;

		/// <summary>
		/// True from the Loaded event until Closing begins.
		/// </summary>
		private bool _isOpened = false;
        /// <summary>
        /// Set by a right-click on an item in the documents tree, so that
        /// TreeView_PreviewMouseLeftButtonDown skips its next press once and then clears it.
        /// </summary>
        private bool _isContextMenuOpen = false;


        // NAVIGATE PAGE VIEWS
        public MainWindow()
        {
            Card card = new Card();
            MaterialDesignColors.Hue hue = new MaterialDesignColors.Hue("Dummy", Colors.Black, Colors.White);
            Microsoft.Xaml.Behaviors.EventTrigger trigger = new Microsoft.Xaml.Behaviors.EventTrigger();
            trigger.SourceName = "foo";
            InitializeComponent();

            // The page view models are created before any frame Source is set, so each
            // LoadCompleted handler finds its view model already assigned.
            _mvm = new MainWindowViewModel();
            DataContext = _mvm;
            _elvm = new EquipmentListPageViewModel(_mvm);
            _mvm.EquipmentListPageViewModel = _elvm;
            _clvm = new CableListPageViewModel(_mvm);
            _mvm.CableListPageViewModel = _clvm;
            _clpvm = new ClashesPageViewModel(_mvm);
            _mvm.ClashesPageViewModel = _clpvm;
            _fpvm = new FloorPlansPageViewModel(_mvm);
            _mvm.FloorPlansPageViewModel = _fpvm;

            // Each frame navigates to its page, and the matching LoadCompleted handler then sets
            // the page's DataContext, because content inside a Frame does not inherit the window's
            // DataContext.
            EquipmentListFrame.Source = new Uri("Views/EquipmentListPageView.xaml", UriKind.Relative);
            CableListFrame.Source = new Uri("Views/CableListPageView.xaml", UriKind.Relative);
            ClashesListFrame.Source = new Uri("Views/ClashesPageView.xaml", UriKind.Relative);
            FloorPlansFrame.Source = new Uri("Views/FloorPlansPageView.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Opens the window for the project database at lastProjectPath, whereas the parameterless
        /// constructor sets no project at all.
        /// </summary>
        public MainWindow(string lastProjectPath)
        {
            Card card = new Card();
            MaterialDesignColors.Hue hue = new MaterialDesignColors.Hue("Dummy", Colors.Black, Colors.White);
            Microsoft.Xaml.Behaviors.EventTrigger trigger = new Microsoft.Xaml.Behaviors.EventTrigger();
            trigger.SourceName = "foo";
            InitializeComponent();

            _mvm = new MainWindowViewModel();
            // The name and path are set before the database is opened, so they remain even if
            // loading fails below. For example, a path ending in Plant.db gives the name Plant.
            _mvm.CurrentProject = Path.GetFileNameWithoutExtension(lastProjectPath);
            _mvm.FilePath = lastProjectPath;
            DataContext = _mvm;
            _elvm = new EquipmentListPageViewModel(_mvm);
            _mvm.EquipmentListPageViewModel = _elvm;
            _clvm = new CableListPageViewModel(_mvm);
            _mvm.CableListPageViewModel = _clvm;
            _clpvm = new ClashesPageViewModel(_mvm);
            _mvm.ClashesPageViewModel = _clpvm;
            _fpvm = new FloorPlansPageViewModel(_mvm);
            _mvm.FloorPlansPageViewModel = _fpvm;

            EquipmentListFrame.Source = new Uri("Views/EquipmentListPageView.xaml", UriKind.Relative);
            CableListFrame.Source = new Uri("Views/CableListPageView.xaml", UriKind.Relative);
            ClashesListFrame.Source = new Uri("Views/ClashesPageView.xaml", UriKind.Relative);
            FloorPlansFrame.Source = new Uri("Views/FloorPlansPageView.xaml", UriKind.Relative);

            // Any failure while opening or reading the database ends in a message box, and the
            // window stays open with whatever state was set before the failure.
            try
            {
                using (GalririoApplicationContext db = new GalririoApplicationContext(lastProjectPath))
                {
                    db.EnsureCreated();
                    db.EnsureSettingsTable();
                    _mvm.CurrentProjectAttributesFile = db.GetSettingValue("ProjectAttributeFilePath");
                    _mvm.CurrentProject = Path.GetFileNameWithoutExtension(lastProjectPath);
                    _mvm.FilePath = lastProjectPath;
                    // A fresh collection is filled and then replaced by a new one sorted by Name
                    // with the default string comparer. For example, names b, A, c come out as A,
                    // b, c.
                    _mvm.Documents = new ObservableCollection<DocumentViewModel>();
                    foreach (Document doc in db.GetDocuments())
                    {
                        _mvm.Documents.Add(new DocumentViewModel(doc));
                    }
                    var orderedDocuments = _mvm.Documents.OrderBy(x => x.Name);
                    ObservableCollection<DocumentViewModel> orderedObCollection = new ObservableCollection<DocumentViewModel>(orderedDocuments);
                    _mvm.Documents = orderedObCollection;
                    // The tree nodes are built from the sorted collection only after it has
                    // replaced the unsorted one, and then the folders are refreshed.
                    _mvm.DocumentNodes = new ObservableCollection<DocumentNodeViewModel>(_mvm.CreateTreeStructure(_mvm.Documents));
                    _mvm.UpdateFolders();
                }
            }
            catch
            {
                MessageBox.Show("Something is wrong with the last loaded project");
            }
        }

        // Navigation Events
        private void UpdateFrameDataContext(object sender, System.Windows.Navigation.NavigationEventArgs e, BaseViewModel viewModelBase)
        {
            // The page is the frame's Content, and if that is not a FrameworkElement nothing is
            // set. The navigation arguments are not used.
            FrameworkElement createPaneFrameworkElement = (sender as Frame).Content as FrameworkElement;
            if (createPaneFrameworkElement == null) return;
            createPaneFrameworkElement.DataContext = viewModelBase;
        }

        /// <summary>
        /// The four LoadCompleted handlers differ only in which view model they pass.
        /// </summary>
        private void EquipmentListPageView_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            UpdateFrameDataContext(sender, e, _elvm);
        }

        private void CableListPageView_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            UpdateFrameDataContext(sender, e, _clvm);
        }

        private void ClashesPageView_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            UpdateFrameDataContext(sender, e, _clpvm);
        }
        private void FloorPlansPageView_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            UpdateFrameDataContext(sender, e, _fpvm);
        }

        /// <summary>
        /// Runs at once on every change of selection in either tree, so a right-click selection
        /// still carries the node's IsContext flag when the command sees it.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _mvm.DocumentChangedCommand.Execute(e.NewValue);
        }

        private void Main_Closing(object sender, CancelEventArgs e)
        {
            _isOpened = false;
        }

        private void Main_Loaded(object sender, RoutedEventArgs e)
        {
            _isOpened = true;
        }

        private void DocumentsTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeView tv = sender as TreeView;
            if (tv == null) return;
            // Hit-testing at the click point finds the visual under the pointer, and FindParent
            // climbs to the TreeViewItem holding it. A click on empty tree space finds no item and
            // leaves the flags untouched.
            System.Windows.Media.HitTestResult hitTestResult = System.Windows.Media.VisualTreeHelper.HitTest(tv, e.GetPosition(tv));
            if (hitTestResult == null) return;
            TreeViewItem item = FindParent<TreeViewItem>(hitTestResult.VisualHit);
            if (item == null) return;
            // IsContext is true only while the selection below happens, because setting IsSelected
            // raises SelectedItemChanged at once, its command reads the flag, and the flag is
            // cleared right after. If the item was already selected the value does not change, so
            // no selection event fires and the command does not run.
            if (item.DataContext != null && item.DataContext as DocumentNodeViewModel != null)
            {
                (item.DataContext as DocumentNodeViewModel).IsContext = true;
            }

            // Ensure the item is selected
            item.IsSelected = true;

            if (item.DataContext != null&&item.DataContext as DocumentNodeViewModel != null)
            {
                (item.DataContext as DocumentNodeViewModel).IsContext = false;
            }


            // Set a flag so we know the right-click opened the context menu
            _isContextMenuOpen = true;
            // Marking the event handled keeps the tree's own right-button handling from running.
            e.Handled = true;
        }

        /// <summary>
        /// Climbs the visual tree one parent at a time and returns the first ancestor of type T,
        /// starting from the parent so the child itself is never returned. It returns null at the
        /// root, so for a top-level TreeViewItem looking for another TreeViewItem the result is
        /// null unless the whole tree sits inside one.
        /// </summary>
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = System.Windows.Media.VisualTreeHelper.GetParent(child);
            if (parentObject == null) return null;

            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Entries are shown or hidden by their position in the menu's Items, and the index counts
        /// every entry, including ones that are not MenuItem. Reordering or adding entries in the
        /// menu therefore changes which ones appear. If the selected node is not a
        /// DocumentNodeViewModel, the handler returns early and the menu opens with the visibility
        /// left from its last opening.
        /// </summary>
        private void DynamicContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
            // Get the TreeView and ContextMenu
            TreeView treeView = sender as TreeView;
            ContextMenu contextMenu = treeView.ContextMenu;

            if (treeView == null || treeView.SelectedItem == null)
            {
                e.Handled = true; // Cancel the context menu if nothing is selected (should never happind since we select the item when we click)
            }
            else
            {
                var selectedItem = treeView.SelectedItem as DocumentNodeViewModel;
                if (selectedItem == null) return;
                // Document nodes show positions 0 and 3 to 6, while group nodes show 3, 4, 5 and
                // 7. For example, with eight entries a group node hides 0, 1, 2 and 6.
                if (selectedItem.IsDocument)
                {
                    int index = 0;
                    foreach (var item in contextMenu.Items)
                    {
                        if (item is MenuItem menuItem)
                        {
                            // Hide or show menu items based on the selected item type
                            switch (index)
                            {
                                case 0:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                    menuItem.Visibility = Visibility.Visible;
                                    break;
                                default:
                                    menuItem.Visibility = Visibility.Collapsed;
                                    break;
                            }
                        }
                        index++;
                    }
                }
                else
                {
                    int index = 0;
                    foreach (var item in contextMenu.Items)
                    {
                        if (item is MenuItem menuItem)
                        {
                            // Hide or show menu items based on the selected item type
                            switch (index)
                            {
                                case 3:
                                case 4:
                                case 5:
                                case 7:
                                    menuItem.Visibility = Visibility.Visible;
                                    break;
                                default:
                                    menuItem.Visibility = Visibility.Collapsed;
                                    break;
                            }
                        }
                        index++;
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same positional scheme for the folder tree's FolderViewModel and FileViewModel
        /// items. A root folder hides position 3, other folders hide 3 and 4, and files hide 4. Any
        /// other selected item cancels the menu.
        /// </summary>
        private void DynamicFolderContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
            // Get the TreeView and ContextMenu
            TreeView treeView = sender as TreeView;
            ContextMenu contextMenu = treeView.ContextMenu;

            if (treeView == null || treeView.SelectedItem == null)
            {
                e.Handled = true; // Cancel the context menu if nothing is selected (should never happind since we select the item when we click)
            }
            else
            {
                var dynamicNode = treeView.SelectedItem ;
                var selectedItem = dynamicNode as FolderViewModel;
                if (selectedItem != null)
                {
                    if (selectedItem is FolderViewModel FolderViewModel)
                    {
                        if (FolderViewModel.IsRootFolder)
                        {
                            int index = 0;
                            foreach (var item in contextMenu.Items)
                            {
                                if (item is MenuItem menuItem)
                                {
                                    // Hide or show menu items based on the selected item type
                                    switch (index)
                                    {
                                        case 3:
                                            menuItem.Visibility = Visibility.Collapsed;
                                            break;
                                        default:
                                            menuItem.Visibility = Visibility.Visible;
                                            break;
                                    }
                                }
                                index++;
                            }
                        }
                        else
                        {
                            int index = 0;
                            foreach (var item in contextMenu.Items)
                            {
                                if (item is MenuItem menuItem)
                                {
                                    // Hide or show menu items based on the selected item type
                                    switch (index)
                                    {
                                        case 3:
                                        case 4:
                                            menuItem.Visibility = Visibility.Collapsed;
                                            break;
                                        default:
                                            menuItem.Visibility = Visibility.Visible;
                                            break;
                                    }
                                }
                                index++;
                            }
                        }
                    }
                }
                else
                {
                    var selectedFile = dynamicNode as FileViewModel;
                    // The extension test is case-sensitive, so a path ending in .DWG falls to the
                    // branch below, which sets the same visibility.
                    if (selectedFile!=null && selectedFile is FileViewModel fileViewModel && fileViewModel.FilePath.EndsWith(".dwg"))
                    {
                        int index = 0;
                        foreach (var item in contextMenu.Items)
                        {
                            if (item is MenuItem menuItem)
                            {
                                // Hide or show menu items based on the selected item type
                                switch (index)
                                {
                                    case 4:
                                        menuItem.Visibility = Visibility.Collapsed;
                                        break;
                                    default:
                                        menuItem.Visibility = Visibility.Visible;
                                        break;
                                }
                            }
                            index++;
                        }
                    }
                    else
                    {
                        // Reached for a file whose path does not end in .dwg, or for an item that
                        // is neither a folder nor a file, and in the second case the menu is
                        // cancelled.
                        var selectedfile = dynamicNode != null && dynamicNode is FileViewModel;
                        if (selectedfile)
                        {
                            int index = 0;
                            foreach (var item in contextMenu.Items)
                            {
                                if (item is MenuItem menuItem)
                                {
                                    // Hide or show menu items based on the selected item type
                                    switch (index)
                                    {
                                        case 4:
                                            menuItem.Visibility = Visibility.Collapsed;
                                            break;
                                        default:
                                            menuItem.Visibility = Visibility.Visible;
                                            break;
                                    }
                                }
                                index++;
                            }
                        }
                        else
                        {
                            e.Handled = true; // Cancel the context menu if nothing is selected (should never happind since we select the item when we click)

                        }

                    }
                }

            }
        }
        /// <summary>
        /// Selects the right-clicked item so the folder menu's opening handler sees it as
        /// SelectedItem. Unlike the documents tree, it sets no IsContext and no _isContextMenuOpen
        /// flag, and it leaves the event unhandled.
        /// </summary>
        private void FoldersTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeView tv = sender as TreeView;
            if (tv == null) return;
            System.Windows.Media.HitTestResult hitTestResult = System.Windows.Media.VisualTreeHelper.HitTest(tv, e.GetPosition(tv));
            if (hitTestResult == null) return;

            TreeViewItem item = FindParent<TreeViewItem>(hitTestResult.VisualHit);
            if (item == null) return;

            // Ensure the item is selected
            item.IsSelected = true;
        }

        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each press starts without a recorded node, so a press that records none drags nothing.
            this._draggedItem = null;
            // Any exception in the hit test or node lookup is logged to a file instead of
            // propagating, and the press then records no drag because _draggedItem was cleared
            // first.
            try
            {
                if (_isContextMenuOpen)
                {
                    _isContextMenuOpen = false; // Reset the flag and return to avoid opening a folder/file when right-clicking
                    return;
                }
                var originalSource = e.OriginalSource as FrameworkElement;
                if (originalSource == null) return;

                TreeView tv = sender as TreeView;
                if (tv == null) return;
                System.Windows.Media.HitTestResult hitTestResult = System.Windows.Media.VisualTreeHelper.HitTest(tv, e.GetPosition(tv));
                if (hitTestResult == null) return;

                var item = FindParent<TreeViewItem>(hitTestResult.VisualHit);
                if (item != null && item.DataContext is DocumentNodeViewModel _dnvm)
                {
                    // A drag start point is recorded only for nodes whose document has a Group.
                    if (_dnvm != null && _dnvm.DocumentViewModel.Group != null)
                    {
                        this._dragStartPoint = e.GetPosition(null);
                        this._draggedItem = _dnvm;
                        this._treeViewDragItem = item; // Store the TreeViewItem being dragged
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are written to GALRIRIO\galririo_PM_logs.txt under the user temp folder
                // in UTF-16. The folder is created when absent, and an existing file is appended
                // to rather than overwritten.
                DateTime localDate = DateTime.Now;
                // The local time, in the current culture's default format, stamps both lines of
                // the entry: the exception message and then its stack trace, each written after "
                // Message: ".
                var x = localDate.ToString();
                string tempPath = Path.GetTempPath().ToString() + "GALRIRIO\\";
                string errorLogFileName = "galririo_PM_logs.txt";

                DirectoryInfo directoryInfo = new DirectoryInfo(tempPath);
                if (!directoryInfo.Exists)
                {
                    directoryInfo.Create();
                }
                bool append = false;
                if (File.Exists(tempPath + errorLogFileName))
                {
                    append = true;
                }

                StreamWriter writer = new StreamWriter(tempPath + errorLogFileName, append, System.Text.Encoding.Unicode);
                writer.WriteLine(x + " Message: " + ex.Message);
                writer.WriteLine(x + " Message: " + ex.StackTrace);

                writer.Close();
            }
        }

        /// <summary>
        /// A drag starts once the pointer, with the left button held, has moved past the system
        /// drag distance from where the recorded document node was pressed.
        /// </summary>
        private void TreeView_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Returns unless the left button is held, a node was recorded and no drag is already
            // running.
            if (e.LeftButton != MouseButtonState.Pressed || _draggedItem == null || _isDragging)
                return;

            // Measured relative to the window, as _dragStartPoint was taken.
            System.Windows.Point position = e.GetPosition(null);
            // Moving past the system threshold on either axis starts the drag. For example, with a
            // threshold of 4 on both axes, a move from (100, 50) to (103, 56) differs by 3 and 6,
            // and because 6 > 4 the drag starts.
            if (Math.Abs(position.X - _dragStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(position.Y - _dragStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                _isDragging = true;
                // DoDragDrop blocks until the drop or cancel, and the drop handler runs inside it,
                // which is why _isDragging is still true there. The dragged data is the node view
                // model, and the drag source is the pressed TreeViewItem.
                DragDrop.DoDragDrop(_treeViewDragItem, _draggedItem, DragDropEffects.Move);
                // DoDragDrop returns after the drop, so the recorded node is not dragged again.
                _isDragging = false;
                _draggedItem = null;
            }
        }



        private void TreeView_DragEnter(object sender, DragEventArgs e)
        {
            // Every drag entering the tree is offered Move, whatever data it carries.
            e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// The dragged document takes the group of the node it is dropped on: a group node's path
        /// from the top of the tree, or a document node's own Group. The tree is then rebuilt from
        /// the project file.
        /// </summary>
        private void TreeView_Drop(object sender, DragEventArgs e)
        {
            // FindAncestor starts at the drop's original source itself, so a drop directly on a
            // TreeViewItem also counts. A drop outside any item gives a null target, and nothing
            // happens.
            TreeViewItem targetItem = FindAncestor<TreeViewItem>(e.OriginalSource as DependencyObject);
            DocumentNodeViewModel target = targetItem?.DataContext as DocumentNodeViewModel;
            // Only a drag started in this tree is dropped, and never on its own node.
            if (!_isDragging || target == null || target == _draggedItem)
                return;

            string group;
            // Dropping on a document puts the dragged one in the same group as that document.
            if (target.IsDocument)
            {
                group = target.DocumentViewModel.Group;
            }
            else
            {
                // Names from the top of the tree down to the target, as CreateTreeStructure
                // splits them.
                List<string> groupParts = new List<string>();
                // Example: dropping on node B inside top-level node A inserts B, then A in front
                // of it, stops when FindParent returns null, and gives the group A\B.
                for (TreeViewItem item = targetItem; item != null; item = FindParent<TreeViewItem>(item))
                {
                    groupParts.Insert(0, (item.DataContext as DocumentNodeViewModel).Name);
                }
                group = string.Join("\\", groupParts);
            }

            // The context is opened without a project path and disposed right after the group
            // update.
            using (GalririoApplicationContext context = new GalririoApplicationContext())
            {
                context.UpdateDocumentGroup(_draggedItem.Id, group);
            }
            _mvm.UpdateDocuments();
        }

        /// <summary>
        /// Returns current itself when it is a T, otherwise the nearest visual ancestor that is
        /// one, or null when the root is reached first.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }

                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }
            while (current != null);

            return null;
        }

        /// <summary>
        /// Climbs until it reaches any TreeViewItem or TreeView and records the node name only of a
        /// TreeViewItem it stops at. The list therefore holds at most one name. It is empty when
        /// the item's direct parent is already a TreeViewItem or TreeView, when the climb reaches
        /// the TreeView first, or when the enclosing item's DataContext is not a
        /// DocumentNodeViewModel.
        /// </summary>
        public List<string> GetSelectedTreeViewItemParent(TreeViewItem item)
        {
            List<string> nodes = new List<string>();
            DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(item);
            while (!(parent is TreeViewItem || parent is TreeView))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                if (parent is TreeViewItem)
                {
                    TreeViewItem currentItem = parent as TreeViewItem;
                    if(currentItem != null)
                    {
                        DocumentNodeViewModel documentNodeViewModel = currentItem.DataContext as DocumentNodeViewModel;
                        if (documentNodeViewModel != null)
                        {
                            nodes.Add(documentNodeViewModel.Name);
                        }
                    }
                    
                }
            }
            return nodes;
        }
    }
}
