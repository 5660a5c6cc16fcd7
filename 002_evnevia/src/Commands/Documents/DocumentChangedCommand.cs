/*
 * Responds to a change of the selected item by reloading the equipment, cable and floor plan pages
 * for the chosen drawing. A tree document node that is not a context node, or a file item, is
 * acted on only when its path ends in .dwg; anything else leaves every page as it was. Both
 * branches clear the selection in the document list and in the whole document tree before the
 * pages reload. This runs under a wait cursor that the finally resets.
 */
using evnevia.ViewModels;
using evnevia.ViewModels.Files;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace evnevia.Commands.Documents
{
    public class DocumentChangedCommand : BaseCommand
    {
        private MainWindowViewModel _mainWindowViewModel;

        public DocumentChangedCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }

        public override void Execute(object parameter)
        {
            DocumentNodeViewModel document = parameter as DocumentNodeViewModel;
            if (parameter != null && document != null && document.IsDocument && !document.IsContext)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    if (document.Path.EndsWith(".dwg", System.StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (DocumentViewModel doc in _mainWindowViewModel.Documents)
                            doc.IsSelected = false;

                        DeselectAllNodes(_mainWindowViewModel.DocumentNodes.ToList());
                        // Only the tree branch marks its node selected, and it does so before the
                        // updates, which take no path here.
                        document.IsSelected = true;

                        _mainWindowViewModel.EquipmentListPageViewModel.UpdateDevices();
                        _mainWindowViewModel.CableListPageViewModel.UpdateCables();
                        _mainWindowViewModel.FloorPlansPageViewModel.UpdateFloorPlans();
                    }
                }
                catch (System.Exception)
                {
                    // Any error while reloading, not only a missing file, shows this same message.
                    MessageBox.Show("It seems that there is not such file or it has been corrupted");
                }
                finally { Mouse.OverrideCursor = null; }
            }

            if (parameter != null && parameter as FileViewModel != null)
            {
                FileViewModel file = parameter as FileViewModel;

                if (file != null)
                {
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;

                        if (file.FilePath.EndsWith(".dwg", System.StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (DocumentViewModel doc in _mainWindowViewModel.Documents)
                                doc.IsSelected = false;

                            DeselectAllNodes(_mainWindowViewModel.DocumentNodes.ToList());

                            // A file is not part of the tree, so its path is passed to each update
                            // explicitly and no node stays selected.
                            _mainWindowViewModel.EquipmentListPageViewModel.UpdateDevices(file.FilePath);
                            _mainWindowViewModel.CableListPageViewModel.UpdateCables(file.FilePath);
                            _mainWindowViewModel.FloorPlansPageViewModel.UpdateFloorPlans(file.FilePath);
                        }
                    }
                    catch (System.Exception)
                    {
                        MessageBox.Show("It seems that there is not such file or it has been corrupted");
                    }
                    finally { Mouse.OverrideCursor = null; }
                }
            }
        }

        /// <summary>
        /// Depth-first walk that clears IsSelected on every node and all its descendants; Children
        /// must be non-null at every level, or the foreach throws.
        /// </summary>
        public void DeselectAllNodes(List<DocumentNodeViewModel> nodes)
        {
            foreach (DocumentNodeViewModel node in nodes)
            {
                node.IsSelected = false;

                DeselectAllNodes(node.Children);
            }
        }
    }
}
