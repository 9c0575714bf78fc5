/*
 * Extension methods that find a child element, all matching child elements, or an attribute of an
 * XElement by local name, ignoring namespaces and case under the current culture. A null element
 * or name throws ArgumentNullException.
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
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (name == null) throw new ArgumentNullException(nameof(name));
            var result = element.Elements().FirstOrDefault(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase));
            // When isStrong is true a missing node throws a plain Exception; when false the caller
            // gets null and must check for it.
            if (result == null & isStrong) throw new Exception($"Element '{element.Name}' don`t contain node '{name}'");
            return result;
        }

        public static IEnumerable<XElement> ElementsByLocalName(this XElement element, string name)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (name == null) throw new ArgumentNullException(nameof(name));
            return element.Elements().Where(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase)).ToArray();
        }

        public static XAttribute AttributeByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (name == null) throw new ArgumentNullException(nameof(name));
            var result = element.Attributes().FirstOrDefault(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase));
            if (result == null & isStrong) throw new Exception($"Element '{element.Name}' don`t contain attribute '{name}'");
            return result;
        }
    }
}
