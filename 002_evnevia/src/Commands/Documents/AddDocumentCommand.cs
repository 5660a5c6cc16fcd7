/*
 * Lets the user pick one or more files and stores each as a Document through a
 * GalririoApplicationContext, skipping any the context's current document list already contains;
 * the main window view model then refreshes its documents.
 */
using evnevia.Models;
using evnevia.SQLite;
using evnevia.ViewModels;
using Microsoft.Win32;
using System.IO;

namespace evnevia.Commands.Documents
{
    internal class AddDocumentCommand : BaseCommand
    {
        #region Private Variables
        private MainWindowViewModel _mainWindowViewModel;
        #endregion

        public AddDocumentCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }
        public override void Execute(object parameter)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Multiselect = true
            };
            // ShowDialog returns a nullable bool, and GetValueOrDefault turns cancel (false) or
            // null into false, so nothing is written.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                using(GalririoApplicationContext context = new GalririoApplicationContext())
                {
                    context.EnsureCreated();
                    foreach (var item in dialog.FileNames)
                    {
                        // For "C:\docs\report.pdf", Type becomes ".pdf" with its leading dot and
                        // Name becomes "report".
                        Document d = new Document
                        {
                            FilePath = item,
                            Type = Path.GetExtension(item),
                            Name = Path.GetFileNameWithoutExtension(item)
                        };
                        var docuemnts = context.GetDocuments();
                        if (!docuemnts.Contains(d))
                        {

                            context.AddDocuments(d);
                        }
                    }
                    // Runs once, after the whole selection is handled.
                    _mainWindowViewModel.UpdateDocuments();
                }
            }
        }
    }
}
