/*
 * Base view model of a wizard page, kept as a DependencyObject so that XAML can bind to its state
 * in dependency properties. Setting FileOfBackup calls the virtual CheckBackup hook, where a
 * derived page validates the file. Setting ErrorInfo then switches StartCommand on or off. The
 * three template keys are fixed resource names, and messages are shown through CommonData.
 */
using System.Windows;
using BackupManagerApp.Resources;
using CustomElements.Commands;

namespace BackupManagerApp.ViewModels
{
    /// <summary>
    /// One page of the wizard: its input, progress and finish views are shown in turn through the
    /// multiplexer's FlippingTemplateKey. Start is enabled once the check has cleared ErrorInfo.
    /// </summary>
    public abstract class FlippingViewModel : DependencyObject
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(string), typeof(FlippingViewModel));
        public static readonly DependencyProperty ModelTemplateProperty = DependencyProperty.Register("ModelTemplate", typeof(DataTemplate), typeof(FlippingViewModel));
        public static readonly DependencyProperty NoteViewerProperty = DependencyProperty.Register("NoteViewer", typeof(FrameworkElement), typeof(FlippingViewModel));
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(int), typeof(FlippingViewModel));
        /// <summary>
        /// Start is enabled only for an exact empty string; a null ErrorInfo, as before any check,
        /// or any message text leaves it disabled.
        /// </summary>
        public static readonly DependencyProperty ErrorInfoProperty = DependencyProperty.Register("ErrorInfo", typeof(string), typeof(FlippingViewModel),
            new PropertyMetadata((d, e) => ((FlippingViewModel)d).StartCommand.IsEnabled = e.NewValue is string s && s.Length == 0));
        /// <summary>
        /// Every change of FileOfBackup, including to null, reruns CheckBackup; setting an equal
        /// value again raises no callback.
        /// </summary>
        public static readonly DependencyProperty FileOfBackupProperty = DependencyProperty.Register("FileOfBackup", typeof(string), typeof(FlippingViewModel),
            new PropertyMetadata((d, e) => ((FlippingViewModel)d).CheckBackup()));

        protected FlippingViewModel(IDataMultiplexer multiplexer)
        {
            DataMultiplexer = multiplexer;
            // Disabled from construction, so Start stays off until something sets ErrorInfo to an
            // empty string.
            StartCommand = new ModelCommand { IsEnabled = false };
        }

        public IDataMultiplexer DataMultiplexer { get; }

        public ModelCommand StartCommand { get; }

        /// <summary>
        /// These are resource keys, not templates; MainViewModel resolves the key it is given into
        /// a DataTemplate.
        /// </summary>
        public object FlippingTemplateKey => "FlippingTemplate";
        public object WaitFlippingTemplateKey => "WaitFlippingTemplate";
        public object FinishFlippingTemplateKey => "FinishFlippingTemplate";

        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public DataTemplate ModelTemplate
        {
            get => (DataTemplate)GetValue(ModelTemplateProperty);
            set => SetValue(ModelTemplateProperty, value);
        }

        public FrameworkElement NoteViewer
        {
            get => (FrameworkElement)GetValue(NoteViewerProperty);
            set => SetValue(NoteViewerProperty, value);
        }

        public int ProgressValue
        {
            get => (int)GetValue(ProgressValueProperty);
            set => SetValue(ProgressValueProperty, value);
        }

        public string ErrorInfo
        {
            get => (string)GetValue(ErrorInfoProperty);
            set => SetValue(ErrorInfoProperty, value);
        }

        public string FileOfBackup
        {
            get => (string)GetValue(FileOfBackupProperty);
            set => SetValue(FileOfBackupProperty, value);
        }

        /// <summary>
        /// Does nothing here, so a page without an override leaves ErrorInfo untouched when the
        /// file changes.
        /// </summary>
        protected virtual void CheckBackup()
        {
        }

        protected void ErrorMessage(string message)
        {
            CommonData.ErrorMessage(message);
        }
    }
}
