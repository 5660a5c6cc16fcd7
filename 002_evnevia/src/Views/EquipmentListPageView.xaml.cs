using evnevia.ViewModels.EquipmentList;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace evnevia.Views
{
    public partial class EquipmentListPageView : Page
    {
        /// <summary>
        /// Loads the page's XAML; the grid's click is handed to the view model's command below.
        /// </summary>
        public EquipmentListPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A click in the grid has already selected its row, so the command shows that row.
        /// </summary>
        private void DevicesGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (DataContext as EquipmentListPageViewModel)?.LeftMouseUpCommand.Execute(null);
        }
    }
}
