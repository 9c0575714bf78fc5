/*
 * Extension methods that find child elements and attributes of an XElement by local name only,
 * ignoring the namespace and comparing case-insensitively with the current culture. A null element
 * or name throws ArgumentNullException. The single-result lookups throw when nothing matches,
 * unless isStrong is false, in which case they return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace UniversalInfrastructure.ConfigurationManagment
{
    public static class XmlHelper
    {
        public static XElement ElementByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            // Takes the first match in document order and ignores later duplicates; for example,
            // in <a><X/><x/></a> a search for "x" returns <X/>.
            var result = element.Elements().FirstOrDefault(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase));
            if (result == null & isStrong)
                throw new Exception($"Element '{element.Name}' don`t contain node '{name}'");
            return result;
        }


        public static IEnumerable<XElement> ElementsByLocalName(this XElement element, string name)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            // ToArray runs the filter now, so later edits to the children do not change the
            // result; with no match the result is an empty array.
            return element.Elements().Where(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase)).ToArray();
        }

        public static XAttribute AttributeByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            var result = element.Attributes().FirstOrDefault(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase));
            if (result == null & isStrong)
                throw new Exception($"Element '{element.Name}' don`t contain attribute '{name}'");
            return result;
        }
    }
}
