// Stand-in for TX Text Control .NET for WPF's TextControl (commercial, not served): a plain WPF control that keeps the
// document as text in a TextBox. There is no rendering engine: formats are not converted, files are read and written as UTF-8 text.
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace TXTextControl.WPF
{
    /// <summary>
    /// Keeps the document in a WPF TextBox that the editing, undo, clipboard and caret members call
    /// directly. Of its events, only Changed, DocumentLoaded, ContentsReset,
    /// TextContextMenuOpening, TextFieldCreated and TextFieldDeleted are raised, so handlers for
    /// clicking, entering, leaving or changing a field, format changes, scrolling, caret moves and
    /// link clicks never run, unlike with the library's control.
    /// </summary>
    public class TextControl : ContentControl, IFormattedText
    {
        private readonly TextBox box = new TextBox { AcceptsReturn = true, AcceptsTab = true, TextWrapping = TextWrapping.Wrap };

        public TextControl()
        {
            Content = box;
            box.TextChanged += (s, e) => Changed?.Invoke(this, EventArgs.Empty);
            box.ContextMenuOpening += (s, e) =>
            {
                var field = GetTextFields(TextFieldType.All).GetItem();
                var args = new TextContextMenuEventArgs
                {
                    TextContextMenu = box.ContextMenu,
                    ContextMenuLocation = field is ApplicationField ? ContextMenuLocation.ApplicationFields
                        : field != null ? ContextMenuLocation.TextFields : ContextMenuLocation.Text
                };
                TextContextMenuOpening?.Invoke(this, args);
                e.Handled = args.Cancel;
            };
            TextParts.Add(this);
            TextParts.Current = this;
            TextFields = new NotifyingTextFields(this);
        }

        /// <summary>Text fields of the main text; adding and removing one raises TextFieldCreated/TextFieldDeleted.</summary>
        private class NotifyingTextFields : TextFieldCollection
        {
            private readonly TextControl owner;
            public NotifyingTextFields(TextControl owner) { this.owner = owner; }
            public override bool Add(TextField item)
            {
                if (!base.Add(item)) return false;
                owner.TextFieldCreated?.Invoke(owner, new TextFieldEventArgs(item));
                return true;
            }
            public override bool Remove(TextField item)
            {
                if (!base.Remove(item)) return false;
                owner.TextFieldDeleted?.Invoke(owner, new TextFieldEventArgs(item));
                return true;
            }
        }

        public event EventHandler<TextFieldEventArgs> TextFieldCreated;
        public event EventHandler<TextFieldEventArgs> TextFieldDeleted;
        public event EventHandler<TextFieldEventArgs> TextFieldClicked;
        public event EventHandler<TextFieldEventArgs> TextFieldDoubleClicked;
        public event EventHandler<TextFieldEventArgs> TextFieldEntered;
        public event EventHandler<TextFieldEventArgs> TextFieldLeft;
        public event EventHandler<TextFieldEventArgs> TextFieldChanged;
        public event EventHandler CharFormatChanged;
        public event EventHandler VScroll;

        public TextFieldCollection TextFields { get; }
        public ApplicationFieldCollection ApplicationFields { get; } = new ApplicationFieldCollection();
        public ImageCollection Images { get; } = new ImageCollection();
        public HeaderFooterCollection HeadersAndFooters => Sections.GetItem().HeadersAndFooters;
        public TextFieldCollection GetTextFields(TextFieldType types) => TextFieldCollection.Of(this, types, box.CaretIndex);

        /// <summary>The caret position.</summary>
        public InputPosition InputPosition
        {
            get => new InputPosition(box.CaretIndex);
            set { if (value != null) box.CaretIndex = Math.Max(0, Math.Min(value.TextPosition, box.Text.Length)); }
        }

        public event EventHandler Changed;
        public event EventHandler DocumentLoaded;
        public event EventHandler ContentsReset;
        public event EventHandler InputPositionChanged;
        public event EventHandler<DocumentLinkEventArgs> DocumentLinkClicked;
        public event EventHandler<HypertextLinkEventArgs> HypertextLinkClicked;
        public event EventHandler<TextContextMenuEventArgs> TextContextMenuOpening;

        public string Text { get => box.Text; set => box.Text = value ?? string.Empty; }
        /// <summary>
        /// ReadAndSelect makes the box read-only and reads back as ReadOnly; the library keeps the
        /// three modes apart.
        /// </summary>
        public EditMode EditMode { get => box.IsReadOnly ? EditMode.ReadOnly : EditMode.Edit; set => box.IsReadOnly = value != EditMode.Edit; }
        /// <summary>
        /// These are only stored: the box is not zoomed or paged and no formulas are calculated,
        /// unlike with the library's control.
        /// </summary>
        public ViewMode ViewMode { get; set; }
        public int ZoomFactor { get; set; } = 100;
        public FormulaReferenceStyle FormulaReferenceStyle { get; set; }
        public bool IsFormulaCalculationEnabled { get; set; }
        public Selection Selection
        {
            get => new Selection(box.SelectionStart, box.SelectionLength) { Text = box.SelectedText };
            set { if (value != null) { box.Select(Math.Min(value.Start, box.Text.Length), value.Length); if (!string.IsNullOrEmpty(value.Text)) box.SelectedText = value.Text; } }
        }
        public TableCollection Tables { get; } = new TableCollection();
        public SectionCollection Sections { get; } = new SectionCollection();
        public TextPartCollection TextParts { get; } = new TextPartCollection();

        public void Select(int start, int length) => box.Select(Math.Min(start, box.Text.Length), length);

        private void SetDocument(string text)
        {
            Text = text;
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Load(string text, StringStreamType type) => SetDocument(text);
        public void Load(string text, StringStreamType type, LoadSettings settings) => SetDocument(text);
        /// <summary>
        /// Bytes are decoded as UTF-8 whatever the binary type, so a PDF or Word file is not parsed
        /// as the library would parse it.
        /// </summary>
        public void Load(byte[] data, BinaryStreamType type) => SetDocument(Encoding.UTF8.GetString(data ?? new byte[0]));
        public void Load(byte[] data, BinaryStreamType type, LoadSettings settings) => Load(data, type);
        public void Load(string path, StreamType type) => SetDocument(File.ReadAllText(path));
        public void Load(string path, StreamType type, LoadSettings settings)
        {
            Load(path, type);
            if (settings != null) settings.LoadedFile = path;
        }

        /// <summary>Asks for a file with the open dialog and loads it; false when cancelled.</summary>
        public bool Load(StreamType type, LoadSettings settings)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            if (dialog.ShowDialog() != true) return false;
            Load(dialog.FileName, type, settings);
            return true;
        }

        public void Save(out string text, StringStreamType type) => text = Text;
        public void Save(out string text, StringStreamType type, SaveSettings settings) => text = Text;
        public void Save(out byte[] data, BinaryStreamType type) => data = Encoding.UTF8.GetBytes(Text);
        public void Save(out byte[] data, BinaryStreamType type, SaveSettings settings) => Save(out data, type);
        public void Save(string path, StreamType type) => File.WriteAllText(path, Text);
        public void Save(string path, StreamType type, SaveSettings settings)
        {
            Save(path, type);
            if (settings != null) settings.SavedFile = path;
        }

        /// <summary>Asks for a file with the save dialog and saves to it; false when cancelled.</summary>
        public bool Save()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();
            if (dialog.ShowDialog() != true) return false;
            Save(dialog.FileName, StreamType.PlainText);
            return true;
        }

        /// <summary>Prints the text with the WPF print dialog.</summary>
        public void Print(string documentName, bool showDialog)
        {
            var dialog = new PrintDialog();
            if (showDialog && dialog.ShowDialog() != true) return;
            // One TextBlock is printed as a single visual, so text past the first page is cut off;
            // the library paginates.
            var page = new TextBlock { Text = Text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(48), Width = dialog.PrintableAreaWidth };
            page.Measure(new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight));
            page.Arrange(new Rect(page.DesiredSize));
            dialog.PrintVisual(page, documentName);
        }

        public void Undo() => box.Undo();
        public void Redo() => box.Redo();
        public void Cut() => box.Cut();
        public void Copy() => box.Copy();
        public void Paste() => box.Paste();
        public new void SelectAll() => box.SelectAll();
        public void ClearUndo() { box.IsUndoEnabled = false; box.IsUndoEnabled = true; }
        public bool CanEdit => !box.IsReadOnly;

        public void ResetContents()
        {
            Text = string.Empty;
            ContentsReset?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Icons of the editor's menu items; the stand-in ships none.</summary>
    public static class ResourceProvider
    {
        public static System.Windows.Media.ImageSource GetSmallIcon(string name, float dpi) => null;
    }

    public class DocumentLinkEventArgs : EventArgs
    {
        public string Target { get; set; }
    }

    public class HypertextLinkEventArgs : EventArgs
    {
        public string Target { get; set; }
    }

    [Flags]
    public enum ContextMenuLocation { Text = 1, TextFields = 2, ApplicationFields = 4 }

    public class TextContextMenuEventArgs : EventArgs
    {
        public ContextMenuLocation ContextMenuLocation { get; set; }
        public ContextMenu TextContextMenu { get; set; }
        public bool Cancel { get; set; }
    }
}
