/*
 * Commands that add files and folders to the application's database through
 * GalririoApplicationContext, rename stored documents, and refresh the main window view model
 * afterwards. Files arrive either as a FileViewModel from elsewhere or from a multi-select
 * OpenFileDialog. In both cases the user picks a group in the DocumentGroup dialog, and documents
 * already stored are skipped. Folders are chosen in a CustomSelectFileDialog whose listings are
 * filled on demand by HandleContentRequest, GetFolderContent and ToEntry; paths pass through
 * GetNormalPath, and file icons are cached per extension. Renaming moves the file on disk first
 * and changes the database row only after the move succeeds.
 */
using evnevia.GUI;
using evnevia.Models;
using evnevia.SQLite;
using evnevia.ViewModels;
using evnevia.ViewModels.Files;
using CustomSelectFileDlg;
using CustomSelectFileDlg.EventArgs;
using DocumentFormat.OpenXml.Office2016.Excel;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace evnevia.Commands.Documents
{
    /// <summary>
    /// Stores one file, passed as a FileViewModel, as a quick-link Document unless a document with
    /// the same file path is already stored.
    /// </summary>
    class AddToQuickLinksCommand : BaseCommand
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        public AddToQuickLinksCommand(MainWindowViewModel mainWindowViewModel) {
            _mainWindowViewModel = mainWindowViewModel;
        }
        public override void Execute(object parameter)
        {
            if (parameter is FileViewModel fileViewModel)
            {
                if (fileViewModel is not null)
                {
                    // The group starts with an empty name. Whatever GroupName holds after the
                    // DocumentGroup dialog closes is stored, and the dialog's result in
                    // groupControl is not consulted.
                    Group group = new Group() { GroupName = string.Empty };
                    using (GalririoApplicationContext context = new GalririoApplicationContext())
                    {
                        context.EnsureCreated();

                        // Type keeps the leading dot and Name drops the extension: C:\P\A1.dwg
                        // gives Type ".dwg" and Name "A1".
                        Document document = new Document()
                        {
                            FilePath = fileViewModel.FilePath,
                            Type = System.IO.Path.GetExtension(fileViewModel.FilePath),
                            Name = System.IO.Path.GetFileNameWithoutExtension(fileViewModel.FilePath),
                        };
                        List<Document> docs = context.GetDocuments();
                        // Both tests must pass. Contains relies on Document's own equality, and
                        // the FilePath comparison also catches a stored row for the same file that
                        // compares unequal, so the group dialog appears only for a new file.
                        if (!docs.Contains(document) && !docs.Any(x => x.FilePath == document.FilePath))
                        {
                            bool? groupControl = new DocumentGroup(group).ShowDialog();
                            document.Group = group.GroupName;
                            context.AddDocuments(document);
                        }
                        // Runs whether or not a document was added, so the view is refreshed even
                        // for a duplicate.
                        _mainWindowViewModel.UpdateDocuments();
                    }
                }
            }

        }

        private static readonly IEnumerable<Entry> RootEntries = DriveInfo.GetDrives().Select(d => new Entry(d.Name));
    }

    /// <summary>
    /// Lets the user pick a folder in a folder-selector dialog, stores it as a Folder row unless
    /// that path is already stored, then refreshes the folder view.
    /// </summary>
    class AddFolderCommand : BaseCommand
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        /// <summary>
        /// The dialog is sent here when it asks for the content of a blank path; nothing in this
        /// class assigns it after initialisation.
        /// </summary>
        private string RootPath = string.Empty;
        public AddFolderCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }
        public override void Execute(object? parameter)
        {
            CustomSelectFileDialog dialog = new();
            dialog.Text = "Select folder...";

            dialog.EntryIconStyle = CustomSelectFileDlg.IconStyle.None;
            dialog.ButtonUpEnabled = ButtonUpEnabledWhen.EntryIsFolder;
            dialog.IsFolderSelector = true;

            // The top level of the dialog is the machine's drives, taken from the static
            // RootEntries below.
            dialog.RootEntries = RootEntries;

            string initialFolderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); // your initial folder
            dialog.CurrentPath = initialFolderName;

            // The dialog lists nothing by itself; every folder it opens is filled by
            // HandleContentRequest.
            dialog.ContentRequested += HandleContentRequest;

            var selectedPath = string.Empty;
            // Runs when the user confirms a path. A path that does not exist after normalising is
            // reported and marked invalid through e.IsValid, and selectedPath is assigned the
            // normalised form in both cases. GetNormalPath throws ArgumentException for a blank
            // path.
            dialog.PathSelected += (s, e) =>
            {
                if (!Directory.Exists(GetNormalPath(e.Path)))
                {
                    MessageBox.Show("Directory " + e.Path + " doesn't exists.");
                    e.IsValid = false;
                }

                selectedPath = GetNormalPath(e.Path);
            };

            var dialogReult = dialog.ShowDialog();
            // Only an OK result stores anything; selectedPath then holds the normalised form of
            // the last confirmed path.
            if(dialogReult == System.Windows.Forms.DialogResult.OK)
            {
                using (GalririoApplicationContext context = new GalririoApplicationContext())
                {
                    context.EnsureCreated();

                    // selectedPath already comes from GetFullPath inside GetNormalPath, so Name
                    // normally equals Path, for example both C:\Data\Plans.
                    Folder folder = new Folder()
                    {
                        Path = selectedPath,
                        Type = "Folder",
                        Name = System.IO.Path.GetFullPath(selectedPath)
                    };

                    context.EnsureFoldersTable();
                    List<Folder> folders = context.GetFolders();
                    // Exact, case-sensitive comparison on Path, so C:\Data and c:\data would each
                    // be stored.
                    if (!folders.Any(f => f.Path == folder.Path))
                    {
                        context.AddFolder(folder);
                    }
                   // Runs for every OK result, including when the folder was already stored.
                   _mainWindowViewModel.UpdateFolders();
                }
            }
            
            
        }

        /// <summary>
        /// Answers the dialog's request for the entries of e.Path. A blank path sends the dialog to
        /// RootPath instead of listing anything. A folder that is not found moves the dialog to its
        /// parent, taken from GetDirectoryName.
        /// </summary>
        private void HandleContentRequest(object? sender, ContentRequestedEventArgs e)
        {
            if (sender is CustomSelectFileDialog dialog)
            {
                if (string.IsNullOrWhiteSpace(e.Path))
                {
                    dialog.CurrentPath = RootPath;
                }
                else
                {
                    try
                    {
                        e.Entries = GetFolderContent(e.Path, e.RequestedEntryType, e.SelectedFilter);
                    }
                    catch (DirectoryNotFoundException)
                    {
                        dialog.CurrentPath = System.IO.Path.GetDirectoryName(e.Path);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the children of path as Entry objects by requested type: folders only, files
        /// matching the filter only, or, for any other value, the filtered files together with the
        /// folders, with Union also dropping repeated paths. A folder the process may not read
        /// yields an empty list instead of an error.
        /// </summary>
        private IEnumerable<Entry> GetFolderContent(string path, RequestedEntryType requestedEntryType, string filter)
        {
            path = GetNormalPath(path);

            try
            {
                switch (requestedEntryType)
                {
                    case RequestedEntryType.Folders:
                        return Directory.EnumerateDirectories(path).Select(ToEntry);
                    case RequestedEntryType.Files:
                        return EnumerateFiles(path, filter).Select(ToEntry);
                    default:
                        return EnumerateFiles(path, filter).Union(Directory.EnumerateDirectories(path)).Select(ToEntry);
                }
            }
            catch (UnauthorizedAccessException)
            {
                return Enumerable.Empty<Entry>();
            }
        }

        /// <summary>
        /// Rebuilds a dialog path as a full Windows path. Backslashes and colons both count as
        /// separators, and the first segment is always taken as the drive. Example: C:\Users\me
        /// becomes C:Users:me, splits into C, Users and me, and is recombined as C:\Users\me; C:\
        /// alone splits into just C and becomes C:\. Blank input, or input made only of separators,
        /// throws ArgumentException.
        /// </summary>
        private string GetNormalPath(string input)
        {
            input = input.Replace("\\", ":");
            if (string.IsNullOrWhiteSpace(input))
                throw new ArgumentException("Input string cannot be null or empty", nameof(input));

            // Split and filter out empty entries right away
            var parts = input.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 1)
                throw new ArgumentException("Invalid path format. Must contain at least one ':'", nameof(input));

            // Build the root (drive) from the first part.
            var drive = parts[0].Trim();
            if (!drive.EndsWith("\\"))
                drive += ":\\";

            // Combine the drive with the rest of the path parts.
            var combinedPath = System.IO.Path.Combine(drive, System.IO.Path.Combine(parts.Skip(1).ToArray()));
            return System.IO.Path.GetFullPath(combinedPath);
        }

        /// <summary>
        /// Lists the files matching the filter's patterns, or all files when
        /// GetExtensionsFromFilter yields no patterns, as with a null filter or one without
        /// parentheses.
        /// </summary>
        private static IEnumerable<string> EnumerateFiles(string path, string filter)
        {
            IEnumerable<string> extensions = GetExtensionsFromFilter(filter);
            if (extensions is null || !extensions.Any())
            {
                return Directory.EnumerateFiles(path);
            }

            // Each pattern is enumerated on its own, and Distinct drops files that match more than
            // one, such as "*.dwg;*.DWG". ToList reads the folder here, inside the caller's try.
            return extensions.SelectMany(e => Directory.EnumerateFiles(path, e)).Distinct().ToList();
        }

        /// <summary>
        /// Turns a listed path into a dialog entry, choosing folder or file from its file-system
        /// attributes.
        /// </summary>
        private Entry ToEntry(string path)
        {
            FileAttributes attribute = File.GetAttributes(path);
            FileInfo fi = new FileInfo(path);

            if (attribute.HasFlag(FileAttributes.Directory))
            {
                // Paths of three characters or fewer, such as the drive root C:\, keep the whole
                // path as their name, because GetFileName gives nothing for a root.
                return new Entry(path.Length > 3 ? System.IO.Path.GetFileName(path) : path)
                {
                    Size = null,
                    DateModified = fi.LastWriteTimeUtc,
                    MimeType = "File folder",
                    Type = EntryType.Folder
                };
            }

            // Files get a size in bytes and an icon from GetIcon; the folder branch above sets no
            // size and no icon.
            return new Entry(System.IO.Path.GetFileName(path))
            {
                Icon = GetIcon(path),
                Size = fi.Length,
                DateModified = fi.LastWriteTimeUtc,
                Type = EntryType.File
            };
        }
        /// <summary>
        /// Shared by all instances and threads and keyed by the extension exactly as GetExtension
        /// returns it, so .dwg and .DWG are cached separately.
        /// </summary>
        private static readonly ConcurrentDictionary<string, System.Drawing.Bitmap> IconCache = new();
        /// <summary>
        /// DriveInfo.GetDrives runs once, when the class is initialised, so the drive list stays
        /// fixed for the process; the Select is lazy, so each enumeration builds new Entry objects
        /// from that same array.
        /// </summary>
        private static readonly IEnumerable<Entry> RootEntries = DriveInfo.GetDrives().Select(d => new Entry(d.Name));
        /// <summary>
        /// The first file seen with a given extension decides the icon for every later file with
        /// that extension. A null from ExtractAssociatedIcon is cached too, and if two threads
        /// race, TryAdd keeps whichever value arrived first.
        /// </summary>
        public static Bitmap GetIcon(string file)
        {
            var ext = System.IO.Path.GetExtension(file);

            if (IconCache.TryGetValue(ext, out var existingIcon))
            {
                return existingIcon;
            }

            Bitmap bitmap = System.Drawing.Icon.ExtractAssociatedIcon(file)?.ToBitmap();
            IconCache.TryAdd(ext, bitmap);

            return bitmap;
        }
        /// <summary>
        /// Reads the patterns between the last '(' and the last ')' of a filter: Drawings (*.dwg;
        /// *.dxf) gives *.dwg and *.dxf after trimming. Returns null when the filter is null, has
        /// no '(', ends with '(', or has no ')'.
        /// </summary>
        private static IEnumerable<string> GetExtensionsFromFilter(string filter)
        {
            if (filter == null)
            {
                return null;
            }

            int lastOpenBraceIndex = filter.LastIndexOf('(');
            if (lastOpenBraceIndex == -1 || lastOpenBraceIndex == filter.Length - 1)
            {
                return null;
            }

            int lastCloseBraceIndex = filter.LastIndexOf(')');
            if (lastCloseBraceIndex == -1)
            {
                return null;
            }

            string innerText = filter.Substring(lastOpenBraceIndex + 1, lastCloseBraceIndex - lastOpenBraceIndex - 1);
            return innerText.Split(';').Select(e => e.Trim());
        }
    }

    /// <summary>
    /// Renames a stored document both on disk and in the database, keeping its folder and
    /// extension.
    /// </summary>
    class RenameDocumentFromProjectCommand : BaseCommand
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        public RenameDocumentFromProjectCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }
        public override void Execute(object parameter)
        {
            if (parameter is DocumentNodeViewModel node && node.IsDocument)
            {
                // The dialog starts with the name without its extension; the extension is taken
                // from node.Path below and added back.
                GetText GetText = new GetText(Path.GetFileNameWithoutExtension(node.Name));
                if (GetText.ShowDialog() == true)
                {
                    string newName = GetText.GetNewName();
                    if (newName != node.Name)
                    {
                        using (GalririoApplicationContext context = new GalririoApplicationContext())
                        {
                            string directory = Path.GetDirectoryName(node.Path);
                            string extension = Path.GetExtension(node.Path);
                            // Example: node.Path C:\P\A1.dwg and new name B2 give C:\P\B2.dwg.
                            string newPath = Path.Combine(directory, newName + extension);

                            // The file is moved first. If File.Move throws, for instance because
                            // the target exists or the file is in use, the message is shown and
                            // the database is left unchanged.
                            try
                            {
                                File.Move(node.Path, newPath);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                                return;
                            }

                            // Reached only after a successful move, so the stored name and path
                            // follow the file's new location.
                            context.RenameDocument(node.Id, newName);
                            context.UpdateFilePath(node.Id, newPath);

                            _mainWindowViewModel.UpdateDocuments();
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Adds several files chosen in an OpenFileDialog as quick-link documents, all placed in one
    /// group chosen before the loop.
    /// </summary>
    class AddQuickLinkCommand : BaseCommand
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        public AddQuickLinkCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }

        public override void Execute(object? parameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                Group group = new Group() { GroupName = string.Empty };
                // Shown once for the whole selection, before the context is opened. Its result is
                // not consulted, and GroupName is read as it stands afterwards.
                bool? groupControl = new DocumentGroup(group).ShowDialog();
                using (GalririoApplicationContext context = new GalririoApplicationContext())
                {
                    context.EnsureCreated();

                    foreach (string selectedFile in openFileDialog.FileNames)
                    {
                        Document document = new Document()
                        {
                            FilePath = selectedFile,
                            Type = System.IO.Path.GetExtension(selectedFile),
                            Name = System.IO.Path.GetFileNameWithoutExtension(selectedFile),
                            Group = group.GroupName,
                        };
                        // The document list is fetched again for each file. The only duplicate
                        // test here is Document's own equality through Contains; unlike
                        // AddToQuickLinksCommand, there is no separate FilePath comparison.
                        List<Document> docs = context.GetDocuments();
                        if (!docs.Contains(document))
                        {
                            context.AddDocuments(document);
                        }
                    }
                    // One refresh after the whole selection has been processed.
                    _mainWindowViewModel.UpdateDocuments();
                }
            }
        }
    }
}
