// Stand-in for MaterialDesignColors (not served here): only the Hue the main window creates.
// Compiled into the program.
using System.Windows.Media;

namespace MaterialDesignColors
{
    public class Hue
    {
        public Hue(string name, Color color, Color foreground)
        {
        }
    }
}
