/*
 * Lets the user pick an existing .sqlite3 project attributes database and records its path in the
 * current project's database. The path is upserted into the Settings table under
 * ProjectAttributeFilePath. It is then copied onto the main window and settings view models so
 * both show the new file. Cancelling the dialog changes nothing.
 */
using evnevia.Views;
using evnevia.ViewModels;
using evnevia.ViewModels.Settings;
using Microsoft.Win32;
using System;
using System.Windows;

using System.Data.SQLite;

namespace evnevia.Commands.ProjectAttributes
{
    internal class ChangeProjectAttributesDatabaseCommand : BaseCommand
    {
        private MainWindowViewModel _mainWindowViewModel;
        private SettingsViewModel _svm;
        public ChangeProjectAttributesDatabaseCommand(SettingsViewModel svm, MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
            _svm = svm;
        }
        public override void Execute(object parameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = "Choose a Project Attributes database",
                Filter = "Project Attributes database (*.sqlite3)|*.sqlite3",
                CheckFileExists = true,
                CheckPathExists = true
            };
            

            if (openFileDialog.ShowDialog() == true)
            {
                // A missing project path or a failed write is shown as a message.
                try
                {
                    // The connection goes to the project file at FilePath, not to the chosen
                    // database; the chosen file is only stored as a path.
                    using (var conn = new SQLiteConnection($"Data Source={_mainWindowViewModel.FilePath};Version=3;"))
                    {
                        conn.Open();

                        // SQLite accepts ON CONFLICT(Name) only when Name has a primary key or
                        // unique constraint. Otherwise the statement fails and its error reaches
                        // the message box below.
                        string insertSql = @"INSERT INTO Settings (Name, Value) VALUES (@Name, @Value) ON CONFLICT(Name) DO UPDATE SET Value = excluded.Value;";
                        using (var cmd = new SQLiteCommand(insertSql, conn))
                        {
                            cmd.Parameters.AddWithValue("@Name", "ProjectAttributeFilePath");
                            cmd.Parameters.AddWithValue("@Value", openFileDialog.FileName ?? "");

                            cmd.ExecuteNonQuery();
                            // The view models are updated only after ExecuteNonQuery returns, so a
                            // failed write leaves them showing the old path.
                            _mainWindowViewModel.CurrentProjectAttributesFile = openFileDialog.FileName;
                            _svm.PathToProjectAttributes = openFileDialog.FileName;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
