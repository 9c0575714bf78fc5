// ReSharper disable once CheckNamespace

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ElteBex.Xml
{
    /// <summary>
    /// Reflection-based writer mirroring XmlReadingService: it copies XmlElement or XmlAttribute
    /// properties into an XElement and saves that element as an XML file.
    /// </summary>
    public static class XmlWritingService
    {
        /// <summary>
        /// Creates the folder if the path names one, deletes any existing file, then saves with a
        /// UTF-8, standalone declaration; a failed delete or save is rethrown as an Exception
        /// naming the file.
        /// </summary>
        public static void SaveXml2File(XElement root, string fileName)
        {
            // create directory
            var directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // create doc
            var doc = new XDocument(new[] { root }) { Declaration = new XDeclaration("1.0", "utf-8", "yes") };
            // delete file
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Can`t delete file '{fileName}': {ex.InnerException}");
                }
            }
            try
            {
                doc.Save(fileName);
            }
            catch (Exception ex)
            {
                throw new Exception($"Can`t save file '{fileName}': {ex.InnerException}");
            }
        }
        /// <summary>
        /// Null becomes an empty string. A DateTime at midnight writes the date only, so 5 March
        /// 2021 gives "2021-05-03"; other times give "2021-05-03 14:30:00", dropping fractions of a
        /// second. Both forms match the reader's formats.
        /// </summary>
        static string ConvertToString(object data)
        {
            if (data is null)
            {
                return string.Empty;
            }
            Type T = data.GetType();
            if (typeof(DateTime) == T)
            {
                var dt = (DateTime)data;
                return dt.ToString(dt == dt.Date ? "yyyy-dd-MM" : "yyyy-dd-MM HH:mm:ss");
            }
            return data.ToString();
        }
        /// <summary>
        /// Returns false for null inputs or when any step throws; it selects properties the same
        /// way the reader does, by attribute, and names nodes after the property.
        /// </summary>
        public static bool WriteProperties(object item, XElement element)
        {
            if (item == null)
            {
                return false;
            }
            if (element == null)
            {
                return false;
            }
            try
            {
                var properties = item.GetType().GetProperties()
                    .Where(p => p.GetCustomAttributes(true).OfType<XmlAttributeAttribute>().Any()
                         || p.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any()).ToArray();
                foreach (PropertyInfo pi in properties)
                {
                    bool bElement = pi.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any();
                    DefaultValueAttribute dva = pi.GetCustomAttributes(true).OfType<DefaultValueAttribute>().FirstOrDefault();
                    object value = pi.GetValue(item);
                    // do not save property if it`s default value
                    if ((null == dva) || (false == dva.Value.Equals(value)))
                    {
                        string data = ConvertToString(value);
                        if (bElement)
                        {
                            // if no element then create and add ot
                            XElement _e = element.ElementByLocalName(pi.Name);
                            // An existing element is updated in place; otherwise a new one is
                            // appended, even when the text is empty.
                            if (_e != null)
                            {
                                _e.Value = data;
                            }
                            else
                            {
                                element.Add(new XElement(pi.Name, data));
                            }
                        }
                        else
                        {
                            XAttribute _a = element.AttributeByLocalName(pi.Name);
                            if (_a != null)
                            {
                                _a.Value = data;
                            }
                            else if (!string.IsNullOrEmpty(data))
                            {
                                element.Add(new XAttribute(pi.Name, data));
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
	     }
	}
}
