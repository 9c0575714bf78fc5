// Stand-in for the XAML-to-HTML converter sample of the WPF SDK (HTMLConverter), which no registry serves.
// It keeps the text, the paragraphs, line breaks, bold, italic and underline of the XAML; other formatting is dropped.
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace HTMLConverter
{
    public static class HtmlFromXamlConverter
    {
        /// <summary>
        /// HTML of a FlowDocument, Section or Paragraph in XAML text; an empty or unreadable text gives "".
        /// </summary>
        public static string ConvertXamlToHtml(string xamlString)
        {
            if (string.IsNullOrWhiteSpace(xamlString)) return string.Empty;
            XElement root;
            try { root = XElement.Parse(xamlString); }
            catch (System.Xml.XmlException) { return string.Empty; }
            var html = new StringBuilder("<html><body>");
            Write(root, html);
            return html.Append("</body></html>").ToString();
        }

        private static void Write(XElement element, StringBuilder html)
        {
            string tag;
            switch (element.Name.LocalName)
            {
                case "Paragraph": tag = "p"; break;
                case "Bold": tag = "b"; break;
                case "Italic": tag = "i"; break;
                case "Underline": tag = "u"; break;
                case "LineBreak": html.Append("<br/>"); return;
                default: tag = null; break;
            }
            if (tag != null) html.Append('<').Append(tag).Append('>');
            if (element.Name.LocalName == "Run" && element.Attribute("Text") != null)
                html.Append(WebUtility.HtmlEncode(element.Attribute("Text").Value));
            foreach (var node in element.Nodes())
            {
                if (node is XElement child && !child.Name.LocalName.Contains('.'))
                    Write(child, html);
                else if (node is XText text)
                    html.Append(WebUtility.HtmlEncode(text.Value));
            }
            if (tag != null) html.Append("</").Append(tag).Append('>');
        }
    }
}
