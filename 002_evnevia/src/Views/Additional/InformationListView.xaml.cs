/*
 * Dialog window that shows a message above a list of strings and closes on a button click.
 */
using System.Collections.Generic;
using System.Windows;

namespace evnevia.Views.Additional
{
    /// <summary>
    /// Interaction logic for InformationListView.xaml
    /// </summary>
    public partial class InformationListView : Window
    {
        public List<string> FileList { get; set; }
        public InformationListView()
        {
            InitializeComponent();
        }

        public InformationListView(string message, List<string> items)
        {
            InitializeComponent();
            InformationLabel.Content = message;
            FileList = items;
            // DataContext is set to the window itself so XAML bindings can read FileList; the
            // parameterless constructor does not set it.
            DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
