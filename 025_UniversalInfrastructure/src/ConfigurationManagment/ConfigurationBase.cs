/*
 * Base for typed settings classes: public properties marked with ConfigurationPropertyAttribute
 * map to appSettings keys, which are read and written through ConfigManager. Init builds the map
 * from property to key and flags encrypted keys. Derived getters and setters pass a lambda such as
 * () => Port to GetPropertyValue or SetPropertyValue, which find the mapping by member name and
 * convert the text with ConvertTo. Before ConfigManager reads the file, the path constructor runs
 * CheckAndCreate, which creates the file or adds missing keys with their DefaultValue text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;

namespace UniversalInfrastructure.ConfigurationManagment
{
    public class ConfigurationBase : IDisposable
    {
        /// <summary>
        /// Name is the config key. DefaultValueOnException is true only when the property has a
        /// DefaultValueAttribute, and DefaultValue then holds that attribute's value.
        /// </summary>
        private class PropertyMapping
        {
            public string Name { get; set; }
            public object DefaultValue { get; set; }
            public bool DefaultValueOnException { get; set; }
        }

        private readonly string _pathConfig;
        
        private ConfigManager _configManager;
        private readonly IDictionary<string, PropertyMapping> _propertyMappings = new Dictionary<string, PropertyMapping>();

        protected ConfigurationBase(Assembly configFor)
        {
            // The assembly constructor skips CheckAndCreate, so keys absent from the file stay
            // absent and reads rely on defaults.
            _pathConfig = configFor.Location + ".config";
            _configManager = new ConfigManager(_pathConfig, true);
            Init();
        }

        protected ConfigurationBase(string pathName = @"c:\Program Files\Pelterel\Universal CPR\EDTService\UniversalService\Service\UniversalService.manual")
        {
            _pathConfig = pathName + ".config";
            CheckAndCreate();  // be careful!!! it change original the setting file!
            // Init must follow the ConfigManager assignment because it registers encryption flags
            // on it.
            _configManager = new ConfigManager(_pathConfig, true);
            Init();
        }

        public void Dispose()
        {
            if (_configManager == null)
            {
                return;
            }

            _configManager.Dispose();
            _configManager = null;
        }

        protected TProperty GetPropertyValue<TProperty>(Expression<Func<TProperty>> projection)
        {
            // The lambda body must be a plain member access, or the cast throws
            // InvalidCastException. A property without the attribute has no mapping, so the lookup
            // throws KeyNotFoundException outside the try.
            var propertyMapping = _propertyMappings[((MemberExpression)projection.Body).Member.Name];
            try
            {
                return ConvertTo<TProperty>(_configManager[propertyMapping.Name]);
            }
            catch (KeyNotFoundException)
            {
                // Only a key missing from the file falls back to the default; parse failures from
                // ConvertTo propagate. The default is unboxed directly to TProperty, so its
                // runtime type must match: DefaultValue(5) on a double property throws
                // InvalidCastException.
                if (propertyMapping.DefaultValueOnException)
                {
                    return (TProperty)propertyMapping.DefaultValue;
                }
                throw;
            }
        }

        protected void SetPropertyValue<TProperty>(Expression<Func<TProperty>> projection, object val)
        {
            var propertyMapping = _propertyMappings[((MemberExpression)projection.Body).Member.Name];
            try
            {
                var value = val.ToString();
                // Compares text forms: a stored "true" parses to True and prints as "True", which
                // matches a new value true, so nothing is written.
                var oldValue = ConvertTo<TProperty>(_configManager[propertyMapping.Name]).ToString();
                //only change the value if there is a change. this is improving the manage directly on the config file.
                if (!oldValue.Equals(value))
                {
                    _configManager[propertyMapping.Name] = value;
                }
            }
            catch (Exception)
            {
                // Any failure while reading the old value, such as a missing key or text that
                // cannot be parsed, leads to an unconditional write; the ConfigManager setter
                // creates the key when needed.
                _configManager[propertyMapping.Name] = val.ToString();
            }
        }

        protected ConfigurationSection GetConfigurationSection(string name)
        {
            return _configManager.GetConfigurationSection(name);
        }

        /// <summary>
        /// Handles only string, ushort, int, uint, bool, enum and double; other types throw
        /// NotSupportedException. Integer parsing follows the current culture, and Enum.Parse
        /// accepts member names or numbers, with case-sensitive names.
        /// </summary>
        private static T ConvertTo<T>(string data)
        {
            if (typeof(string) == typeof(T))
            {
                return (T)(object)data;
            }

            if (typeof(ushort) == typeof(T))
            {
                return (T)(object)ushort.Parse(data);
            }

            if (typeof(int) == typeof(T))
            {
                return (T)(object)int.Parse(data);
            }

            if (typeof(uint) == typeof(T))
            {
                return (T)(object)uint.Parse(data);
            }

            if (typeof(bool) == typeof(T))
            {
                return (T)(object)bool.Parse(data);
            }

            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), data);
            }

            if (typeof(double) == typeof(T))
            {
                return (T)(object)ConvertToDouble(data);
            }


            throw new NotSupportedException();

        }

        private static double ConvertToDouble(object data)
        {
            try
            {
                var str = data as string;
                if (str == null) return Convert.ToDouble(data);
                // Accepts either decimal separator: ".5" becomes "0.5" and "1,5" becomes "1.5"
                // before invariant parsing, so a value with a thousands separator such as
                // "1,000.5" throws FormatException.
                if (str.StartsWith(".")) str = "0" + str;
                return double.Parse(str.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (Exception) { throw; }
        }

        private void CheckAndCreate()
        {
            // A new file gets one add element for each attributed public property, under a new
            // configuration/appSettings root, with the DefaultValue text or an empty value; the
            // directory is created if needed.
            if (!File.Exists(_pathConfig))
            {
                var directory = Path.GetDirectoryName(_pathConfig);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
                var configuration = new XElement("configuration");

                xdoc.Add(configuration);
                var keyValues = new XElement("appSettings");
                configuration.Add(keyValues);

                // Find all properties which has CofigurationPropertyAttribute
                var thisType = this.GetType();
                var properties = thisType.GetProperties();

                foreach (var prop in properties)
                {
                    var attribute = prop.GetCustomAttributes(true).OfType<ConfigurationPropertyAttribute>().FirstOrDefault();
                    if (attribute != null)
                    {
                        //Create value for parameter
                        var propValue = string.Empty;
                        var defaultAttribute = prop.GetCustomAttributes(true).OfType<DefaultValueAttribute>().FirstOrDefault();
                        if (defaultAttribute != null && defaultAttribute.Value != null)
                        {
                            propValue = defaultAttribute.Value.ToString();
                        }

                        var propName = !string.IsNullOrEmpty(attribute.Key) ? attribute.Key : prop.Name;

                        keyValues.Add(new XElement("add",
                                new XAttribute("key", propName),
                                new XAttribute("value", propValue)));
                    }
                }

                // XDocument.ToString omits the declaration, so the code writes the declaration in
                // front explicitly.
                var text = xdoc.Declaration?.ToString() + "\r\n" + xdoc;
                File.WriteAllText(_pathConfig, text);
            }
            else
            {   // if file exist - then add all defined keys from code.
                XDocument xml;
                XElement settings;
                try
                {
                    xml = XDocument.Load(_pathConfig);
                    var configElement = xml.Root;
                    // A missing root, unreadable XML or a missing appSettings element
                    // (ElementByLocalName throws) deletes the file and recurses. The file then no
                    // longer exists, so the recursion takes the create branch once, and defaults
                    // replace all stored values.
                    if (xml.Root == null) // if config not exist - delete it and make new, by defaut profile.
                    {
                        File.Delete(_pathConfig);
                        CheckAndCreate();
                        return;
                    }
                    settings = configElement.ElementByLocalName("appSettings");
                }
                catch
                {
                    File.Delete(_pathConfig);
                    CheckAndCreate();
                    return;
                }

                //Chek is any new properties defined
                var isXmlFileModified = false;
                // An add element without a key attribute makes AttributeByLocalName throw below,
                // outside the try, so the constructor fails.
                var values = settings.ElementsByLocalName("add").ToArray();
                var thisType = GetType();
                var properties = thisType.GetProperties();

                foreach (var prop in properties)
                {
                    var attribute = prop.GetCustomAttributes(true).OfType<ConfigurationPropertyAttribute>().FirstOrDefault();
                    if (attribute != null)
                    {
                        string propName;
                        propName = !string.IsNullOrEmpty(attribute.Key) ? attribute.Key : prop.Name;

                        // Find - is our parameter present in profile
                        var isContain = values.Any(a =>
                        {
                            var itemName = a.AttributeByLocalName("key").Value;
                            return itemName.ToLower() == propName.ToLower();
                        });

                        if (isContain) continue;

                        // if absent - add properties;
                        var propValue = string.Empty;
                        var defaultAttribute = prop.GetCustomAttributes(true).OfType<DefaultValueAttribute>().FirstOrDefault();
                        if (defaultAttribute != null && defaultAttribute.Value != null)
                        {
                            propValue = defaultAttribute.Value.ToString();
                        }
                        settings.Add(new XElement("add", new XAttribute("key", propName), new XAttribute("value", propValue)));
                        isXmlFileModified = true;
                    }
                }

                // The file is rewritten only when at least one key was appended, so a file that
                // already has every key is left untouched.
                if (!isXmlFileModified) return;

                var text = xml.Declaration?.ToString() + "\r\n" + xml;
                File.WriteAllText(_pathConfig, text);
            }

        }

        private void Init()
        {
            var thisType = this.GetType();
            var properties = thisType.GetProperties();

            foreach (var prop in properties)
            {
                var attribute = (ConfigurationPropertyAttribute)prop.GetCustomAttributes(true).FirstOrDefault(lAttribute => lAttribute is ConfigurationPropertyAttribute);
                if (attribute != null)
                {
                    if (attribute.IsEncrypted)
                    {
                        _configManager.SetEncryptionFlag(attribute.Key ?? prop.Name, true);
                    }

                    // Mappings are keyed by the C# property name, which GetPropertyValue and
                    // SetPropertyValue read from the lambda; Name holds the config key.
                    var propertyMapping = new PropertyMapping() { Name = attribute.Key ?? prop.Name };

                    var defaultAttribute = (DefaultValueAttribute)prop.GetCustomAttributes(true).FirstOrDefault(lAttribute => lAttribute is DefaultValueAttribute);
                    if (defaultAttribute != null)
                    {
                        propertyMapping.DefaultValue = defaultAttribute.Value;
                        propertyMapping.DefaultValueOnException = true;
                    }
                    _propertyMappings.Add(prop.Name, propertyMapping);
                }
            }

        }


    }

    /// <summary>
    /// Marks a settings property: Key replaces the property name as the config key, and IsEncrypted
    /// stores the value encrypted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigurationPropertyAttribute : Attribute
    {
        public string Key { get; }
        public bool IsEncrypted { get; }

        public ConfigurationPropertyAttribute()
        {
            Key = null;
            IsEncrypted = false;
        }

        public ConfigurationPropertyAttribute(bool isEncrypted)
        {
            Key = null;
            IsEncrypted = isEncrypted;
        }

        public ConfigurationPropertyAttribute(string key, bool isEncrypted = false)
        {
            Key = key;
            IsEncrypted = isEncrypted;
        }
    }


}
