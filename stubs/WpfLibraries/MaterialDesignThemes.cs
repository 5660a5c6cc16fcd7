// Stand-in for MaterialDesignThemes.Wpf (not served here): only the Card the main window creates.
// Compiled into the program.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class Card : ContentControl
    {
    }
}
