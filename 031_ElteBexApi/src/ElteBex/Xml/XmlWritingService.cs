/*
 * Saves an XElement to disk as a UTF-8 document with an XML declaration, and copies an object's
 * marked property values onto an XElement. WriteProperties picks public properties tagged
 * XmlAttribute or XmlElement, skips any whose value equals its DefaultValue, formats the rest
 * through ConvertToString, and then updates or adds the matching attribute or child element.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ElteBex.Xml
{
    public static class XmlWritingService
    {
        public static void SaveXml2File(XElement root, string fileName)
        {
            var dir = Path.GetDirectoryName(fileName);
            // The directory part is empty when fileName has no folder, so the file goes to the
            // current directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);
            // An existing file is removed before saving, and failing to remove it aborts the save.
            if (File.Exists(fileName))
            {
                try { File.Delete(fileName); }
                catch (Exception e)
                {
                    throw new Exception($"Can`t delete file '{fileName}': {e.InnerException}");
                }
            }
            try { document.Save(fileName); }
            catch (Exception e)
            {
                throw new Exception($"Can`t save file '{fileName}': {e.InnerException}");
            }
        }

        private static string ConvertToString(object data)
        {
            // Null values are written as an empty string, so null attributes are not added (see
            // below).
            if (data == null)
            {
                return string.Empty;
            }
            var type = data.GetType();
            if (typeof(DateTime) == type)
            {
                var dt = (DateTime)data;
                // A DateTime whose time part is zero gets the date-only pattern; any other time
                // also gets hours, minutes and seconds.
                return dt.ToString(dt == dt.Date ? "yyyy-dd-MM" : "yyyy-dd-MM HH:mm:ss");
            }
            return data.ToString();
        }

        public static bool WriteProperties(object item, XElement element)
        {
            if (item == null || element == null)
            {
                return false;
            }
            try
            {
                var props = item.GetType().GetProperties().Where(p =>
                        p.GetCustomAttributes(true).OfType<XmlAttributeAttribute>().Any() ||
                        p.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any()).
                        ToArray();

                foreach (var prop in props)
                {
                    // A property tagged with both attributes is written as a child element.
                    var element4Data = prop.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any();
                    var defValAttr = prop.GetCustomAttributes(true).OfType<DefaultValueAttribute>().FirstOrDefault();
                    var value = prop.GetValue(item);
                    // The static Equals also matches null against a null default; a skipped
                    // property leaves any existing node as it is.
                    if (defValAttr != null && Equals(defValAttr.Value, value))
                    {
                        continue;
                    }
                    var valStr = ConvertToString(value);
                    if (element4Data)
                    {
                        var e = XmlHelper.ElementByLocalName(element, prop.Name, false);
                        // Existing elements are updated in place, so repeated calls do not
                        // duplicate them, and an empty value still creates an element.
                        if (e != null) { e.Value = valStr; } else { element.Add(new XElement(prop.Name, valStr)); }
                    }
                    else
                    {
                        var a = XmlHelper.AttributeByLocalName(element, prop.Name, false);
                        // An existing attribute is set even to an empty string, but a new
                        // attribute is only added when the text is non-empty.
                        if (a != null) { a.Value = valStr; } else { if (!string.IsNullOrEmpty(valStr)) { element.Add(new XAttribute(prop.Name, valStr)); } }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any reflection or XML failure returns false, and properties written before the
                // failure stay on the element.
                return false;
            }
        }
    }
}
