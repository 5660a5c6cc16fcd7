/*
 * Copies an additional component's model and quantity into settable properties for display; DWG is
 * not set here and starts null.
 */
using galririo_engine.Models.FloorPlans;

namespace evnevia.ViewModels.FloorPlans
{
    public class AdditionalComponentViewModel: BaseViewModel
    {
        private readonly AdditionalComponent _ac;

        public string Model { get; set; }
        public int Quantity { get; set; }
        public string DWG { get; set; }

        public AdditionalComponentViewModel(AdditionalComponent ac) 
        {
            _ac = ac;
            Model = ac.Model;
            Quantity = ac.Quantity;
        }
    }
}
