/*
 * Edits a Group's name in a dialog: the stored name is split on backslashes and shown as a comma
 * list, and the button click joins the list back with backslashes.
 */
using evnevia.Models;
using System;
using System.Linq;
using System.Windows;

namespace evnevia.GUI
{
    /// <summary>
    /// Логика взаимодействия для DocumentGroup.xaml
    /// </summary>
    public partial class DocumentGroup : Window
    {
        private Group _group;

        public DocumentGroup()
        {
            InitializeComponent();
        }
        public DocumentGroup(Group group)
        {
            InitializeComponent();
            _group = group;

            GroupTextBox.Text = String.Join(", ", group.GroupName
                .Split('\\')
                .Select(g => g.Trim())
                .Where(g => !string.IsNullOrEmpty(g)));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Example: "A, , B " becomes "A\B", because blank entries are dropped. _group is set
            // only by the constructor that takes a Group.
            _group.GroupName = String.Join("\\", GroupTextBox.Text
                .Split(',')
                .Select(g => g.Trim())
                .Where(g => !string.IsNullOrEmpty(g)));
            Close();
        }
    }
}
