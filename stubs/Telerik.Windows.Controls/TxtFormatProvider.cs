// Stand-in for Telerik UI for WPF (TxtFormatProvider): plain text to and from a WPF FlowDocument.
using System.Windows.Documents;

namespace Telerik.Windows.Documents.FormatProviders.Txt
{
    public class TxtFormatProvider
    {
        public string Export(FlowDocument document) =>
            new TextRange(document.ContentStart, document.ContentEnd).Text;

        public FlowDocument Import(string text)
        {
            var document = new FlowDocument();
            new TextRange(document.ContentStart, document.ContentEnd).Text = text ?? string.Empty;
            return document;
        }
    }
}
