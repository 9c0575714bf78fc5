/*
 * Loads an XML file's root element and fills an object's properties from it. InitProperties looks
 * at each property marked XmlAttribute or XmlElement, finds the same-named attribute or child
 * element case-insensitively through XmlHelper, and converts the text with ConvertTo. A missing,
 * empty or unparsable value falls back to the property's DefaultValue attribute.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Globalization;
using System.ComponentModel;

namespace ElteBex.Xml
{
    public static class XmlReadingService
    {
        public static XElement LoadFromFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException(fileName);

            // The whole file is read into memory first, so the parser works on a MemoryStream
            // rather than on the file.
            var stream = new MemoryStream(File.ReadAllBytes(fileName));
            return XDocument.Load(stream).Root;
        }

        /// <summary>
        /// Maps the text to the property's type. Dates must match "yyyy-dd-MM HH:mm:ss" or
        /// "yyyy-dd-MM", with the day before the month, which are the same patterns
        /// XmlWritingService writes. Enums go through Enum.Parse, and any other type goes through
        /// Convert.ChangeType.
        /// </summary>
        private static object ConvertTo(Type T, string data) =>
            typeof(string) == T ? data :
            typeof(byte) == T ? byte.Parse(data) :
            typeof(short) == T ? short.Parse(data) :
            typeof(ushort) == T ? ushort.Parse(data) :
            typeof(int) == T ? int.Parse(data) :
            typeof(uint) == T ? uint.Parse(data) :
            typeof(long) == T ? long.Parse(data) :
            typeof(ulong) == T ? ulong.Parse(data) :
            typeof(bool) == T ? bool.Parse(data) :
            typeof(Version) == T ? Version.Parse(data) :
            typeof(DateTime) == T ? DateTime.ParseExact(data, new[] {"yyyy-dd-MM HH:mm:ss", "yyyy-dd-MM"}, null, DateTimeStyles.None) :
            T.IsEnum ? Enum.Parse(T, data) : Convert.ChangeType(data, T);

        public static bool InitProperties(object item, XElement element)
        {
            if (item == null || element == null) return false;
            try
            {
                foreach (var p in item.GetType().GetProperties().Where(p => p.GetCustomAttributes(true).OfType<XmlAttributeAttribute>().Any() || p.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any()).ToArray())
                {
                    var isElement = p.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any();
                    var defaultValue = p.GetCustomAttributes(true).OfType<DefaultValueAttribute>().FirstOrDefault();
                    var data = isElement ? element.ElementByLocalName(p.Name, false)?.Value : element.AttributeByLocalName(p.Name, false)?.Value;

                    object value;
                    if (data == null)
                        value = defaultValue?.Value ?? p.GetType().GetDefaultValue();
                    else if (string.IsNullOrEmpty(data))
                        value = defaultValue?.Value ?? p.GetType().GetDefaultValue();
                    else
                    {
                        try
                        {
                            value = ConvertTo(p.PropertyType, data);
                        }
                        catch (Exception)
                        {
                            value = defaultValue?.Value ?? p.GetType().GetDefaultValue();
                        }
                    }

                    // A failure here or in a lookup leaves the method through the outer catch,
                    // which returns false; properties already set keep their new values.
                    p.SetValue(item, value, null);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a zeroed instance for non-nullable value types (0 for int) and null for
        /// reference and Nullable types.
        /// </summary>
        private static object GetDefaultValue(this Type t)
        {
            if (t.IsValueType && Nullable.GetUnderlyingType(t) == null)
            {
                return Activator.CreateInstance(t);
            }
            return null;
        }
    }
}
