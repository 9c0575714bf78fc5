/*
 * Writes object properties into XML and saves XML to disk, as the counterpart of
 * XmlReadingService. WriteProperties takes each property marked XmlAttribute or XmlElement and
 * updates or adds the same-named node. A value equal to its DefaultValue removes the node instead,
 * so reading restores that default. SaveXml2File creates the target directory, deletes any
 * existing file, and saves the element with a UTF-8 declaration.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.ComponentModel;

namespace ElteBex.Xml
{
    public static class XmlWritingService
    {
        public static void SaveXml2File(XElement root, string fileName)
        {
            var directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory)) Directory.CreateDirectory(directory);
            var doc = new XDocument(root) {Declaration = new XDeclaration("1.0", "utf-8", "yes")};
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception e)
                {
                    // The rethrown message carries the caught exception's InnerException, not the
                    // caught exception itself.
                    throw new Exception($"Can`t delete file '{fileName}': {e.InnerException}");
                }
            }

            try
            {
                doc.Save(fileName);
            }
            catch (Exception e)
            {
                throw new Exception($"Can`t save file '{fileName}': {e.InnerException}");
            }
        }

        private static string ConvertToString(object data)
        {
            if (data == null)
                return string.Empty;

            var type = data.GetType();
            if (typeof(DateTime) == type)
            {
                var dateTime = (DateTime)data;
                // A value at exactly midnight is written date-only; either form puts the day
                // before the month, so XmlReadingService.ConvertTo can parse it back.
                return dateTime.ToString(dateTime == dateTime.Date ? "yyyy-dd-MM" : "yyyy-dd-MM HH:mm:ss");
            }

            return data.ToString();
        }

        public static bool WriteProperties(object item, XElement element)
        {
            if (item == null || element == null) return false;
            try
            {
                foreach (var p in item.GetType().GetProperties().Where(p => p.GetCustomAttributes(true).OfType<XmlAttributeAttribute>().Any() || p.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any()).ToArray())
                {
                    var isElement = p.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any();
                    var defaultValue = p.GetCustomAttributes(true).OfType<DefaultValueAttribute>().FirstOrDefault();
                    var value = p.GetValue(item);
                    // An element is written even when its text is empty, but a new attribute is
                    // added only for non-empty text. An existing attribute is still overwritten
                    // with empty text.
                    if (defaultValue == null || !defaultValue.Value.Equals(value))
                    {
                        var data = ConvertToString(value);
                        if (isElement)
                        {
                            var tmpElement = element.ElementByLocalName(p.Name, false);
                            if (tmpElement != null) tmpElement.Value = data;
                            else element.Add(new XElement(p.Name, data));
                        }
                        else
                        {
                            var tmpElement2 = element.AttributeByLocalName(p.Name, false);
                            if (tmpElement2 != null) tmpElement2.Value = data;
                            else if (!string.IsNullOrEmpty(data)) element.Add(new XAttribute(p.Name, data));
                        }
                    }
                    else if (isElement) element.ElementByLocalName(p.Name, false)?.Remove();
                    else element.AttributeByLocalName(p.Name, false)?.Remove();
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception returns false, and nodes changed before it stay changed.
                return false;
            }
        }
    }
}
