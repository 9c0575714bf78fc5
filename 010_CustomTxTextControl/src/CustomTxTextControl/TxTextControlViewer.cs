/*
 * A templated viewer that derives from the WPF text control but loads, saves and prints through a
 * second text control found in its template as PART_TextControl. Open, save and print arrive as
 * bound commands whose change callbacks move the Executed subscription to the new command. The
 * view-mode and zoom commands belong to the viewer and change its own ViewMode and ZoomFactor, not
 * those of the inner control. Opening by content or by path retries once after a delay if it
 * fails. Opening through the dialog stores LoadSettings, which a later save without a path uses as
 * its target.
 */
namespace CustomTxTextControl
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using CustomElements.Commands;
    using CustomTxTextControl;
    using CustomTxTextControl.Models;
    using TXTextControl;
    using TXTextControl.WPF;

    public class TxTextControlViewer : TXTextControl.WPF.TextControl
    {
        /// <summary>
        /// Used for every small-icon lookup, so icons are requested at 96 DPI, the WPF
        /// device-independent baseline, whatever the screen scaling.
        /// </summary>
        private const float Dpi = 96;

        /// <summary>
        /// Null until OnApplyTemplate finds PART_TextControl. Every load, save and print goes
        /// through it with ?., so those calls do nothing while it is null.
        /// </summary>
        private TXTextControl.WPF.TextControl _innerTextControl;
        /// <summary>
        /// Set by the dialog branch of OpenCommand_Executed and null before that or after any other open.
        /// SaveCommand_Executed reads its LoadedFile as the fallback target path.
        /// </summary>
        private LoadSettings _loadSettings;

        /// <summary>
        /// Both commands are created here and subscribed in the constructor. Unlike the open, save
        /// and print commands, they are not dependency properties and cannot be replaced.
        /// </summary>
        public ModelCommand ChangeViewModeCommand { get; } = new ModelCommand();
        public ModelCommand ChangeZoomCommand { get; } = new ModelCommand();

        #region DependencyProperties

        /// <summary>
        /// Rebinding moves the Executed subscription from the old command to the new one, so only
        /// the current command opens documents in this viewer.
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty = DependencyProperty.Register(
            nameof(OpenCommand), typeof(ModelCommand), typeof(TxTextControlViewer), new PropertyMetadata(
                new PropertyChangedCallback(
                    delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                    {
                        var viewer = d as TxTextControlViewer;
                        var oldCMD = e.OldValue as ModelCommand;
                        if (oldCMD != null)
                        {
                            oldCMD.Executed -= viewer.OpenCommand_Executed;
                        }
                        var newCMD = e.NewValue as ModelCommand;
                        if (newCMD != null)
                        {
                            newCMD.Executed += viewer.OpenCommand_Executed;
                        }
                    }
                )
            )
        );

        /// <summary>
        /// Same rebinding pattern, routed to SaveCommand_Executed.
        /// </summary>
        public static readonly DependencyProperty SaveCommandProperty = DependencyProperty.Register(
            nameof(SaveCommand), typeof(ModelCommand), typeof(TxTextControlViewer), new PropertyMetadata(
                new PropertyChangedCallback(
                    delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                    {
                        var viewer = d as TxTextControlViewer;
                        var oldCMD = e.OldValue as ModelCommand;
                        if (oldCMD != null)
                        {
                            oldCMD.Executed -= viewer.SaveCommand_Executed;
                        }
                        var newCMD = e.NewValue as ModelCommand;
                        if (newCMD != null)
                        {
                            newCMD.Executed += viewer.SaveCommand_Executed;
                        }
                    }
                )
            )
        );

        /// <summary>
        /// Same rebinding pattern, routed to PrintCommand_Executed.
        /// </summary>
        public static readonly DependencyProperty PrintCommandProperty = DependencyProperty.Register(
            nameof(PrintCommand), typeof(ModelCommand), typeof(TxTextControlViewer), new PropertyMetadata(
                new PropertyChangedCallback(
                    delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                    {
                        var viewer = d as TxTextControlViewer;
                        var oldCMD = e.OldValue as ModelCommand;
                        if (oldCMD != null)
                        {
                            oldCMD.Executed -= viewer.PrintCommand_Executed;
                        }
                        var newCMD = e.NewValue as ModelCommand;
                        if (newCMD != null)
                        {
                            newCMD.Executed += viewer.PrintCommand_Executed;
                        }
                    }
                )
            )
        );

        /// <summary>
        /// No metadata is given, so the toolbar flag defaults to false, while the two rulers and
        /// the status bar below default to true.
        /// </summary>
        public static readonly DependencyProperty ViewToolBarProperty = DependencyProperty.Register(
            nameof(ViewToolBar), typeof(bool), typeof(TxTextControlViewer)
        );

        public static readonly DependencyProperty ViewHorizontalRulerProperty = DependencyProperty.Register(
            nameof(ViewHorizontalRuler), typeof(bool), typeof(TxTextControlViewer), new PropertyMetadata(true)
        );

        public static readonly DependencyProperty ViewVerticalRulerProperty = DependencyProperty.Register(
            nameof(ViewVerticalRuler), typeof(bool), typeof(TxTextControlViewer), new PropertyMetadata(true)
        );

        public static readonly DependencyProperty ViewStatusBarProperty = DependencyProperty.Register(
            nameof(ViewStatusBar), typeof(bool), typeof(TxTextControlViewer), new PropertyMetadata(true)
        );
        #endregion

        /// <summary>
        /// Points the default style lookup at this type, so its theme style supplies the template
        /// with PART_TextControl, PART_Menu and PART_ToolBar.
        /// </summary>
        static TxTextControlViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TxTextControlViewer),
                new FrameworkPropertyMetadata(typeof(TxTextControlViewer))
            );
        }

        public TxTextControlViewer()
        {
            ChangeViewModeCommand.Executed += ChangeViewModeCommand_Executed;
            ChangeZoomCommand.Executed += ChangeZoomCommand_Executed;
        }

        /// <summary>
        /// Walks the submenu tree depth first. Each MenuItem with a non-empty string Tag gets a
        /// small icon looked up by that Tag, and items with children are searched recursively. The
        /// item passed in gets no icon itself; only its descendants do.
        /// </summary>
        private static void SetIconsToMenuItem(MenuItem menuItem)
        {
            foreach (MenuItem mi in menuItem.Items.OfType<MenuItem>())
            {
                if (!string.IsNullOrEmpty(mi.Tag as string))
                {
                    mi.Icon = new System.Windows.Controls.Image { Source = ResourceProvider.GetSmallIcon(mi.Tag as string, Dpi) };
                }

                if (mi.Items.Count > 0)
                {
                    SetIconsToMenuItem(mi);
                }
            }
        }

        /// <summary>
        /// Handles only the direct ButtonBase children of the toolbar. The icon replaces whatever
        /// Content the button had.
        /// </summary>
        private static void SetIconsToToolBar(ToolBar toolBar)
        {
            foreach (var item in toolBar.Items.OfType<System.Windows.Controls.Primitives.ButtonBase>())
            {
                if (!string.IsNullOrEmpty(item.Tag as string))
                {
                    item.Content = new System.Windows.Controls.Image { Source = ResourceProvider.GetSmallIcon(item.Tag as string, Dpi) };
                }
            }
        }

        /// <summary>
        /// The inner control's EditMode is copied from this control once, when the template is
        /// applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _innerTextControl = GetTemplateChild("PART_TextControl") as TXTextControl.WPF.TextControl;
            if (_innerTextControl != null)
            {
                _innerTextControl.EditMode = EditMode;
            }

            if (GetTemplateChild("PART_Menu") is Menu menu)
            {
                foreach (var item in menu.Items.OfType<MenuItem>())
                {
                    SetIconsToMenuItem(item);
                }
            }

            if (GetTemplateChild("PART_ToolBar") is ToolBar toolBar)
            {
                SetIconsToToolBar(toolBar);
            }
        }

        /// <summary>
        /// Matches the extension without regard to case; any other extension, or none, falls back
        /// to plain text. For example, "Report.DOCX" gives ".docx" and so WordprocessingML, while
        /// "page.htm" or "notes.txt" gives PlainText.
        /// </summary>
        private static StreamType GetStreamTypeByFileName(string fileName) =>
            Path.GetExtension(fileName)?.ToLower() switch
            {
                ".tx"   => StreamType.InternalUnicodeFormat,
                ".pdf"  => StreamType.AdobePDF,
                ".rtf"  => StreamType.RichTextFormat,
                ".doc"  => StreamType.MSWord,
                ".docx" => StreamType.WordprocessingML,
                ".xlsx" => StreamType.SpreadsheetML,
                ".html" => StreamType.HTMLFormat,
                ".css"  => StreamType.CSSFormat,
                _       => StreamType.PlainText
            };

        /// <summary>
        /// Accepts three kinds of argument. A FileForViewModel loads its Content with its Type. A
        /// non-blank string loads that path, with the stream type taken from its extension.
        /// Anything else goes to the dialog branch, which offers all stream types.
        /// </summary>
        private void OpenCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Cleared first, so a save after a content or path open never targets a file chosen by
            // an earlier dialog.
            _loadSettings = null;
            if (e.Argument is FileForViewModel fileInfo)
            {
                try
                {
                    _innerTextControl?.Load(fileInfo.Content, fileInfo.Type);
                }
                catch (Exception)
                {
                    // On failure the load is retried once. A thread-pool task waits one second,
                    // then sends the retry back to the UI thread through the Dispatcher, because
                    // WPF controls may only be used on their owning thread. The first exception is
                    // discarded; if the retry also fails, its message is shown.
                    Task.Run(() =>
                    {
                        Thread.Sleep(1000);
                        Dispatcher.BeginInvoke(
                            new Action(
                                () =>
                                {
                                    try
                                    {
                                        _innerTextControl?.Load(fileInfo.Content, fileInfo.Type);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }
                                }
                            )
                        );
                    });
                }
            }
            else if (e.Argument is string fileName && !string.IsNullOrWhiteSpace(fileName))
            {
                try
                {
                    _innerTextControl?.Load(fileName, GetStreamTypeByFileName(fileName));
                }
                catch (Exception)
                {
                    // The same single retry after a delay as above, using the captured fileName
                    // and deriving the stream type again from it.
                    Task.Run(() =>
                    {
                        Thread.Sleep(1000);
                        Dispatcher.BeginInvoke(
                            new Action(
                                () =>
                                {
                                    try
                                    {
                                        _innerTextControl?.Load(fileName, GetStreamTypeByFileName(fileName));
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }
                                }
                            )
                        );
                    });
                }
            }
            else
            {
                // The same settings object is passed to Load and kept in the field, so the file
                // the dialog fills into LoadedFile can be read later by SaveCommand_Executed.
                _loadSettings = new LoadSettings
                {
                    ApplicationFieldFormat = ApplicationFieldFormat.None,
                    ReportingMergeBlockFormat = ReportingMergeBlockFormat.SubTextParts,
                    LoadSubTextParts = true
                };

                _innerTextControl?.Load(StreamType.All, _loadSettings);
            }
        }

        /// <summary>
        /// Chooses the save target in order: a non-empty string argument first, then the file from
        /// the last dialog open. With neither, the control's own parameterless Save is called. For
        /// example, after a dialog open of a.docx, a save with no argument writes back to a.docx as
        /// WordprocessingML.
        /// </summary>
        private void SaveCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var s = e.Argument as string;

            if (string.IsNullOrEmpty(s))
            {
                s = _loadSettings?.LoadedFile;
            }

            if (string.IsNullOrEmpty(s))
            {
                _innerTextControl?.Save();
            }
            else
            {
                _innerTextControl?.Save(s, GetStreamTypeByFileName(s));
            }
        }

        private void PrintCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Any non-string argument becomes a null printer name; the flag true is passed to
            // Print unchanged.
            var printerName = e.Argument as string;
            _innerTextControl?.Print(printerName, true);
        }

        private void ChangeViewModeCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Sets this control's own ViewMode, not the inner control's; arguments of other types
            // are ignored.
            if (e.Argument is ViewMode viewMode)
            {
                ViewMode = viewMode;
            }
        }

        private void ChangeZoomCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Accepts only a string that parses as an integer. "150" sets this control's
            // ZoomFactor to 150, while "150%", a boxed int or null fail TryParse and leave the
            // zoom unchanged.
            if (int.TryParse(e.Argument as string, out var result))
            {
                ZoomFactor = result;
            }
        }

        public ModelCommand OpenCommand
        {
            get => (ModelCommand)GetValue(OpenCommandProperty);
            set => SetValue(OpenCommandProperty, value);
        }

        public ModelCommand SaveCommand
        {
            get => (ModelCommand)GetValue(SaveCommandProperty);
            set => SetValue(SaveCommandProperty, value);
        }

        public ModelCommand PrintCommand
        {
            get => (ModelCommand)GetValue(PrintCommandProperty);
            set => SetValue(PrintCommandProperty, value);
        }

        public bool ViewToolBar
        {
            get => (bool)GetValue(ViewToolBarProperty);
            set => SetValue(ViewToolBarProperty, value);
        }

        public bool ViewHorizontalRuler
        {
            get => (bool)GetValue(ViewHorizontalRulerProperty);
            set => SetValue(ViewHorizontalRulerProperty, value);
        }

        public bool ViewVerticalRuler
        {
            get => (bool)GetValue(ViewVerticalRulerProperty);
            set => SetValue(ViewVerticalRulerProperty, value);
        }

        public bool ViewStatusBar
        {
            get => (bool)GetValue(ViewStatusBarProperty);
            set => SetValue(ViewStatusBarProperty, value);
        }
    }
}
