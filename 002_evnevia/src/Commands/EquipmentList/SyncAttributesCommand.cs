/*
 * Opens the modal SyncAttributesWindowView for the equipment items in the command parameter, then
 * rescans the page's devices.
 */
using evnevia.ViewModels;
using evnevia.ViewModels.EquipmentList;
using evnevia.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace evnevia.Commands.EquipmentList
{
    class SyncAttributesCommand : BaseCommand
    {
        private readonly EquipmentListPageViewModel _equipmentListPageViewModel;
        public SyncAttributesCommand(EquipmentListPageViewModel equipmentListPageViewModel) { 
            _equipmentListPageViewModel = equipmentListPageViewModel;
        }

        public override void Execute(object parameter)
        {
            // A parameter that is not an IEnumerable, null included, throws ArgumentException;
            // elements that are not GalririoItemViewModel are dropped.
            if (!(parameter is IEnumerable enumerable))
                throw new ArgumentException("parameter has to be an IEnumerable.", nameof(parameter));

            List<GalririoItemViewModel> selectedItems = enumerable.OfType<GalririoItemViewModel>().ToList();
            SyncAttributesWindowView syncAttributesWindowView = new SyncAttributesWindowView(_equipmentListPageViewModel._mvm, selectedItems);
            syncAttributesWindowView.ShowDialog();
            // Runs after the dialog closes, whatever it returned, so the list reflects any
            // attributes changed in it.
            _equipmentListPageViewModel.UpdateDevices();
        }
    }
}
