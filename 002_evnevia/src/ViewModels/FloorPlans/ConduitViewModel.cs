/*
 * Holds a conduit's model and length as settable strings, either copied from a conduit model or
 * given directly. Only the first constructor keeps the wrapped conduit, and no constructor sets
 * DWG.
 */
using galririo_engine.Models.EquipmentList;
using galririo_engine.Models.FloorPlans;

namespace evnevia.ViewModels.FloorPlans
{
    public class ConduitViewModel: BaseViewModel
    {
        private readonly Conduit _ct;
        public string Model { get; set; }
        public string Length { get; set; }
        public string DWG { get; set; }

        public ConduitViewModel(Conduit ct) 
        {
            _ct = ct;
            Model = ct.Model;
            Length = ct.Length;
        }

        public ConduitViewModel(string Model, string Length) 
        {
            this.Model = Model;
            this.Length = Length;
        }

        public ConduitViewModel() { }
    }
}
