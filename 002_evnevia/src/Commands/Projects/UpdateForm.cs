using System.Windows.Forms;

namespace evnevia.Commands.Projects
{
    /// <summary>
    /// Tells the user that another version of the program is published.
    /// </summary>
    internal class UpdateForm : Form
    {
        public UpdateForm(string latestVersion)
        {
            Text = "Version Check";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            layout.Controls.Add(new Label { Text = "A new version of the software is available: " + latestVersion, AutoSize = true });
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            layout.Controls.Add(okButton);
            Controls.Add(layout);
            AcceptButton = okButton;
        }
    }
}
