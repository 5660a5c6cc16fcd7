/*
 * Window code-behind whose constructor takes an item view model and loads the XAML markup.
 */
using evnevia.ViewModels.EquipmentList;
using System.Windows;

namespace evnevia.Views
{
    public partial class GalririoItemProperties : Window
    {
        public GalririoItemProperties(GalririoItemViewModel item)
        {
            InitializeComponent();
        }
    }
}
