/*
 * Reads and writes appSettings values of one configuration file opened through FileConfiguration,
 * with every access taken under a single lock. Keys flagged through SetEncryptionFlag are stored
 * AES-encrypted as text of space-separated "0x"-prefixed hex bytes. Reading a flagged key whose
 * stored value is still plain text returns that value and rewrites the file with the encrypted
 * form. Writes either edit the file directly as XML or go through the Configuration API, as chosen
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace UniversalInfrastructure.ConfigurationManagment
{
    public class ConfigManager : IDisposable
    {
        /// <summary>
        /// AES key and IV shared by Encrypt and Decrypt; a GUID supplies exactly the 16 bytes each
        /// needs.
        /// </summary>
        private static readonly byte[] Key = new Guid("00000000-0000-0000-0000-000000000000").ToByteArray();
        private static readonly byte[] Vector = new Guid("00000000-0000-0000-0000-000000000000").ToByteArray();

        private readonly object _locker = new object();
        /// <summary>
        /// Config keys whose values must be stored encrypted; SetEncryptionFlag keeps each key at
        /// most once.
        /// </summary>
        private readonly IList<string> _encryptedKeysList = new List<string>();
        private FileConfiguration _fileConfiguration;

        /// <summary>
        /// The indexer already holds _locker when it reads this property; Monitor locks are
        /// reentrant, so the nested lock does not block.
        /// </summary>
        private Configuration Configuration
        {
            get
            {
                lock (_locker)
                {
                    return _fileConfiguration.Configuration;
                }
            }
        }

        private readonly string _configLocation;
        private readonly bool _isSaveUsingXDocument;

        public ConfigManager(string pathName, bool isSaveUsingXDocument)
        {
            _isSaveUsingXDocument = isSaveUsingXDocument;
            _configLocation = pathName;
            _fileConfiguration = new FileConfiguration(_configLocation);
        }

        public void Dispose()
        {
            if (_fileConfiguration == null)
                return;

            _fileConfiguration.Dispose();
            _fileConfiguration = null;
        }

        internal void SetEncryptionFlag(string key, bool isEncrypted)
        {
            if (isEncrypted)
            {
                if (_encryptedKeysList.Contains(key))
                    return;

                _encryptedKeysList.Add(key);
            }
            else
                _encryptedKeysList.Remove(key);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing key; ConfigurationBase relies on that
        /// exception to fall back to defaults.
        /// </summary>
        internal string this[string key]
        {
            get
            {
                lock (_locker)
                {
                    var config = Configuration;

                    var setting = config.AppSettings.Settings[key];
                    if (setting == null)
                        throw new KeyNotFoundException(key);

                    var value = setting.Value;
                    if (!_encryptedKeysList.Contains(key))
                        return value;

                    // A flagged key that still holds plain text is encrypted in place on first
                    // read, while the plain value is returned to the caller.
                    if (!StringEncrypted(value))
                    {
                        if (_isSaveUsingXDocument)
                        {
                            SaveUsingXDocument(key, Encrypt(value), _configLocation);
                        }
                        else
                        {
                            config.AppSettings.Settings[key].Value = Encrypt(value);
                            config.Save();
                        }

                        return value;
                    }
                    return Decrypt(value);
                }
            }
            set
            {
                lock (_locker)
                {
                    // The XML path is used only when the file already exists; otherwise the
                    // Configuration API adds the key if it is missing and saves.
                    if (_isSaveUsingXDocument && File.Exists(_configLocation))
                    {
                        SaveUsingXDocument(key, !_encryptedKeysList.Contains(key) ? value : Encrypt(value), _configLocation);
                        return;
                    }
                    var config = Configuration;

                    if (config.AppSettings.Settings[key] == null)
                        config.AppSettings.Settings.Add(key, "");

                    config.AppSettings.Settings[key].Value = !_encryptedKeysList.Contains(key) ? value : Encrypt(value);
                    // Modified mode writes only the settings that changed.
                    config.Save(ConfigurationSaveMode.Modified);
                }
            }
        }

        public ConfigurationSection GetConfigurationSection(string name)
        {
            lock (_locker)
            {
                return Configuration.GetSection(name);
            }
        }

        /// <summary>
        /// BinaryWriter writes a length prefix followed by the UTF-8 bytes, and zero bytes pad the
        /// result to whole 16-byte blocks because AES padding is disabled. For example, 20 bytes
        /// leave remainder 4, so the buffer grows to 20 + 16 - 4 = 32. The cipher bytes are then
        /// rendered as "0x" hex tokens.
        /// </summary>
        private static string Encrypt(string value)
        {
            byte[] source;
            using (var stream = new MemoryStream())
            {
                new BinaryWriter(stream).Write(value);
                source = stream.ToArray();
            }
            int paddingLength;
            Math.DivRem(source.Length, (int)16, out paddingLength);
            if (paddingLength != 0)
            {
                var source2 = new byte[(source.Length + 16) - paddingLength];
                for (var i = 0; i < source.Length; i++)
                {
                    source2[i] = source[i];
                }
                source = source2;
            }
            var cryptoServiceProvider = new AesCryptoServiceProvider();
            cryptoServiceProvider.Padding = PaddingMode.None;
            using (var transform = cryptoServiceProvider.CreateEncryptor(Key, Vector))
            {
                using (var stream2 = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(stream2, transform, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(source, 0, source.Length);
                        source = stream2.ToArray();
                    }
                }
            }
            // BitConverter gives "1F-A0", which becomes "0x1F 0xA0"; StringEncrypted recognizes
            // exactly this shape.
            return BitConverter.ToString(source)
                .Split('-')
                .Aggregate("", (str1, str2) => str1 + " 0x" + str2)
                .Trim();
        }

        /// <summary>
        /// Matches one or more "0xHH" tokens separated by single spaces; blank or differently
        /// shaped values count as plain text.
        /// </summary>
        private static bool StringEncrypted(string data)
        {
            return !string.IsNullOrWhiteSpace(data) && new Regex(@"^((0x){1}[0-9A-Fa-f]{2} )*((0x){1}[0-9A-Fa-f]{2}){1}$")
                .IsMatch(data);
        }

        /// <summary>
        /// Reverses Encrypt: it strips "0x", parses each hex token, and decrypts the whole buffer.
        /// The length prefix read by BinaryReader then stops before the zero padding.
        /// </summary>
        private static string Decrypt(string value)
        {
            var source = value.Replace("0x", "").Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => Convert.ToByte(e, 16))
                .ToArray();
            var cryptoServiceProvider = new AesCryptoServiceProvider();
            cryptoServiceProvider.Padding = PaddingMode.None;
            using (var transform = cryptoServiceProvider.CreateDecryptor(Key, Vector))
            {
                using (var stream = new MemoryStream(source))
                {
                    using (var cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read))
                    {
                        var data = new byte[source.Length];
                        cryptoStream.Read(data, 0, data.Length);
                        source = data;
                    }
                }
            }
            using (var reader = new BinaryReader(new MemoryStream(source)))
            {
                return reader.ReadString();
            }
        }

        /// <summary>
        /// Loads the file, or builds a skeleton with an empty appSettings element if the file is
        /// missing. It updates the first add element whose key matches case-sensitively, or appends
        /// a new one, and saves. A document without appSettings is left unchanged, and any
        /// exception is discarded.
        /// </summary>
        private static void SaveUsingXDocument(string key, string value, string configFile)
        {
            try
            {
                var xDocument = File.Exists(configFile) ? XDocument.Load(configFile) : new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("configuration", new XElement("appSettings")));

                var appSettings = xDocument.Root?.Element("appSettings");
                if (appSettings == null)
                {
                    return;
                }

                var keyNode = appSettings.Elements("add").FirstOrDefault(x => x.Attribute("key").Value == key);
                if (keyNode != null)
                    keyNode.Attribute("value").Value = value;
                else
                    appSettings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", value)));

                xDocument.Save(configFile);
            }
            catch
            {
            }
        }
    }
}
