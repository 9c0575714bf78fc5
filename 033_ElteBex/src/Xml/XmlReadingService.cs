/*
 * Fills an object's properties from XML by reflection. Each public property marked XmlElement or
 * XmlAttribute takes the text of the child element or attribute with the same local name,
 * converted to the property's type. Text that is missing, empty or unconvertible falls back to a
 * DefaultValue attribute's value when one is present. LoadFromFile supplies a root element that
 * can be passed in.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ElteBex.Xml
{
	public static class XmlReadingService
	{
		public static XElement LoadFromFile(string fileName)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException(fileName);
			}

			return XDocument.Load(new MemoryStream(File.ReadAllBytes(fileName))).Root;
		}

		/// <summary>
		/// Types are tested in order. Anything not listed goes to Convert.ChangeType, whose
		/// exceptions the caller catches.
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

			if (typeof(Version) == T)
				return Version.Parse(data);

			if (typeof(DateTime) == T)
				return DateTime.ParseExact(data, new[] {"yyyy-dd-MM HH:mm:ss", "yyyy-dd-MM"}, null,
					DateTimeStyles.None);

			if (T.IsEnum)
				return Enum.Parse(T, data);

			return Convert.ChangeType(data, T);
		}

		public static bool InitProperties(object item, XElement element)
		{
			if (item == null || element == null)
			{
				return false;
			}

			try
			{
				foreach (PropertyInfo property in item.GetType().GetProperties().Where(p =>
					         p.GetCustomAttributes(true)
						         .OfType<XmlAttributeAttribute>().Any() ||
					         p.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any()).ToArray())
				{
					// A property that has both attributes is read as an element.
					bool isXmlElement = property.GetCustomAttributes(true).OfType<XmlElementAttribute>().Any();
					var defaultAttribute = property.GetCustomAttributes(true).OfType<DefaultValueAttribute>()
						.FirstOrDefault();
					string data = isXmlElement
						? element.ElementByLocalName(property.Name, false)?.Value
						: element.AttributeByLocalName(property.Name, false)?.Value;
					object result;

					if (data == null)
					{
						result = defaultAttribute?.Value ?? GetDefaultValue(property.GetType());
					}
					else if (string.IsNullOrEmpty(data))
					{
						result = defaultAttribute?.Value ?? GetDefaultValue(property.GetType());
					}
					else
					{
						try
						{
							// A failed parse is caught per property, so the remaining properties
							// are still filled.
							result = ConvertTo(property.PropertyType, data);
						}
						catch (Exception)
						{
							result = defaultAttribute?.Value ?? GetDefaultValue(property.GetType());
						}
					}

					// If SetValue throws, the outer catch ends the loop and returns false, and
					// properties already set keep their values.
					property.SetValue(item, result, null);
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static Object GetDefaultValue(this Type t)
		{
			if (t.IsValueType && Nullable.GetUnderlyingType(t) == null)
			{
				return Activator.CreateInstance(t);
			}
			else
				return null;
		}
	}
}
