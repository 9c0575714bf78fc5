// Stand-in for the HTML-to-XAML converter sample of the WPF SDK (HTMLConverter), which no registry serves.
// It keeps the text and the paragraph breaks of the HTML; formatting is dropped.
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Web;

namespace HTMLConverter
{
    public static class HtmlToXamlConverter
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// A FlowDocument (asFlowDocument) or a Section with one Paragraph per HTML paragraph or line break.
        /// </summary>
        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var html = Regex.Replace(htmlString ?? string.Empty, @"<(script|style)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"\s+", " ");
            html = Regex.Replace(html, @"<\s*(br|/p|/div|/li|/h\d|/tr)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            var text = HttpUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", string.Empty));
            var paragraphs = text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0)
                .Select(line => "<Paragraph><Run>" + SecurityElement.Escape(line) + "</Run></Paragraph>");
            var root = asFlowDocument ? "FlowDocument" : "Section";
            return $"<{root} xmlns=\"{XamlNamespace}\">{string.Concat(paragraphs)}</{root}>";
        }
    }
}
