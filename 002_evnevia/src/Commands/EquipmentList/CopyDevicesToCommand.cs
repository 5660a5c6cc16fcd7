/*
 * Opens the modal CopyDevices window for the equipment items in the command parameter, passing the
 * page view model along with them.
 */
using evnevia.ViewModels.EquipmentList;
using evnevia.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace evnevia.Commands.EquipmentList
{
    class CopyDevicesToCommand : BaseCommand
    {
        private readonly EquipmentListPageViewModel _equipmentListPageViewModel;
        public CopyDevicesToCommand(EquipmentListPageViewModel equipmentListPageViewModel) {
            _equipmentListPageViewModel = equipmentListPageViewModel;
        }


        public override void Execute(object parameter)
        {
            // A parameter that is not an IEnumerable, null included, throws ArgumentException.
            // OfType drops elements of other types, so the window may receive an empty list.
            if (!(parameter is IEnumerable enumerable))
                throw new ArgumentException("parameter has to be an IEnumerable.", nameof(parameter));

            List<GalririoItemViewModel> selectedItems = enumerable.OfType<GalririoItemViewModel>().ToList();

            CopyDevices copyDevicesWindow = new CopyDevices(selectedItems, _equipmentListPageViewModel);
            copyDevicesWindow.ShowDialog();
        }
    }
}
