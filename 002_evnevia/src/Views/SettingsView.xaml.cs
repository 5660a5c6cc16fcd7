using System.Windows;

namespace evnevia.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : Window
    {
        /// <summary>
        /// Only builds the window; the block width text box is declared in the XAML.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
