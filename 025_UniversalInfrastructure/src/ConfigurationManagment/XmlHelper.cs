/*
 * Finds XML children and attributes by local name, ignoring namespaces and letter case under a
 * current-culture comparison, as used when reading config files.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace UniversalInfrastructure.ConfigurationManagment
{
    public static class XmlHelper
    {
        /// <summary>
        /// With isStrong true, a missing child throws a plain Exception that names both nodes; with
        /// false, it returns null.
        /// </summary>
        public static XElement ElementByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Only direct children are searched, and the first match wins.
            var findElement = element.Elements().FirstOrDefault(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase));
            if (findElement == null & isStrong)
            {
                throw new Exception($"Element '{element.Name}' don`t contain node '{name}'");
            }

            return findElement;
        }

        public static System.Collections.Generic.IEnumerable<XElement> ElementsByLocalName(this XElement element, string name)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // The result is copied into an array, so it is empty rather than null when nothing
            // matches, and later edits to the element do not change it.
            return element.Elements().Where(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase)).ToArray();
        }

        public static XAttribute AttributeByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Follows the same rules as ElementByLocalName: the first match wins, strict mode
            // throws, and lenient mode returns null.
            var findAttribute = element.Attributes().FirstOrDefault(e => name.Equals(e.Name.LocalName, StringComparison.CurrentCultureIgnoreCase));
            if (findAttribute == null & isStrong)
            {
                throw new Exception($"Element '{element.Name}' don`t contain attribute '{name}'");
            }

            return findAttribute;
        }
    }
}
