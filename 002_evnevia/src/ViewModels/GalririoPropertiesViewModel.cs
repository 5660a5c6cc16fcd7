/*
 * Holds a display summary of one selected equipment item: a composed title, its description and
 * its property list, with each setter raising change notification for binding. The constructor and
 * UpdateProperties fill these from an item, and GetModel builds the title from the item's Type.
 * Passing null to UpdateProperties blanks the display instead.
 */
using evnevia.ViewModels.EquipmentList;
using System.Collections.ObjectModel;

namespace evnevia.ViewModels
{
    internal class GalririoPropertiesViewModel : BaseViewModel
    {
        private ObservableCollection<GalririoItemPropertyViewModel> properties;

        public ObservableCollection<GalririoItemPropertyViewModel> Properties
        {
            get => properties;
            set
            {
                properties = value;
                OnPropertyChanged("Properties");
            }
        }

        private GalririoItemViewModel _item;
        private string model;
        private string description;

        public string Model
        {
            get => model;
            set
            {
                model = value;
                OnPropertyChanged("Model");
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// item must not be null here, since item.Description and item.Properties are read
        /// directly.
        /// </summary>
        public GalririoPropertiesViewModel(GalririoItemViewModel item)
        {
            _item = item;
            Model = GetModel(item);
            Description = item.Description;
            Properties = item.Properties;
        }

        public void UpdateProperties(GalririoItemViewModel item)
        {
            if (item != null)
            {
                _item = item;
                Model = GetModel(item);
                Description = item.Description;
                // Properties refers to the item's own collection, so later changes to it show here
                // too.
                Properties = item.Properties;
            }
            else
            {
                // With null, _item keeps the previously shown item while the visible fields are
                // cleared.
                Model = string.Empty;
                Description = string.Empty;
                Properties = new ObservableCollection<GalririoItemPropertyViewModel>();
            }
        }

        /// <summary>
        /// Matches Type exactly and case-sensitively; e.g. Type "Rack" with Sysname "R1" gives "R1
        /// - Rack", while any unlisted Type, including null, falls to the final Assignment format.
        /// </summary>
        private string GetModel(GalririoItemViewModel item)
        {
            if (item != null)
            {
                if (item.Type == "Device") { return $"{item.Sysname} {item.Manufacturer} {item.Model}"; }
                else if (item.Type == "Hard Option" || item.Type == "Soft Option") { return $"{item.Manufacturer} {item.Model} - {item.Type}"; }
                else if (item.Type == "Rack") { return $"{item.Sysname} - Rack"; }
                else if (item.Type == "Patch Panel") { return $"{item.Sysname} - Patch Panel"; }
                else if (item.Type == "Termination Panel") { return $"{item.Sysname} - Termination Panel"; }
                else { return $"{item.Model} - {item.Type} - Assignment"; }
            }
            return "";
        }
    }
}
