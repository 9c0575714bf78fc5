/*
 * Extension methods that find child elements or attributes of an XElement by local name, ignoring
 * the namespace and comparing letter case under the current culture. The single-result lookups
 * either throw or return null when nothing matches, chosen by isStrong. XmlReadingService calls
 * them with isStrong false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElteBex.Xml
{
    public static class XmlHelper
    {
        public const string RootCommon = "root";

        public static XElement ElementByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            // Only direct children are searched, and the first match in document order wins, so
            // later duplicates are ignored.
            XElement tmp = element.Elements().FirstOrDefault(e =>
                name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase));

            if (tmp == null && isStrong)
            {
                throw new Exception($"Element '{element.Name}' don`t contain node '{name}'");
            }
            return tmp;
        }

        public static IEnumerable<XElement> ElementsByLocalName(this XElement element, string name)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            // ToArray runs the filter at once, so the result is a snapshot, and it is an empty
            // array rather than null when nothing matches.
            return element.Elements().Where(e =>
                name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase)).ToArray();
            
        }

        public static XAttribute AttributeByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            // As with elements, a prefixed and an unprefixed attribute with the same local name
            // both match, and the first one wins.
            XAttribute tmp = element.Attributes().FirstOrDefault(e =>
                name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase));

            if (tmp == null && isStrong)
            {
                throw new Exception($"Element '{element.Name}' don`t contain attribute '{name}'");
            }
            return tmp;
        }
    }
}
