/*
 * Shows one file in its own window and tracks each such window in a shared static list. The
 * file-path constructor stores the path, creates the open command and adds the window to the list;
 * closing the window removes it. On the first Loaded event, the window queues one run of the open
 * command with the stored path. Returning to the Normal state resizes and repositions the window
 * within the screen work area.
 */
using CustomElements.Commands;
using System;
using System.Collections.Generic;

using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace TxTemplateLibrary.Dialogs
{
    /// <summary>
    /// Interaction logic for ViewWindow.xaml
    /// </summary>
    public partial class ViewWindow : Window
    {
        private readonly string _filePath;
        private bool _isOpened;

        public static readonly DependencyProperty OpenDocumentCommandProperty =
            DependencyProperty.Register("OpenDocumentCommand",
                typeof(ModelCommand),
                typeof(ViewWindow));
        #region Props

        
        
        /// <summary>
        /// Only the file-path constructor adds to this list, so windows made with the parameterless
        /// constructor are never in it.
        /// </summary>
        public static List<ViewWindow> ViewWindows { get; } = new List<ViewWindow>();

        public ModelCommand PrintDocumentCommand { get; private set; } = new ModelCommand();

        public ModelCommand OpenDocumentCommand
        {
            get => (ModelCommand)GetValue(OpenDocumentCommandProperty);
            set => SetValue(OpenDocumentCommandProperty, value);
        }

        #endregion


        #region Ctor

        public ViewWindow()
        {
            InitializeComponent();
        }

        public ViewWindow(string filePath)
        {
            InitializeComponent();
            _filePath = filePath;
            Title = Path.GetFileNameWithoutExtension(filePath) ?? "";

            OpenDocumentCommand = new ModelCommand();
            ViewWindows.Add(this);

        }

        #endregion


        #region Methods

        private void ViewWindowOnClosed(object sender, EventArgs e)
        {
            if (ViewWindows.Contains(this))
                ViewWindows.Remove(this);
        }

        private void ViewWindowOnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the window is reloaded; the flag makes the command run
            // once per window.
            if (_isOpened)
                return;

            _isOpened = true;

            // Queued on the dispatcher, so it runs after this handler returns; the command is then
            // disabled and Topmost is cleared.
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, (Action)(() =>
            {
                OpenDocumentCommand.Execute(_filePath);
                OpenDocumentCommand.IsEnabled = false;
                Topmost = false;
            }));
        }

        private void ViewWindowOnStateChanged(object sender, EventArgs e)
        {
            if (WindowState != WindowState.Normal)
                return;

            // For a 1920x1040 work area: width = min(1000, 1152) = 1000, height 936, left 460, top
            // 52.
            var width = Math.Min(1000, SystemParameters.WorkArea.Width * .6);
            Height = SystemParameters.WorkArea.Height * .9;
            Width = width;
            Left = (SystemParameters.WorkArea.Width - width) / 2;
            Top = SystemParameters.WorkArea.Height * .05;
        }

        #endregion
    }
}
