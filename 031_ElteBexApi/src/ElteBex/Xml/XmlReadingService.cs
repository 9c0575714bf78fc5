/*
 * Loads an XML file as an XElement and fills an object's public properties from it by reflection.
 * Each property marked with XmlAttribute or XmlElement is looked up by its own property name,
 * case-insensitively, among the element's attributes or direct children. The text found is
 * converted to the property's type and assigned. Missing, empty or unconvertible values fall back
 * to the property's DefaultValue attribute or to the type's default.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;

namespace ElteBex.Xml
{
    public static class XmlReadingService
    {
        public static XElement LoadFromFile(string fileName)
        {
            // init все вообще, только имена файлов с полными путями
            if (!File.Exists(fileName))
                throw new FileNotFoundException(fileName);

            // The whole file is read into memory before parsing, so no file handle stays open
            // while the document is loaded.
            var del = XDocument.Load(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(fileName))).Root;
            return del;
        }

        /// <summary>
        /// Numbers and bools use the Parse method of their type, and enums are parsed by name or
        /// number. Dates must match year-day-month, with or without a time, so "…-05-03" means 5
        /// March. Any other type, including nullable ones, goes through Convert.ChangeType.
        /// Whatever these calls throw is caught by the caller, which then applies the default.
        /// </summary>
        private static object ConvertTo(Type T, string data)
        {
            if (typeof(string) == T)
                return data;
            if (typeof(byte) == T)
                return byte.Parse(data);
            if (typeof(short) == T)
                return short.Parse(data);
            if (typeof(ushort) == T)
                return ushort.Parse(data);
            if (typeof(int) == T)
                return int.Parse(data);
            if (typeof(uint) == T)
                return uint.Parse(data);
            if (typeof(long) == T)
                return long.Parse(data);
            if (typeof(ulong) == T)
                return ulong.Parse(data);
            if (typeof(bool) == T)
                return bool.Parse(data);
            if (typeof(System.Version) == T)
                return System.Version.Parse(data);
            if (typeof(DateTime) == T)
                return DateTime.ParseExact(data, new [] { "yyyy-dd-MM HH:mm:ss", "yyyy-dd-MM" }, null, System.Globalization.DateTimeStyles.None);
            if (T.IsEnum)
                return Enum.Parse(T, data);
            return Convert.ChangeType(data, T);
        }

        /// <summary>
        /// The name set inside the XmlElement or XmlAttribute attribute is ignored, and only
        /// info.Name is used for the lookup. Conversion errors never produce false. False comes
        /// only from null arguments or from a failure elsewhere, such as SetValue, and properties
        /// assigned before such a failure keep their new values.
        /// </summary>
        public static bool InitProperties(object item, XElement element)
        {
            if (item == null || element == null) return false;
            try
            {
                var piAll = item.GetType().GetProperties().Where(
                        p => p.GetCustomAttributes(true).OfType<XmlAttributeAttribute>().Any() || p.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any()).ToArray();
                foreach (var info in piAll)
                {
                    // в соответствии с аттрибутом или тегом задания свойства
                    bool isElement = info.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any();
                    // применим значение по умолчанию в случае невозможности установить тег
                    var deffv = info.GetCustomAttributes(true).OfType<DefaultValueAttribute>().FirstOrDefault();
                    string val = isElement ? element.ElementByLocalName(info.Name, false)?.Value : element.AttributeByLocalName(info.Name, false)?.Value;
                    object value;
                    if (string.IsNullOrEmpty(val))
                    {
                        // A DefaultValue is assigned as it is, without conversion, so it must
                        // already match the property type. Otherwise SetValue throws and the
                        // method returns false.
                        value = deffv != null ? deffv.Value : info.PropertyType.GetDefaultValue();
                    }
                    else
                    {
                        try
                        {
                            value = ConvertTo(info.PropertyType, val);
                        }
                        catch (Exception)
                        {
                            value = deffv != null ? deffv.Value : info.PropertyType.GetDefaultValue();
                        }
                    }
                    info.SetValue(item, value, null);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Non-nullable value types get their zero value, such as 0, false or the default DateTime.
        /// Reference types and Nullable&lt;T&gt; get null.
        /// </summary>
        private static object GetDefaultValue(this Type t)
        {
            if (t.IsValueType && (Nullable.GetUnderlyingType(t) == null))
            {
                return Activator.CreateInstance(t);
            }
            return null;
        }
    }
}
