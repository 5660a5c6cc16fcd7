/*
 * Exposes a route's model and length for display, reading both from the wrapped route on every
 * access.
 */
using galririo_engine.Models.FloorPlans;

namespace evnevia.ViewModels.FloorPlans
{
    public class RouteViewModel: BaseViewModel
    {
        private readonly Route _rt;

        public string Model => _rt.Model;
        public string Length => _rt.Length;

        public RouteViewModel(Route rt)
        {
            _rt = rt;
        }
    }
}
