/*
 * Wraps a property model for display, exposing its key, value and type as read-only properties
 * that read straight through to the wrapped model.
 */
using evnevia.Models;

namespace evnevia.ViewModels
{
    public class GalririoItemPropertyViewModel : BaseViewModel
    {
        private GalririoItemPropertyModel _galririoItemProperty;
        public string Key => _galririoItemProperty.Key;
        public string Value => _galririoItemProperty.Value;
        public string Type => _galririoItemProperty.Type;

        public GalririoItemPropertyViewModel(GalririoItemPropertyModel galririoItemProperty)
        {
            _galririoItemProperty = galririoItemProperty;
        }
    }
}
