// Stand-in for the CustomSelectFileDlg folder dialog (not served here): a small WinForms dialog
// with the members the program calls. It lists the folders that its ContentRequested handler
// gives for the current path (the root entries at the top), lets the user open one or go up,
// and on OK raises PathSelected, staying open while the handler marks the path invalid.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CustomSelectFileDlg.EventArgs;

namespace CustomSelectFileDlg
{
    public enum IconStyle { None }

    public enum ButtonUpEnabledWhen { EntryIsFolder }

    public enum EntryType { Folder, File }

    public enum RequestedEntryType { Files, Folders, FilesAndFolders }

    public class Entry
    {
        public Entry(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public long? Size { get; set; }
        public DateTime? DateModified { get; set; }
        public string MimeType { get; set; }
        public EntryType Type { get; set; }
        public Bitmap Icon { get; set; }
    }

    public class CustomSelectFileDialog
    {
        public string Text { get; set; }
        public IconStyle EntryIconStyle { get; set; }
        public ButtonUpEnabledWhen ButtonUpEnabled { get; set; }
        public bool IsFolderSelector { get; set; }
        public IEnumerable<Entry> RootEntries { get; set; } = Enumerable.Empty<Entry>();
        public string CurrentPath { get; set; }

        public event EventHandler<ContentRequestedEventArgs> ContentRequested;
        public event EventHandler<PathSelectedEventArgs> PathSelected;

        /// <summary>
        /// Asks the handler for the current path's entries. The handler may move the dialog to
        /// another path by setting CurrentPath, which is then asked for once more.
        /// </summary>
        private List<Entry> Content()
        {
            for (var attempt = 0; attempt < 2; attempt++)
            {
                var path = CurrentPath;
                if (string.IsNullOrEmpty(path)) return RootEntries.ToList();
                var args = new ContentRequestedEventArgs(path, IsFolderSelector ? RequestedEntryType.Folders : RequestedEntryType.FilesAndFolders);
                ContentRequested?.Invoke(this, args);
                if (CurrentPath == path) return (args.Entries ?? Enumerable.Empty<Entry>()).ToList();
            }
            return RootEntries.ToList();
        }

        private static string Combine(string folder, string name) =>
            string.IsNullOrEmpty(folder) ? name : System.IO.Path.Combine(folder, name);

        public DialogResult ShowDialog()
        {
            using (var form = new Form { Text = Text, Width = 480, Height = 420, StartPosition = FormStartPosition.CenterScreen })
            {
                var pathBox = new TextBox { Dock = DockStyle.Top, ReadOnly = true };
                var list = new ListBox { Dock = DockStyle.Fill, DisplayMember = nameof(Entry.Name) };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK" };
                var up = new Button { Text = "Up" };
                buttons.Controls.AddRange(new Control[] { cancel, ok, up });
                form.Controls.AddRange(new Control[] { list, pathBox, buttons });
                form.CancelButton = cancel;

                void Show()
                {
                    list.DataSource = Content();
                    pathBox.Text = CurrentPath;
                    up.Enabled = !string.IsNullOrEmpty(CurrentPath);
                }

                list.DoubleClick += (s, e) =>
                {
                    if (!(list.SelectedItem is Entry entry) || entry.Type != EntryType.Folder) return;
                    CurrentPath = Combine(CurrentPath, entry.Name);
                    Show();
                };
                up.Click += (s, e) =>
                {
                    CurrentPath = System.IO.Path.GetDirectoryName(CurrentPath) ?? string.Empty;
                    Show();
                };
                ok.Click += (s, e) =>
                {
                    var path = list.SelectedItem is Entry entry ? Combine(CurrentPath, entry.Name) : CurrentPath;
                    if (string.IsNullOrEmpty(path)) return;
                    var args = new PathSelectedEventArgs(path);
                    PathSelected?.Invoke(this, args);
                    if (args.IsValid) form.DialogResult = DialogResult.OK;
                };

                Show();
                return form.ShowDialog();
            }
        }
    }
}

namespace CustomSelectFileDlg.EventArgs
{
    public class ContentRequestedEventArgs : System.EventArgs
    {
        public ContentRequestedEventArgs(string path, RequestedEntryType requestedEntryType)
        {
            Path = path;
            RequestedEntryType = requestedEntryType;
        }

        public string Path { get; }
        public RequestedEntryType RequestedEntryType { get; }
        public string SelectedFilter { get; }
        public IEnumerable<Entry> Entries { get; set; }
    }

    public class PathSelectedEventArgs : System.EventArgs
    {
        public PathSelectedEventArgs(string path)
        {
            Path = path;
        }

        public string Path { get; }
        public bool IsValid { get; set; } = true;
    }
}
