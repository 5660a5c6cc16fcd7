/*
 * Rescans the devices on the equipment list page under a wait cursor. Any exception is shown in a
 * message box, and the finally block always clears the cursor override.
 */
using evnevia.ViewModels.EquipmentList;
using System.Windows.Input;

namespace evnevia.Commands.EquipmentList
{
    class ScanDrawingEquipmentListCommand : BaseCommand
    {
        private readonly EquipmentListPageViewModel _equipmentListPageViewModel;
        public ScanDrawingEquipmentListCommand(EquipmentListPageViewModel equipmentListPageViewModel) { 
            _equipmentListPageViewModel = equipmentListPageViewModel;
        }

        public override void Execute(object parameter)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                _equipmentListPageViewModel.UpdateDevices();
            }
            catch (System.Exception ex) { System.Windows.MessageBox.Show(ex.Message); } finally { Mouse.OverrideCursor = null; }


        }
    }
}
