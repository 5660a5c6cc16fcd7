/*
 * Holds one clash result as a single settable text description.
 */
namespace evnevia.ViewModels.Clashes
{
    public class ClashViewModel : BaseViewModel
    {
        public string Description { get; set; }
    }
}
