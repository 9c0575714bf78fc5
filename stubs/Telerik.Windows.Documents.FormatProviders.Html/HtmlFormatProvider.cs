// Stand-in for Telerik UI for WPF (HtmlFormatProvider, HtmlDataProvider): HTML to and from a WPF FlowDocument
// through the HTMLConverter stand-in.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using HTMLConverter;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    /// <summary>
    /// Import and Export turn HTML into a WPF FlowDocument and back through the HTML-to-XAML
    /// converter, whereas Telerik's provider works with its own RadDocument model.
    /// </summary>
    public class HtmlFormatProvider
    {
        public FlowDocument Import(string html) =>
            (FlowDocument)XamlReader.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(html, true));

        public string Export(FlowDocument document) =>
            HtmlFromXamlConverter.ConvertXamlToHtml(XamlWriter.Save(document));
    }

    /// <summary>
    /// Keeps Html and the document of RichTextBox in step: a new Html replaces the document, an edit
    /// in the box rewrites Html.
    /// </summary>
    public class HtmlDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty RichTextBoxProperty = DependencyProperty.Register(nameof(RichTextBox), typeof(RadRichTextBox), typeof(HtmlDataProvider),
            new PropertyMetadata(null, (o, e) => ((HtmlDataProvider)o).Attach(e.OldValue as RadRichTextBox, e.NewValue as RadRichTextBox)));

        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(nameof(Html), typeof(string), typeof(HtmlDataProvider),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((HtmlDataProvider)o).ToDocument()));

        private readonly HtmlFormatProvider _provider = new HtmlFormatProvider();
        private bool _updating;

        public HtmlDataProvider()
        {
            Visibility = Visibility.Collapsed;
        }

        public RadRichTextBox RichTextBox
        {
            get => (RadRichTextBox)GetValue(RichTextBoxProperty);
            set => SetValue(RichTextBoxProperty, value);
        }

        public string Html
        {
            get => (string)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        private void Attach(RadRichTextBox oldBox, RadRichTextBox newBox)
        {
            if (oldBox != null) oldBox.DocumentContentChanged -= OnDocumentContentChanged;
            if (newBox == null) return;
            newBox.DocumentContentChanged += OnDocumentContentChanged;
            ToDocument();
        }

        private void ToDocument()
        {
            if (_updating || RichTextBox == null) return;
            _updating = true;
            RichTextBox.Document = _provider.Import(Html);
            _updating = false;
        }

        private void OnDocumentContentChanged(object sender, System.EventArgs e)
        {
            if (_updating) return;
            _updating = true;
            Html = _provider.Export(RichTextBox.Document);
            _updating = false;
        }
    }
}
