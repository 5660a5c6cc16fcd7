/*
 * Opens the help file stored beside the executing assembly. It tries Process.Start with the bare
 * path first and, if that throws, tries again with shell execution switched on.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
namespace evnevia.Commands.Projects
{
    internal class OpenUserManualCommand : BaseCommand
    {
        public override void Execute(object parameter)
        {
            try
            {
                string exeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string chmPath = Path.Combine(exeDirectory, "GALRIRIO and MotorIO Manual.chm");

                Process.Start(chmPath);
            }
            catch (System.Exception)
            {
                try
                {
                    string exeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string chmPath = Path.Combine(exeDirectory, "GALRIRIO and MotorIO Manual.chm");

                    // With UseShellExecute true, the system opens the .chm file in its associated
                    // viewer instead of starting it as a program. This is needed on runtimes where
                    // the default is false.
                    ProcessStartInfo startInfo = new ProcessStartInfo(chmPath)
                    {
                        UseShellExecute = true
                    };

                    Process.Start(startInfo);
                }
                catch (System.Exception ex)
                {
                    // The error is shown only when both attempts fail, for example when the help
                    // file is not beside the assembly.
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
