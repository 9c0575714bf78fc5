/*
 * Provides namespace-agnostic lookup helpers for LINQ to XML, loads embedded label resources, and
 * serialises a document together with its XML declaration. MainVm uses the lookups to walk a .dymo
 * label tree; matching on local name alone means the same calls work whether or not the file
 * declares a namespace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;

namespace DymoPrint.Utils
{
    public static class XmlHelper
    {
        public static XElement ElementByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            // Compares only the local name, ignoring namespace and letter case under the current
            // culture, and takes the first matching direct child; deeper descendants are not
            // searched.
            var result = element.Elements().FirstOrDefault(e => (string.Equals(e.Name.LocalName, name, StringComparison.CurrentCultureIgnoreCase)));
            // With isStrong (the default), a missing child throws and names the parent, so chained
            // calls fail here rather than with a NullReferenceException later; pass false to get
            // null.
            if (result == null && isStrong)
            {
                throw new Exception($"Element '{element.Name}' don`t contain node '{name}'");
            }
            return result;
        }

        public static IEnumerable<XElement> ElementsByLocalName(this XElement element, string name)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            // ToArray runs the filter at once, so later edits to the element's children don't
            // change the returned sequence.
            return element.Elements().Where(e => (string.Equals(e.Name.LocalName, name, StringComparison.CurrentCultureIgnoreCase))).ToArray();
        }

        public static XAttribute AttributeByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            var result = element.Attributes().FirstOrDefault(e => (string.Equals(e.Name.LocalName, name, StringComparison.CurrentCultureIgnoreCase)));
            if (result == null && isStrong)
            {
                throw new Exception($"Element '{element.Name}' don`t contain attribute '{name}'");
            }
            return result;
        }

        private static string MakeHeader(string xmlString)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" + xmlString;
        }

        public static string ToStringWithDeclaration(this XDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            // XDocument.ToString omits the declaration, so one is put back: the document's own
            // when present, otherwise a fixed UTF-8 header.
            if (doc.Declaration == null)
            {
                return MakeHeader(doc.ToString());
            }
            return $"{doc.Declaration}\r\n{doc}";
        }

        public static string GetTextFromResource(string fileName, string root = "Labels")
        {
            // Manifest resource names join namespace, folder and file with dots, e.g. root
            // "Labels" and file "a.dymo" give "<MainWindow namespace>.Labels.a.dymo".
            var path = typeof(MainWindow).Namespace + "." + root + "." + fileName;
            // A name with no matching resource gives a null stream, and the StreamReader
            // constructor then throws ArgumentNullException.
            using (var stream = typeof(MainWindow).Assembly.GetManifestResourceStream(path))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string result = reader.ReadToEnd();
                    return result;
                }
            }
        }

        public static XDocument GetXmlFromResource(string fileName)
        {
            var text = GetTextFromResource(fileName);
            return XDocument.Parse(text);
        }
    }
}
