/*
 * Compares the version string given at construction with the text of a remote version file. It
 * either reports that the software is current or opens an UpdateForm for the remote version. The
 * download blocks the caller until it finishes, and any failure, from the network or elsewhere, is
 * shown as an error message box.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace evnevia.Commands.Projects
{
    internal class CheckUpdatesCommand : BaseCommand
    {
        public CheckUpdatesCommand(string version) 
        {
            Version = version;
        }

        public string Version { get; }

        public override void Execute(object parameter)
        {
            string currentVersion = Version;
            string versionUrl = "https://updates.example/files/pm_version.txt";

            try
            {
                string latestVersion = DownloadText(versionUrl);
                latestVersion = latestVersion.Trim();

                // The comparison is exact after trimming. Any difference, such as "1.2" against
                // "1.2.0", or a remote version that is older, opens the update form.
                if (string.Equals(currentVersion, latestVersion, StringComparison.Ordinal))
                {
                    System.Windows.Forms.MessageBox.Show(
                        "You are running the most up-to-date version of the software.",
                        "Version Check",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    return;
                }

                var dialog = new UpdateForm(latestVersion);
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Error while checking version:\n" + ex.Message,
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        private static string DownloadText(string url)
        {
            // SecurityProtocol is process-wide, so this also affects every later
            // ServicePointManager connection in the application.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // Task.Run runs the await on a thread-pool thread, so GetResult does not wait on the
            // UI context the continuation would need. GetResult rethrows the original exception
            // rather than an AggregateException, so ex.Message describes the HTTP error.
            return Task.Run(async () =>
            {
                using (var client = new HttpClient())
                {
                    return await client.GetStringAsync(url);
                }
            }).GetAwaiter().GetResult();
        }
    }
}
