using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using evnevia.Properties;

namespace evnevia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Nothing else is set up until the licence check passes, so a refused licence never opens
        /// a window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The licence is checked before anything else; when it refuses, its messages are
            // shown and the program ends.
            if (!new License.LimeLM().SoftwareCanBeUsed(out List<string> messages))
            {
                MessageBox.Show(string.Join(Environment.NewLine, messages), "GALRIRIO Project Manager");
                Shutdown();
                // Shutdown does not leave this method on its own, so the return stops a window
                // being built after it.
                return;
            }

            // The window builds its own view model; the last project opened, when its file is
            // still there, is opened again.
            string lastProjectPath = Settings.Default.LastOpenProjectPath;
            // File.Exists is false for a null or empty path, so an unset setting opens an empty
            // window.
            MainWindow mw = File.Exists(lastProjectPath) ? new MainWindow(lastProjectPath) : new MainWindow();
            mw.Show();
        }

    }
}
