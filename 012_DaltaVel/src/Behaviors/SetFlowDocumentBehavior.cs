using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Markup;

namespace DaltaVel.Behaviors
{
    /// <summary>
    /// Loads a FlowDocument from XAML text into a RichTextBox and writes it back as XAML whenever
    /// focus is lost.
    /// </summary>
    public class SetFlowDocumentBehavior : Behavior<RichTextBox>
    {
        public string DocumentXaml
        {
            get { return (string)GetValue(DocumentXamlProperty); }
            set { SetValue(DocumentXamlProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// </summary>
        public static readonly DependencyProperty DocumentXamlProperty = DependencyProperty.Register(
            nameof(DocumentXaml),
            typeof(string), typeof(SetFlowDocumentBehavior), new PropertyMetadata(string.Empty));

        protected override void OnAttached()
        {
            // Call the base class's OnAttached method
            base.OnAttached();

            if (AssociatedObject == null)
            {
                return;
            }

            // Insert code that you would want run when the Behavior is attached to an object.
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            // Writing back only on LostFocus means DocumentXaml lags behind typing until the box
            // loses focus.
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        /// <summary>
        /// AssociatedObject_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            var body = DocumentXaml;
            FlowDocument flowdoc = null;
            // Parse throws on malformed XAML; a parse result that is not a FlowDocument gives null
            // and falls back to an empty document.
            if (!string.IsNullOrEmpty(body))
                flowdoc = XamlReader.Parse(body) as FlowDocument;

            AssociatedObject.Document = flowdoc ?? (new FlowDocument());
            // Writing back at once normalises DocumentXaml to the serialised form, so an empty
            // input becomes an empty-document XAML string.
            DocumentXaml = XamlWriter.Save(AssociatedObject.Document);
        }

        /// <summary>
        /// OnDetaching
        /// </summary>
        protected override void OnDetaching()
        {
            // Call the base class's OnDetaching method
            base.OnDetaching();

            // Insert code that you would want run when the Behavior is removed from an object.
            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            DocumentXaml = XamlWriter.Save(AssociatedObject.Document);
        }
    }
}
