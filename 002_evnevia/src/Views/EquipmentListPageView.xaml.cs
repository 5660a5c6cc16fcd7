using System.Windows;
using System.Windows.Controls;

namespace evnevia.Views
{
    public partial class EquipmentListPageView : Page
    {
        /// <summary>
        /// Code-behind only loads the page's XAML; no logic lives here.
        /// </summary>
        public EquipmentListPageView()
        {
            InitializeComponent();
        }
    }
}
