/*
 * Handles the TextControl's events. A dropped file is opened and Ctrl+S saves, both through the
 * shared FileHandler. Hyperlinks are started as processes, and the context menu is handed to an
 * optional outside action. The other handlers are left empty.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using TX_Text_Control_Words.FileHandling;
using TXTextControl.WPF;

namespace TX_Text_Control_Words
{
    /// <summary>
    /// Handlers for the TextControl's events: dropped files are opened, the context menu can be taken over by
    /// TextContextMenuOpeningExternalAction.
    /// </summary>
    public class TextControlEvents
    {
        private readonly FileHandler fileHandler;

        public TextControlEvents(FileHandler fileHandler)
        {
            this.fileHandler = fileHandler;
        }

        /// <summary>Runs when the text context menu opens; it may cancel the default menu.</summary>
        public Action<object, TextContextMenuEventArgs> TextContextMenuOpeningExternalAction { get; set; }

        public void TextControl_Loaded(object sender, RoutedEventArgs e) { }

        public void TextControl_Changed(object sender, EventArgs e) { }

        public void TextControl_DocumentLinkClicked(object sender, DocumentLinkEventArgs e) { }

        public void TextControl_HypertextLinkClicked(object sender, HypertextLinkEventArgs e)
        {
            // An empty or null target is ignored.
            if (string.IsNullOrEmpty(e.Target)) return;
            // Any failure to start the target is swallowed, so a bad link does nothing.
            try { System.Diagnostics.Process.Start(e.Target); } catch (Exception) { }
        }

        public void TextControl_Drop(object sender, DragEventArgs e)
        {
            // Only the first dropped path is opened, and only when it is an existing file; a
            // folder fails File.Exists and is not opened.
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0 && File.Exists(files[0]))
            {
                fileHandler.Open(files[0]);
                // Handled is set only when a file was opened, so other drops keep their default
                // handling.
                e.Handled = true;
            }
        }

        public void TextControl_DragEnter(object sender, DragEventArgs e) => SetDropEffect(e);

        public void TextControl_DragOver(object sender, DragEventArgs e) => SetDropEffect(e);

        private static void SetDropEffect(DragEventArgs e)
        {
            // Any file drop shows the Copy cursor even before its paths are checked; other data,
            // such as text, shows None.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        public void TextControl_InputPositionChanged(object sender, EventArgs e) { }

        public void TextControl_GotFocus(object sender, RoutedEventArgs e) { }

        public void TextControl_DocumentLoaded(object sender, EventArgs e) { }

        public void TextControl_ContentsReset(object sender, EventArgs e) { }

        public void TextControl_TextContextMenuOpening(object sender, TextContextMenuEventArgs e)
        {
            // With no action set, nothing changes and the default menu opens.
            TextContextMenuOpeningExternalAction?.Invoke(sender, e);
        }

        /// <summary>Ctrl+S saves the document.</summary>
        public void TextControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+S does not save.
            if (e.Key == Key.S && Keyboard.Modifiers == ModifierKeys.Control)
            {
                fileHandler.Save();
                // Handled keeps the key from being processed further.
                e.Handled = true;
            }
        }
    }
}
