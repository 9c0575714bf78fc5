/*
 * Base for typed settings classes whose properties carry ConfigurationPropertyAttribute and,
 * optionally, DefaultValueAttribute. The path-based constructor first makes sure the .config file
 * exists and holds an appSettings entry for each attributed property. Init then maps each property
 * name to its key, its default and its encryption flag on a ConfigManager that edits the file as
 * XML. GetPropertyValue and SetPropertyValue take a lambda that reads a property, resolve it to
 * its key, and convert between the stored string and a small set of supported types.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;

namespace UniversalInfrastructure.ConfigurationManagment
{
    public class ConfigurationBase : IDisposable
    {
        private readonly string _pathConfig;
        /// <summary>
        /// Keyed by the property name, not by the config key.
        /// </summary>
        private readonly IDictionary<string, PropertyMapping> _propertyMappings = new Dictionary<string, PropertyMapping>();

        private ConfigManager _configManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationBase"/> class.
        /// </summary>
        /// <param name="configFor">The config file assembly.</param>
        protected ConfigurationBase(Assembly configFor)
        {
            // For example, "C:\app\Svc.exe" gives "C:\app\Svc.exe.config". This constructor does
            // not call CheckAndCreate, so keys are neither created nor filled in.
            _pathConfig = configFor.Location + ".config";
            _configManager = new ConfigManager(_pathConfig, true);
            // Init runs after the ConfigManager exists because it registers encryption flags on
            // it.
            Init();
        }

        protected ConfigurationBase(string pathName = @"c:\Program Files\Pelterel\Universal CPR\EDTService\UniversalService\Service\UniversalService.manual")
        {
            // ".config" is appended to the given path. CheckAndCreate runs before the
            // ConfigManager is built, so the manager opens a file that already contains every
            // declared key.
            _pathConfig = pathName + ".config";
            CheckAndCreate();
            _configManager = new ConfigManager(_pathConfig, true);
            Init();
        }

        public void Dispose()
        {
            if (_configManager == null)
                return;

            _configManager.Dispose();
            _configManager = null;
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="projection">The projection.</param>
        protected TProperty GetPropertyValue<TProperty>(Expression<Func<TProperty>> projection)
        {
            // The lambda body must be a plain member access such as () => Port; other shapes throw
            // InvalidCastException, and a property without the attribute is missing from the
            // dictionary.
            var member = (MemberExpression)projection.Body;
            var mapping = _propertyMappings[member.Member.Name];
            try
            {
                // Only a missing key triggers the default; parse failures from ConvertTo propagate
                // to the caller.
                return ConvertTo<TProperty>(_configManager[mapping.Name]);
            }
            catch (KeyNotFoundException)
            {
                if (mapping.DefaultValueOnException)
                {
                    // The boxed default must match TProperty exactly; for example, DefaultValue(5)
                    // boxes an int, which works for an int property but throws
                    // InvalidCastException for a uint property.
                    return (TProperty)mapping.DefaultValue;
                }
                throw;
            }
        }

        /// <summary>
        /// Sets the property value.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="projection">The projection.</param>
        /// <param name="val">The val.</param>
        protected void SetPropertyValue<TProperty>(Expression<Func<TProperty>> projection, object val)
        {
            var member = (MemberExpression)projection.Body;
            var mapping = _propertyMappings[member.Member.Name];
            // A null val throws NullReferenceException here before anything is read.
            var strVal = val.ToString();
            try
            {
                // When the stored value converts to the same text, for example stored "5" and new
                // value 5, the file is not rewritten. Any read or conversion error is ignored, and
                // the write proceeds.
                if (ConvertTo<TProperty>(_configManager[mapping.Name]).ToString().Equals(strVal)) return;
            }
            catch (Exception)
            {
            }
            _configManager[mapping.Name] = strVal;
        }

        /// <summary>
        /// Gets the config section.
        /// </summary>
        /// <param name="name">The name.</param>
        protected ConfigurationSection GetConfigurationSection(string name)
        {
            return _configManager.GetConfigurationSection(name);
        }

        /// <summary>
        /// Converts to.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">The data.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        private static T ConvertTo<T>(string data)
        {
            // Supports string, UInt16, Int32, UInt32, Boolean, any enum and double; any other type
            // throws NotSupportedException. Integer and boolean parsing uses the current culture,
            // and Enum.Parse accepts case-sensitive names or numbers.
            if (typeof(string) == typeof(T))
                return (T)((object)data);
            if (typeof(UInt16) == typeof(T))
                return (T)((object)UInt16.Parse(data));
            if (typeof(Int32) == typeof(T))
                return (T)((object)Int32.Parse(data));
            if (typeof(UInt32) == typeof(T))
                return (T)((object)UInt32.Parse(data));
            if (typeof(Boolean) == typeof(T))
                return (T)((object)Boolean.Parse(data));
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), data);
            if (typeof(double) == typeof(T))
                return (T)((object)ConvertToDouble(data));
            throw new NotSupportedException();
        }

        /// <summary>
        /// Commas become dots and parsing is culture-invariant, so "1,5" gives 1.5; a leading dot
        /// gets a zero prefix, so ".5" becomes "0.5". A thousands separator such as "1,000.5" would
        /// not parse.
        /// </summary>
        private static double ConvertToDouble(object data)
        {
            try
            {
                var s = data as string;
                return s == null
                           ? Convert.ToDouble(data)
                           : (s.StartsWith(".")
                                  ? double.Parse("0" + s.Replace(',', '.'),
                                                 NumberStyles.Float,
                                                 CultureInfo.InvariantCulture)
                                  : double.Parse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A missing file is created, together with its directory, with one add element per
        /// attributed property, using the DefaultValueAttribute text or an empty string. An
        /// existing file only gains keys that are missing and have a non-null default; existing
        /// values are never changed.
        /// </summary>
        private void CheckAndCreate()
        {
            if (!File.Exists(_pathConfig))
            {
                var path = Path.GetDirectoryName(Path.GetFullPath(_pathConfig));
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                var xDocument = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));

                var xConfiguration = new XElement("configuration");
                xDocument.Add(xConfiguration);

                var appSettings = new XElement("appSettings");
                xConfiguration.Add(appSettings);

                foreach (var propertyInfo in GetType().GetProperties())
                {
                    var attribute = propertyInfo.GetCustomAttributes(true).OfType<ConfigurationPropertyAttribute>().FirstOrDefault();

                    if (attribute == null) continue;

                    var defaultValue = string.Empty;
                    var configurationPropertyDefault = propertyInfo.GetCustomAttributes(true).OfType<System.ComponentModel.DefaultValueAttribute>().FirstOrDefault();
                    if (configurationPropertyDefault != null)
                    {
                        if (configurationPropertyDefault.Value != null)
                            defaultValue = configurationPropertyDefault.Value.ToString();
                    }

                    var key = !string.IsNullOrEmpty(attribute.Key) ? attribute.Key : propertyInfo.Name;
                    appSettings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", defaultValue)));
                }

                // XDocument.ToString omits the XML declaration, so the declaration is written out
                // explicitly.
                var xml = xDocument.Declaration + "\r\n" + xDocument;
                File.WriteAllText(_pathConfig, xml);
            }
            else
            {
                XDocument xDocument;
                XElement xAppSettings;
                try
                {
                    xDocument = XDocument.Load(_pathConfig);
                    XElement xRoot = xDocument.Root;
                    if (xDocument.Root == null)
                    {
                        File.Delete(_pathConfig);
                        CheckAndCreate();
                        return;
                    }

                    xAppSettings = XmlHelper.ElementByLocalName(xRoot, "appSettings", true);
                }
                catch
                {
                    // Any load failure keeps a ".bak" copy, overwriting an earlier one, then
                    // deletes the file and regenerates it from defaults.
                    File.Copy(_pathConfig, _pathConfig + ".bak", true);
                    File.Delete(_pathConfig);
                    CheckAndCreate();
                    return;
                }

                var isChanged = false;

                var xKeys = XmlHelper.ElementsByLocalName(xAppSettings, "add").ToArray();
                foreach (var propertyInfo in GetType().GetProperties())
                {
                    var attribute = propertyInfo.GetCustomAttributes(true).OfType<ConfigurationPropertyAttribute>().FirstOrDefault();

                    if (attribute == null) continue;

                    var key = !string.IsNullOrEmpty(attribute.Key) ? attribute.Key : propertyInfo.Name;

                    // Key presence is compared case-insensitively, so "port" satisfies a property
                    // mapped to "Port".
                    var isContainsKey = xKeys.Any(a => XmlHelper.AttributeByLocalName(a, "key", true).Value.ToLower() == key.ToLower());
                    if (!isContainsKey)
                    {
                        var defaultValue = string.Empty;
                        var configurationPropertyDefault = propertyInfo.GetCustomAttributes(true).OfType<System.ComponentModel.DefaultValueAttribute>().FirstOrDefault();
                        if (configurationPropertyDefault != null)
                        {
                            if (configurationPropertyDefault.Value != null)
                            {
                                defaultValue = configurationPropertyDefault.Value.ToString();

                                xAppSettings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", defaultValue)));

                                isChanged = true;
                            }
                        }
                    }
                }

                // The file is rewritten only when at least one key was added.
                if (!isChanged) return;

                var xml = xDocument.Declaration + "\r\n" + xDocument;
                File.WriteAllText(_pathConfig, xml);
            }
        }

        /// <summary>
        /// Builds a mapping for every attributed property. Only a null attribute Key falls back to
        /// the property name. A DefaultValueAttribute enables the fallback even when its value is
        /// null.
        /// </summary>
        private void Init()
        {
            foreach (var propertyInfo in GetType().GetProperties())
            {
                var attribute = propertyInfo.GetCustomAttributes(true).OfType <ConfigurationPropertyAttribute>().FirstOrDefault();

                if (attribute == null) continue;

                if (attribute.IsEncrypted)
                    _configManager.SetEncryptionFlag(attribute.Key ?? propertyInfo.Name, true);

                var value = new PropertyMapping { Name = attribute.Key ?? propertyInfo.Name };
                var configurationPropertyDefault = propertyInfo.GetCustomAttributes(true).OfType<System.ComponentModel.DefaultValueAttribute>().FirstOrDefault();
                if (configurationPropertyDefault != null)
                {
                    value.DefaultValue = configurationPropertyDefault.Value;
                    value.DefaultValueOnException = true;
                }

                _propertyMappings.Add(propertyInfo.Name, value);
            }
        }

        /// <summary>
        /// Holds the config key used with ConfigManager, the boxed default, and whether a missing
        /// key returns that default instead of rethrowing.
        /// </summary>
        private class PropertyMapping
        {
            public string Name
            {
                get;
                set;
            }
            public object DefaultValue
            {
                get;
                set;
            }
            public bool DefaultValueOnException
            {
                get;
                set;
            }
        }
    }
}
