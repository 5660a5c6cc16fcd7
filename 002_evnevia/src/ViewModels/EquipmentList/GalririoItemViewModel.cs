/*
 * Wraps an equipment item for display and builds a tree of view models from it. The constructor
 * copies the quantity into a settable string. When the item is a Device, it wraps each hard and
 * soft option in a new item view model that shares the same main window view model, and wraps each
 * input and output connector. It then loads the item's additional properties and wraps each one in
 * a property view model, picking the lookup argument from the current project attributes file when
 * that file exists.
 */
using galririo_engine.Models.EquipmentList;
using galririo_engine.Models.EquipmentList.Additional;
using evnevia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace evnevia.ViewModels.EquipmentList
{
    public class GalririoItemViewModel
    {
        public GalririoItem _aviItem;
        public ObservableCollection<GalririoItemPropertyViewModel> Properties;
        public MainWindowViewModel MainWindowViewModel { get; set; }

        public long Id => _aviItem.Id;

        public string Manufacturer => _aviItem.Manufacturer;

        public string Model => _aviItem.Model;

        public string Sysname => _aviItem.Sysname;

        public string Type => _aviItem.Type;

        public string Location => _aviItem.Location;

        public string IP => _aviItem.Ip;

        /// <summary>
        /// Number is never assigned in this class, so it stays null until code with internal access
        /// sets it.
        /// </summary>
        public string Number { get; internal set; }

        public string Description => _aviItem.Description;

        /// <summary>
        /// Unlike Power, Quantity is copied once at construction, so a later change to the model's
        /// quantity does not show here.
        /// </summary>
        public string Quantity { get; set; }

        public string Power => _aviItem.Power.ToString();
        public string DWG { get; set; }

        internal List<ConnectorViewModel> Ins { get; set; }
        internal List<ConnectorViewModel> Outs { get; set; }

        public ObservableCollection<GalririoItemViewModel> HardOptions { get; set; }
        public ObservableCollection<GalririoItemViewModel> SoftOptions { get; set; }
         
        public GalririoItemViewModel(GalririoItem aviItem, MainWindowViewModel mvm)
        {
            MainWindowViewModel = mvm;
            _aviItem = aviItem;

            Quantity = aviItem.Quantity.ToString();


            Properties = new ObservableCollection<GalririoItemPropertyViewModel>();

            HardOptions = new ObservableCollection<GalririoItemViewModel>();

            SoftOptions = new ObservableCollection<GalririoItemViewModel>();

            Ins = new List<ConnectorViewModel>();
            Outs = new List<ConnectorViewModel>();

            // Only a Device fills options and connectors; for any other item the four collections
            // stay empty, not null.
            if (aviItem is Device device)
            {
                foreach (var option in device.HardOptions)
                    HardOptions.Add(new GalririoItemViewModel(option, MainWindowViewModel));

                foreach (var option in device.SoftOptions)
                    SoftOptions.Add(new GalririoItemViewModel(option, MainWindowViewModel));

                foreach (var con in device.Ins)
                    Ins.Add(new ConnectorViewModel(con));

                foreach (var con in device.Outs)
                    Outs.Add(new ConnectorViewModel(con));
            }

            List<AdditionalInformation> properties = new List<AdditionalInformation>();

            // When a path is set and the file exists, properties are read using the directory that
            // holds the attributes file; otherwise the item's Sysname is passed to GetProperties
            // instead.
            if (!string.IsNullOrEmpty(MainWindowViewModel.CurrentProjectAttributesFile) && System.IO.File.Exists(MainWindowViewModel.CurrentProjectAttributesFile))
            {
                properties = aviItem.GetProperties(System.IO.Path.GetDirectoryName(MainWindowViewModel.CurrentProjectAttributesFile));
            }
            else
            {
                properties = aviItem.GetProperties(aviItem.Sysname);
            }

            foreach (var property in properties)
                Properties.Add(new GalririoItemPropertyViewModel(new GalririoItemPropertyModel(property)));
        }

        /// <summary>
        /// Example: Sysname "SW1", Manufacturer "Maker" and Model "X200" give "SW1 - Maker X200".
        /// </summary>
        public override string ToString()
        {
            return $"{Sysname} - {Manufacturer} {Model}";
        }
        
    }
}
