using evnevia.ViewModels;
using evnevia.ViewModels.Files;
using System.Diagnostics;
using System.Windows;

namespace evnevia.Commands.Documents
{
    /// <summary>
    /// Opens the drawing of the given document node or file with the program the system has for
    /// it, the CAD program for a .dwg.
    /// </summary>
    class OpenDocumentInCadCommand : BaseCommand
    {
        public override void Execute(object parameter)
        {
            string path = null;
            if (parameter is DocumentNodeViewModel node && node.IsDocument)
                path = node.Path;
            else if (parameter is FileViewModel file)
                path = file.FilePath;

            if (string.IsNullOrEmpty(path))
                return;

            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
