/*
 * Code-behind for a WPF page that only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace evnevia.Views
{
    public partial class ClashesPageView : Page
    {
        public ClashesPageView()
        {
            InitializeComponent();
        }
    }
}
