/*
 * A user control that holds a Telerik RadRichTextBox and exposes BodyHtml and IsReadonly as
 * dependency properties that a parent window can bind to. This code-behind does not read either
 * property itself.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.FormatProviders.Txt;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Documents.UI.Layers;
using System.Diagnostics;

namespace DaltaVel.Controls
{
    /// <summary>
    /// Interaction logic for RichTextControl.xaml
    /// </summary>
    public partial class RichTextControl : UserControl
    {
        /// <summary>
        /// Runs once before the first instance is created and sets the Office2013 theme for every
        /// Telerik control in the application, not just this one.
        /// </summary>
        static RichTextControl()
        {
            StyleManager.ApplicationTheme = new Office2013Theme();
        }

        /// <summary>
        /// Do not remove or rename
        /// </summary>
        public static void CheckRichTextControl()
        {
            System.Diagnostics.Debug.Write("->CheckRichTextControl");
        }

        public RichTextControl()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because the RadRichTextBox field is only
            // set once the markup has loaded. Each instance gets its own layers builder.
            RadRichTextBox.UILayersBuilder = new UILayersBuilder();
        }

        /// <summary>
        /// No metadata is given, so BodyHtml starts out null.
        /// </summary>
        public static readonly DependencyProperty BodyHtmlProperty =
            DependencyProperty.Register("BodyHtml", typeof(string), typeof(RichTextControl), null);

        /// <summary>
        /// Starts as false, so the control is editable unless a binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty IsReadonlyProperty =
            DependencyProperty.Register(
                "IsReadonly",
                typeof(bool),
                typeof(RichTextControl),
                new PropertyMetadata(false)
            );

        //Bind from parent window 
        public string BodyHtml
        {
            get => (string)GetValue(BodyHtmlProperty);
            set => SetValue(BodyHtmlProperty, value);
        }

        public bool IsReadonly
        {
            get => (bool)GetValue(IsReadonlyProperty);
            set => SetValue(IsReadonlyProperty, value);
        }
    }
}
