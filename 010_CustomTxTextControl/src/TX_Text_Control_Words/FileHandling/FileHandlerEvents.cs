/*
 * Turns the FileHandler's message-box request into a WPF MessageBox and writes the user's choice
 * back into e.Result, where the raising code can read it. The other handlers take their events
 * without acting on them.
 */
using System;
using System.Windows;
using CustomTxTextControl.Resources;

namespace TX_Text_Control_Words.FileHandling
{
    /// <summary>Answers the FileHandler's events with WPF message boxes and input.</summary>
    public class FileHandlerEvents
    {
        private readonly FileHandler fileHandler;

        public FileHandlerEvents(FileHandler fileHandler)
        {
            this.fileHandler = fileHandler;
        }

        public void FileHandler_ShowMessageBox(object sender, ShowMessageBoxEventArgs e)
        {
            // The icon and button kinds are mapped value by value; an icon kind not listed gives
            // no image.
            var image = e.Icon == MessageBoxIcon.Error ? MessageBoxImage.Error
                : e.Icon == MessageBoxIcon.Question ? MessageBoxImage.Question
                : e.Icon == MessageBoxIcon.Exclamation ? MessageBoxImage.Exclamation
                : e.Icon == MessageBoxIcon.Information ? MessageBoxImage.Information : MessageBoxImage.None;
            // OK, and any button kind not listed, shows a single OK button.
            var buttons = e.Buttons == MessageBoxButton.OKCancel ? System.Windows.MessageBoxButton.OKCancel
                : e.Buttons == MessageBoxButton.YesNo ? System.Windows.MessageBoxButton.YesNo
                : e.Buttons == MessageBoxButton.YesNoCancel ? System.Windows.MessageBoxButton.YesNoCancel : System.Windows.MessageBoxButton.OK;
            // The caption is always CommonData.ProductName, whatever raised the request.
            switch (MessageBox.Show(e.Text, CommonData.ProductName, buttons, image))
            {
                case MessageBoxResult.Cancel: e.Result = DialogResult.Cancel; break;
                case MessageBoxResult.Yes: e.Result = DialogResult.Yes; break;
                case MessageBoxResult.No: e.Result = DialogResult.No; break;
                // Any other result, including OK and None, is reported as DialogResult.OK.
                default: e.Result = DialogResult.OK; break;
            }
        }

        public void FileHandler_DocumentDirtyChanged(object sender, EventArgs e) { }

        public void FileHandler_DocumentFileNameChanged(object sender, EventArgs e) { }

        public void FileHandler_RecentFileListChanged(object sender, EventArgs e) { }

        /// <summary>No password prompt in this build: the request is left unanswered.</summary>
        public void FileHandler_UserInputRequested(object sender, UserInputRequestedEventArgs e) { }
    }
}
