using evnevia.ViewModels;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.Files;

namespace evnevia.Views
{
    public partial class SyncAttributesWindowView
    {
    }
}
