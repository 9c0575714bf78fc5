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
    /// Reflection-based reader that fills an object's XmlElement or XmlAttribute properties from an
    /// XElement; it reads the same day-before-month dates that XmlWritingService writes.
    /// </summary>
    public static class XmlReadingService
    {
        /// <summary>
        /// Reads the whole file into memory before parsing, so the file is closed while parsing
        /// runs; a missing file throws FileNotFoundException, and malformed XML throws from
        /// XDocument.Load.
        /// </summary>
        public static XElement LoadFromFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
            byte[] data = File.ReadAllBytes(fileName);
            var stream = new MemoryStream(data);
            return XDocument.Load(stream).Root;
        }
        /// <summary>
        /// Picks a parser by exact type match; any failure throws and is caught by InitProperties.
        /// Dates use day-before-month formats, so "2021-05-03 14:30:00" is 5 March 2021 at 14:30,
        /// and "2021-05-03" on its own is also accepted.
        /// </summary>
        static object ConvertTo(Type T, string data)
        {
            if (typeof(string) == T)
            {
                return data;
            }
            if (typeof(byte) == T)
            {
                return byte.Parse(data);
            }
            if (typeof(short) == T)
            {
                return short.Parse(data);
            }
            if (typeof(ushort) == T)
            {
                return ushort.Parse(data);
            }
            if (typeof(int) == T)
            {
                return int.Parse(data);
            }
            if (typeof(uint) == T)
            {
                return uint.Parse(data);
            }
            if (typeof(long) == T)
            {
                return long.Parse(data);
            }
            if (typeof(ulong) == T)
            {
                return ulong.Parse(data);
            }
            if (typeof(bool) == T)
            {
                return bool.Parse(data);
            }
            if (typeof(Version) == T)
            {
                return Version.Parse(data);
            }
            if (typeof(DateTime) == T)
            {
                return DateTime.ParseExact(data, new[] { "yyyy-dd-MM HH:mm:ss", "yyyy-dd-MM" }, null, System.Globalization.DateTimeStyles.None);
            }
            if (T.IsEnum)
            {
                return Enum.Parse(T, data);
            }
            return Convert.ChangeType(data, T);
        }
        /// <summary>
        /// Returns false for null inputs or when an exception escapes a property, such as SetValue
        /// on a property without a setter; properties set before that point stay set.
        /// </summary>
        public static bool InitProperties(object item, XElement element)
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
                    // A property carrying both attributes is read from a child element, looked up
                    // by the property name rather than any name given in the attribute.
                    bool bElement = pi.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any();
                    DefaultValueAttribute dva = pi.GetCustomAttributes(true).OfType<DefaultValueAttribute>().FirstOrDefault();

                    string data = bElement ? element.ElementByLocalName(pi.Name)?.Value : element.AttributeByLocalName(pi.Name)?.Value;
                    object value;
                    // Missing and empty text are handled alike, taking the DefaultValue
                    // attribute's value when one is present.
                    if (data == null)
                    {
                        value = dva?.Value ?? pi.GetType().GetDefaultValue();
                    }
                    else if (string.IsNullOrEmpty(data))
                    {
                        value = dva?.Value ?? pi.GetType().GetDefaultValue();
                    }
                    else
                    {
                        // A bad value affects only its own property; the loop carries on with the
                        // rest.
                        try
                        {
                            value = ConvertTo(pi.PropertyType, data);
                        }
                        catch (Exception) // comes from with XML vs XSD
                        {
                            value = dva?.Value ?? pi.GetType().GetDefaultValue();
                        }
                    }
                    // Every selected property is assigned, so those absent from the XML are
                    // overwritten rather than kept.
                    pi.SetValue(item, value, null);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Non-nullable value types give a zeroed instance, so int gives 0; reference and Nullable
        /// types give null.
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
