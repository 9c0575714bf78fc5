/*
 * Tracks one TextControl's document: its file name, whether it has unsaved changes, and a
 * most-recent-first list of the files opened and saved. Any Changed event from the control marks
 * the document dirty. New, a successful Open and a completed SaveAs clear that state again, set
 * the file name and raise DocumentFileChanged. Dialogs appear only for choosing a file, and load
 * errors go to ShowMessageBox listeners. The two property setters raise their named event and
 * PropertyChanged only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using CustomTxTextControl.TxControl.FileHandling;
using TXTextControl;
using TXTextControl.WPF;

namespace TX_Text_Control_Words.FileHandling
{
    /// <summary>
    /// Opens, saves and tracks the document of one TextControl: its file name, its dirty state and the
    /// recent-file list. Raises its events instead of showing UI itself.
    /// </summary>
    public class FileHandler : INotifyPropertyChanged
    {
        private readonly TextControl textControl;
        private bool isDocumentDirty;
        private string documentFileName;

        public FileHandler(TextControl textControl)
        {
            this.textControl = textControl;
            // Every edit sets the flag; because the setter ignores equal values, listeners hear
            // only the first edit after a load or save.
            textControl.Changed += (s, e) => IsDocumentDirty = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ShowMessageBoxEventArgs> ShowMessageBox;
        public event EventHandler DocumentDirtyChanged;
        public event EventHandler DocumentFileNameChanged;
        public event EventHandler RecentFileListChanged;
        public event EventHandler<UserInputRequestedEventArgs> UserInputRequested;
        public event EventHandler<DocumentFileChangedEventArgs> DocumentFileChanged;

        /// <summary>
        /// The cap for RecentFiles; AddRecentFile trims the list down to it.
        /// </summary>
        public int MaxRecentFiles { get; set; } = 5;
        public List<string> RecentFiles { get; } = new List<string>();

        public bool IsDocumentDirty
        {
            get => isDocumentDirty;
            set
            {
                if (isDocumentDirty == value) return;
                isDocumentDirty = value;
                DocumentDirtyChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(IsDocumentDirty));
                // CanSave mirrors the flag, so its bindings are refreshed together with it.
                OnPropertyChanged(nameof(CanSave));
            }
        }

        /// <summary>True while there are unsaved changes.</summary>
        public bool CanSave => IsDocumentDirty;

        public string DocumentFileName
        {
            get => documentFileName;
            // Only New, Open and SaveAs set the name, each after its content step has run without
            // throwing.
            private set
            {
                if (documentFileName == value) return;
                documentFileName = value;
                DocumentFileNameChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(DocumentFileName));
            }
        }

        /// <summary>Empties the document; it has no file name until it is saved.</summary>
        public void New()
        {
            // The empty document ends up unnamed and clean; the event carries null, which
            // DocumentFileChangedEventArgs reports as IsEmpty.
            textControl.ResetContents();
            DocumentFileName = null;
            IsDocumentDirty = false;
            DocumentFileChanged?.Invoke(this, new DocumentFileChangedEventArgs(null));
        }

        /// <summary>
        /// Opens fileName, or asks for a file when it is null. With verifyReadPermission a file that can't be read
        /// is reported through ShowMessageBox instead of throwing.
        /// </summary>
        public bool Open(string fileName = null, bool verifyReadPermission = true)
        {
            if (fileName == null)
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();
                // A dialog that is cancelled or closed (false or null) returns false with nothing
                // changed.
                if (dialog.ShowDialog() != true) return false;
                fileName = dialog.FileName;
            }
            // With verifyReadPermission false the exception filter fails, so the load error
            // reaches the caller unchanged.
            try
            {
                textControl.Load(fileName, StreamType.All);
            }
            catch (Exception ex) when (verifyReadPermission)
            {
                // The message goes to the listeners; with none subscribed, the failure shows only
                // in the false result.
                ShowMessageBox?.Invoke(this, new ShowMessageBoxEventArgs(ex.Message, MessageBoxButton.OK, MessageBoxIcon.Error));
                return false;
            }
            // The state is updated only after a successful load, so a failed open keeps the
            // previous name and dirty flag.
            DocumentFileName = fileName;
            IsDocumentDirty = false;
            AddRecentFile(fileName);
            DocumentFileChanged?.Invoke(this, new DocumentFileChangedEventArgs(fileName));
            return true;
        }

        /// <summary>Saves to the current file, or asks for one when the document has none.</summary>
        public bool Save() => DocumentFileName == null ? SaveAs() : SaveAs(DocumentFileName, StreamType.InternalUnicodeFormat);

        /// <summary>Saves to fileName, or asks for a file when it is null.</summary>
        public bool SaveAs(string fileName = null, StreamType streamType = StreamType.InternalUnicodeFormat)
        {
            if (fileName == null)
            {
                // The dialog proposes the current file's name without its folder, or an empty name
                // when there is no file.
                var dialog = new Microsoft.Win32.SaveFileDialog { FileName = Path.GetFileName(DocumentFileName ?? string.Empty) };
                if (dialog.ShowDialog() != true) return false;
                fileName = dialog.FileName;
            }
            // Save errors are not caught here; they reach the caller before any state has changed.
            textControl.Save(fileName, streamType);
            DocumentFileName = fileName;
            IsDocumentDirty = false;
            AddRecentFile(fileName);
            DocumentFileChanged?.Invoke(this, new DocumentFileChangedEventArgs(fileName));
            return true;
        }

        private void AddRecentFile(string fileName)
        {
            // Removing first moves an existing entry to the front instead of duplicating it.
            // Example with a cap of 5 and the list [a, b, c, d, e]: saving f gives [f, a, b, c,
            // d], and reopening c gives [c, a, b, d, e].
            RecentFiles.Remove(fileName);
            RecentFiles.Insert(0, fileName);
            if (RecentFiles.Count > MaxRecentFiles) RecentFiles.RemoveRange(MaxRecentFiles, RecentFiles.Count - MaxRecentFiles);
            RecentFileListChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public class ShowMessageBoxEventArgs : EventArgs
    {
        public ShowMessageBoxEventArgs(string text, MessageBoxButton buttons, MessageBoxIcon icon)
        {
            Text = text;
            Buttons = buttons;
            Icon = icon;
        }

        public string Text { get; }
        public MessageBoxButton Buttons { get; }
        public MessageBoxIcon Icon { get; }
        /// <summary>
        /// Settable by a listener; it starts as OK.
        /// </summary>
        public DialogResult Result { get; set; } = DialogResult.OK;
    }

    public class UserInputRequestedEventArgs : EventArgs
    {
        public UserInputRequestReason Reason { get; set; }
        public string UserInput { get; set; }
    }
}
