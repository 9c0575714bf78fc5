using System.Linq;
using System.Xml.Linq;

namespace ElteBex.Xml
{
    /// <summary>
    /// Name lookups that ignore the XML namespace and compare local names case-insensitively using
    /// the current culture.
    /// </summary>
    public static class XmlHelper
    {
        public const string RootCommon = "root";

        /// <summary>
        /// Returns the first direct child element whose local name matches. When isStrong is true,
        /// a missing element throws; otherwise it returns null.
        /// </summary>
        public static XElement ElementByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null) throw new System.ArgumentNullException("element");
            if (name == null) throw new System.ArgumentNullException("name");

             // https://msdn.microsoft.com/en-us/library/system.xml.linq.xelement_members(v=vs.110).aspx
             // get first local node with name and such namespace
             // in element search for any node with same name. - ? do not answer any questions about namespace  
            var dest = element.Elements().FirstOrDefault(
                e => name.Equals(e.Name.LocalName, System.StringComparison.CurrentCultureIgnoreCase));

            // The non-short-circuit & is harmless here because both operands are plain bools.
            if (dest == null & isStrong)
                // https://msdn.microsoft.com/en-us/library/system.format.aspx
                throw new System.Exception(string.Format("Element '{0}' don`t contain node '{1}'", element.Name, name));
            
            return dest;
        }

        /// <summary>
        /// Returns every direct child with a matching local name. The result is never null but may
        /// be empty. The array is materialised, so later changes to the tree do not affect it.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<XElement> ElementsByLocalName(this XElement element, string name)
        {
            if (element == null) throw new System.ArgumentNullException("element");
            if (name == null) throw new System.ArgumentNullException("name");

            // https://msdn.microsoft.com/en-us/library/system.xml.linq.xelement_members(v=vs.110).aspx
            // in element search for any node with same name. - ? do not answer any questions about namespace  
            var dest = element.Elements().Where(
                e => name.Equals(e.Name.LocalName, System.StringComparison.CurrentCultureIgnoreCase)).ToArray();
            
            return dest;
        }

        /// <summary>
        /// This is the attribute counterpart of ElementByLocalName, and isStrong has the same
        /// meaning.
        /// </summary>
        public static XAttribute AttributeByLocalName(this XElement element, string name, bool isStrong = true)
        {
            if (element == null) throw new System.ArgumentNullException("element");
            if (name == null) throw new System.ArgumentNullException("name");

            // https://msdn.microsoft.com/en-us/library/system.xml.linq.xelement_members(v=vs.110).aspx
            // get first local attribute with name
            var dest = element.Attributes().FirstOrDefault(
                e => name.Equals(e.Name.LocalName, System.StringComparison.CurrentCultureIgnoreCase));

            if (dest == null & isStrong)
                // https://msdn.microsoft.com/en-us/library/system.format.aspx
                throw new System.Exception(string.Format("Element '{0}' don`t contain attribute '{1}'", element.Name, name));

            return dest;
        }
    }
}
