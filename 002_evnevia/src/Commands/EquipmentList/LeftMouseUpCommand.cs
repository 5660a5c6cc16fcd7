/*
 * Shows or refreshes the properties window for the selected equipment item while the drawing
 * equipment list is shown, keeping one window in EquipmentListPageViewModel.OptionsWindow.
 */
using evnevia.ViewModels;
using evnevia.ViewModels.EquipmentList;
using evnevia.Views;

namespace evnevia.Commands.EquipmentList
{
    class LeftMouseUpCommand : BaseCommand
    {
        private readonly EquipmentListPageViewModel _equipmentListPageViewModel;
        public LeftMouseUpCommand(EquipmentListPageViewModel equipmentListPageViewModel)
        {
            _equipmentListPageViewModel = equipmentListPageViewModel;
        }

        public override void Execute(object parameter)
        {
            if(_equipmentListPageViewModel.ShowDrawingEquipmentList)
            {
                if (_equipmentListPageViewModel.SelectedItem != null)
                {
                    // A new window is made when none exists or the stored one is no longer loaded,
                    // as after it was closed. Otherwise the open window's
                    // GalririoPropertiesViewModel is updated in place with the new selection.
                    if(_equipmentListPageViewModel.OptionsWindow == null || !_equipmentListPageViewModel.OptionsWindow.IsLoaded)
                    {
                        GalririoItemProperties window = new GalririoItemProperties(_equipmentListPageViewModel.SelectedItem);
                        if(window != null)
                        {
                            _equipmentListPageViewModel.OptionsWindow = window;
                            _equipmentListPageViewModel.OptionsWindow.DataContext = new GalririoPropertiesViewModel(_equipmentListPageViewModel.SelectedItem);
                            _equipmentListPageViewModel.OptionsWindow = window;
                            // Show does not block, so the list stays usable, and later clicks
                            // reach the else branch while this window is loaded.
                            window.Show();
                        }



                    } else if(_equipmentListPageViewModel.OptionsWindow.IsLoaded)
                    {
                        var dataContext = _equipmentListPageViewModel.OptionsWindow.DataContext;
                        if (dataContext is GalririoPropertiesViewModel galririoViewModel)
                        {
                            galririoViewModel.UpdateProperties(_equipmentListPageViewModel.SelectedItem);
                        }
                    }
                    
                }
            }
        }
    }
}
