/*
 * Fills and returns conduit and route lists read from a CAD drawing. The two Update methods clear
 * the bound Conduits and Routes collections and refill them, either from the drawing of the node
 * selected in the main window or from a given file path. The Get methods build new lists and leave
 * the bound collections untouched. The parameterless constructor leaves _mvm null unless it is
 * assigned later, and the parameterless UpdateFloorPlans reads it.
 */
using galririo_engine.CadInteraction;
using galririo_engine.Models.EquipmentList;
using galririo_engine.Models.FloorPlans;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace evnevia.ViewModels.FloorPlans
{
    public class FloorPlansPageViewModel : BaseViewModel
    {
        public MainWindowViewModel _mvm;
        public ObservableCollection<ConduitViewModel> Conduits { get; set; }
        public ObservableCollection<RouteViewModel> Routes { get; set; }

        public FloorPlansPageViewModel()
        {
            Routes = new ObservableCollection<RouteViewModel>();
            Conduits = new ObservableCollection<ConduitViewModel>();
        }

        public FloorPlansPageViewModel(MainWindowViewModel mvm) 
        {
            Routes = new ObservableCollection<RouteViewModel>();
            Conduits = new ObservableCollection<ConduitViewModel>();
            _mvm = mvm;
        }

        public void UpdateFloorPlans()
        {
            // Clearing comes before the selection lookup, so when nothing is selected the page
            // ends up empty instead of showing the previous drawing.
            Routes.Clear();
            Conduits.Clear();

            var currentSelectedItem = _mvm.FindSelectedNode(_mvm.DocumentNodes.ToList());
            if (currentSelectedItem != null)
            {
                // Both reads finish before any item is added, so a read that throws leaves both
                // collections empty.
                var conduits = galririo_engine.CadInteraction.GetConduits.GetCableConduits(currentSelectedItem.Path);
                var routes = galririo_engine.CadInteraction.GetRoutes.GetCableRoutes(currentSelectedItem.Path);

                foreach (var conduit in conduits)
                {
                    Conduits.Add(new ConduitViewModel(conduit));
                }

                foreach (var route in routes)
                {
                    Routes.Add(new RouteViewModel(route));
                }
            }
        }

        /// <summary>
        /// Same refill as above, but for an explicit path and without a selection lookup.
        /// </summary>
        public void UpdateFloorPlans(string filePath)
        {
            Routes.Clear();
            Conduits.Clear();

            var conduits = galririo_engine.CadInteraction.GetConduits.GetCableConduits(filePath);
            var routes = galririo_engine.CadInteraction.GetRoutes.GetCableRoutes(filePath);

            foreach (var conduit in conduits)
            {
                Conduits.Add(new ConduitViewModel(conduit));
            }

            foreach (var route in routes)
            {
                Routes.Add(new RouteViewModel(route));
            }
        }

        public List<RouteViewModel> GetRoutes(string filePath)
        {
            return galririo_engine.CadInteraction.GetRoutes.GetCableRoutes(filePath).Select(x => new RouteViewModel(x)).ToList();
        }

        public List<ConduitViewModel> GetConduits(string filePath)
        {
            return galririo_engine.CadInteraction.GetConduits.GetCableConduits(filePath).Select(x=>new ConduitViewModel(x)).ToList();
        }

        /// <summary>
        /// Each call reads the drawing again and returns a new list; no collection on this page
        /// holds the result.
        /// </summary>
        public List<AdditionalComponentViewModel> GetAdditionalComponents(string filePath)
        {
            return GetComponents.GetAdditionalComponents(filePath).Select(x=>new AdditionalComponentViewModel(x)).ToList();
        }
    }
}
