using System.Windows;

namespace evnevia.GUI
{
    /// <summary>
    /// Asks for a new name, starting from the given text. ShowDialog gives true when the user
    /// confirms with OK.
    /// </summary>
    public partial class GetText : Window
    {
        public GetText(string text)
        {
            InitializeComponent();
            NameTextBox.Text = text;
        }

        public string GetNewName()
        {
            return NameTextBox.Text.Trim();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
