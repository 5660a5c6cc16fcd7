/*
 * User control whose code only loads its XAML-defined layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace evnevia.UserControls
{
    /// <summary>
    /// Логика взаимодействия для PropertiesDictionary.xaml
    /// </summary>
    public partial class PropertiesDictionary : UserControl
    {
        public PropertiesDictionary()
        {
            InitializeComponent();
        }
    }
}
