/*
 * A templated WPF control that shows one image inside a zoomable border and responds to commands
 * bound from outside. The open, page-setup and print commands are dependency properties. Their
 * change callbacks move the Executed subscription from the old command object to the new one, so
 * whoever owns a command drives the viewer by executing it. OnApplyTemplate finds the zoom border,
 * menu and toolbar by part name. Zoom actions and the final reset after opening reach the image
 * only through that stored border, so they depend on the template having been applied.
 */
namespace CustomTxTextControl
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using CustomElements.Commands;
    using CustomElements.Controls;
    using Microsoft.Win32;

    /// <summary>
    /// Follow steps 1a or 1b and then 2 to use this custom control in a XAML file.
    ///
    /// Step 1a) Using this custom control in a XAML file that exists in the current project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:CustomTxTextControl"
    ///
    ///
    /// Step 1b) Using this custom control in a XAML file that exists in a different project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:CustomTxTextControl;assembly=CustomTxTextControl"
    ///
    /// You will also need to add a project reference from the project where the XAML file lives
    /// to this project and Rebuild to avoid compilation errors:
    ///
    ///     Right click on the target project in the Solution Explorer and
    ///     "Add Reference"->"Projects"->[Browse to and select this project]
    ///
    ///
    /// Step 2)
    /// Go ahead and use your control in the XAML file.
    ///
    ///     <MyNamespace:ImageViewer/>
    ///
    /// </summary>
    public class ImageViewer : Control
    {
        /// <summary>
        /// Null until OnApplyTemplate finds a ZoomBorder named PART_ZoomBorder; while it is null,
        /// ActualSize and FitToWindow do nothing.
        /// </summary>
        private ZoomBorder? _innerZoomBorder;

        /// <summary>
        /// Holds the loaded image. OpenCommand_Executed sets it, and ActualSize reads its Width and
        /// Height.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            nameof(ImageSource), typeof(BitmapFrame), typeof(ImageViewer)
        );

        /// <summary>
        /// The callback runs on every value change and moves the Executed subscription. Replacing
        /// the command detaches the old one, and setting null only detaches.
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty = DependencyProperty.Register(
            nameof(OpenCommand), typeof(ModelCommand), typeof(ImageViewer), new PropertyMetadata(
                new PropertyChangedCallback(
                    delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                    {
                        var imageViewer = d as ImageViewer;
                        var oldCMD = e.OldValue as ModelCommand;
                        if (oldCMD != null)
                        {
                            oldCMD.Executed -= imageViewer.OpenCommand_Executed;
                        }
                        var newCMD = e.NewValue as ModelCommand;
                        if (newCMD != null)
                        {
                            newCMD.Executed += imageViewer.OpenCommand_Executed;
                        }
                    }
                )
            )
        );

        /// <summary>
        /// Same rebinding pattern as OpenCommand, routed to PageSetupCommand_Executed.
        /// </summary>
        public static readonly DependencyProperty PageSetupCommandProperty = DependencyProperty.Register(
            nameof(PageSetupCommand), typeof(ModelCommand), typeof(ImageViewer), new PropertyMetadata(
                new PropertyChangedCallback(
                    delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                    {
                        var imageViewer = d as ImageViewer;
                        var oldCMD = e.OldValue as ModelCommand;
                        if (oldCMD != null)
                        {
                            oldCMD.Executed -= imageViewer.PageSetupCommand_Executed;
                        }
                        var newCMD = e.NewValue as ModelCommand;
                        if (newCMD != null)
                        {
                            newCMD.Executed += imageViewer.PageSetupCommand_Executed;
                        }
                    }
                )
            )
        );

        /// <summary>
        /// Same rebinding pattern, routed to PrintCommand_Executed.
        /// </summary>
        public static readonly DependencyProperty PrintCommandProperty = DependencyProperty.Register(
            nameof(PrintCommand), typeof(ModelCommand), typeof(ImageViewer), new PropertyMetadata(
                new PropertyChangedCallback(
                    delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                    {
                        var imageViewer = d as ImageViewer;
                        var oldCMD = e.OldValue as ModelCommand;
                        if (oldCMD != null)
                        {
                            oldCMD.Executed -= imageViewer.PrintCommand_Executed;
                        }
                        var newCMD = e.NewValue as ModelCommand;
                        if (newCMD != null)
                        {
                            newCMD.Executed += imageViewer.PrintCommand_Executed;
                        }
                    }
                )
            )
        );

        /// <summary>
        /// No metadata is given, so this flag defaults to false, while ViewStatusBar below defaults
        /// to true.
        /// </summary>
        public static readonly DependencyProperty ViewToolBarProperty = DependencyProperty.Register(
            nameof(ViewToolBar), typeof(bool), typeof(ImageViewer)
        );

        public static readonly DependencyProperty ViewStatusBarProperty = DependencyProperty.Register(
            nameof(ViewStatusBar), typeof(bool), typeof(ImageViewer), new PropertyMetadata(true)
        );

        /// <summary>
        /// Created and subscribed by the viewer itself rather than bound in. Its string argument
        /// selects a zoom action in ChangeZoomCommand_Executed.
        /// </summary>
        public ModelCommand ChangeZoomCommand { get; private set; } = new ModelCommand();

        /// <summary>
        /// Points the default style lookup at this type, so the theme style for ImageViewer
        /// supplies the template that holds the PART_ elements.
        /// </summary>
        static ImageViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ImageViewer),
                new FrameworkPropertyMetadata(typeof(ImageViewer))
            );
        }

        /// <summary>
        /// Attached once for the viewer's lifetime; the handler is never removed and the command
        /// has a private setter.
        /// </summary>
        public ImageViewer()
        {
            ChangeZoomCommand.Executed += ChangeZoomCommand_Executed;
        }

        /// <summary>
        /// Every template part is optional. A missing menu or toolbar is skipped, and a missing or
        /// differently typed zoom border leaves _innerZoomBorder null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _innerZoomBorder = GetTemplateChild("PART_ZoomBorder") as ZoomBorder;

            if (GetTemplateChild("PART_Menu") is Menu menu)
            {
                foreach (var item in menu.Items.OfType<MenuItem>())
                {
                    // Only top-level menu items are passed here; whether submenus are handled
                    // depends on that helper.
                    TxTextControlStandard.SetIconsToMenuItem(item);
                }
            }

            if (GetTemplateChild("PART_ToolBar") is ToolBar toolBar)
            {
                TxTextControlStandard.SetIconsToToolBar(toolBar);
            }
        }

        /// <summary>
        /// Passes the image's Width and Height to the border. WPF reports these in
        /// device-independent units, so a 300-pixel-wide image stored at 192 DPI gives a Width of
        /// 150.
        /// </summary>
        private void ActualSize()
        {
            if (ImageSource == null)
            {
                return;
            }
            
            _innerZoomBorder?.Set(ImageSource.Width, ImageSource.Height);
        }

        /// <summary>
        /// Uses the same border Reset that OpenCommand_Executed calls after each successful load.
        /// </summary>
        private void FitToWindow()
        {
            _innerZoomBorder?.Reset();
        }

        /// <summary>
        /// A non-empty string argument is used as the path. A null, empty or non-string argument
        /// opens a file dialog instead. Cancelling, or any exception from the dialog, returns and
        /// leaves the current image in place.
        /// </summary>
        private void OpenCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var fileName = e.Argument as string;

            if (string.IsNullOrEmpty(fileName))
            {
                try
                {
                    // The filter offers eight entries and the dialog starts on the first one, jpg,
                    // because FilterIndex is not set.
                    var openFileDialog = new OpenFileDialog
                    {
                        Title = "Open Image",
                        Filter = "jpg files (*.jpg)|*.jpg|jpeg files (*.jpeg)|*.jpeg|png files (*.png)|*.png|"
                                 + "bmp files (*.bmp)|*.bmp|tiff files (*.tiff)|*.tiff|gif files (*.gif)|*.gif|"
                                 + "ico files (*.ico)|*.ico|All files (*.*)|*.*",
                        Multiselect = false
                    };

                    if (openFileDialog.ShowDialog() != true)
                    {
                        return;
                    }

                    fileName = openFileDialog.FileName;
                }
                catch
                {
                    return;
                }
            }

            // new Uri(string) needs an absolute path. A relative path or an unreadable file
            // throws, the exception is swallowed, and ImageSource stays unchanged.
            try
            {
                // IgnoreImageCache makes the file decode again even if this path was loaded
                // before, and OnLoad reads the whole image now, so the file is not kept open after
                // this call.
                ImageSource = BitmapFrame.Create(
                    new System.Uri(fileName),
                    BitmapCreateOptions.IgnoreImageCache,
                    BitmapCacheOption.OnLoad
                );
            }
            catch
            {
                return;
            }

            // Reached only after a successful load, so a failed or cancelled open keeps the
            // current zoom state.
            _innerZoomBorder!.Reset();
        }

        private void PageSetupCommand_Executed(object sender, DoWorkEventArgs e)
        {

        }

        private void PrintCommand_Executed(object sender, DoWorkEventArgs e)
        {

        }

        /// <summary>
        /// The match is exact and case-sensitive. "actualsize", any other string and non-string
        /// arguments fall through the switch and do nothing.
        /// </summary>
        private void ChangeZoomCommand_Executed(object sender, DoWorkEventArgs e)
        {
            switch (e.Argument as string)
            {
                case "ActualSize":
                    this.ActualSize();
                    break;
                case "FitToWindow":
                    this.FitToWindow();
                    break;
            }
        }

        /// <summary>
        /// WPF bindings and XAML call SetValue directly, so logic added to this setter would not
        /// run for them.
        /// </summary>
        public BitmapFrame ImageSource
        {
            get => (BitmapFrame)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public ModelCommand OpenCommand
        {
            get => (ModelCommand)GetValue(OpenCommandProperty);
            set => SetValue(OpenCommandProperty, value);
        }

        public ModelCommand PageSetupCommand
        {
            get => (ModelCommand)GetValue(PageSetupCommandProperty);
            set => SetValue(PageSetupCommandProperty, value);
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

        public bool ViewStatusBar
        {
            get => (bool)GetValue(ViewStatusBarProperty);
            set => SetValue(ViewStatusBarProperty, value);
        }
    }
}
