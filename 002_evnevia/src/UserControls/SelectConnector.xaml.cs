using System.Windows.Controls;
using System.Windows.Media;

namespace evnevia.UserControls
{
    /// <summary>
    /// One radio button per connector of a device. A connector that a cable already uses is shown
    /// in red, and can still be chosen.
    /// </summary>
    public partial class SelectConnector : UserControl
    {
        public SelectConnector(bool connectorInUse)
        {
            InitializeComponent();
            if (connectorInUse)
            {
                SelectConnectorRBTN.Background = Brushes.Red;
                SelectConnectorRBTN.ToolTip = "Already used by a cable";
            }
        }
    }
}
