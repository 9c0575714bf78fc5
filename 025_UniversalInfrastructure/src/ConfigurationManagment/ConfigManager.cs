/*
 * Reads and writes appSettings values in one config file and encrypts the values of keys flagged
 * through SetEncryptionFlag. Reads go through FileConfiguration, which reloads the file after it
 * changes on disk. Writes use either an XDocument edit of the file or the Configuration API,
 * chosen at construction. Encrypted values are stored as AES blocks written out as space-separated
 * 0xNN tokens. A flagged key that still holds plain text is encrypted in the file on its first
 * read. Indexer and section access hold one lock, and the nested lock taken by the Configuration
 * property works because Monitor locks are reentrant.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using UniversalInfrastructure.ConfigurationManagment;

namespace UniversalInfrastructure.ConfigurationManagment
{
    public class ConfigManager : IDisposable
    {
        // 16 bytes, 128 bits
        private static readonly byte[] Key = new Guid("11111111-1111-1111-1111-111111111111").ToByteArray();

        // 16 bytes, 128 bits
        private static readonly byte[] Vector = new Guid("22222222-2222-2222-2222-222222222222").ToByteArray();

        /// <summary>
        /// Dispose sets this to null; any later access to Configuration then throws
        /// NullReferenceException.
        /// </summary>
        private FileConfiguration _fileConfiguration;
        private readonly string _configLocation;
        private readonly bool _isSaveUsingXDocument;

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

        private readonly object _locker = new object();

        /// <summary>
        /// Holds the keys whose values are stored encrypted; matching is exact and case-sensitive.
        /// </summary>
        private readonly IList<string> _encryptedKeysList = new List<string>();

        public ConfigManager(string pathName, bool isSaveUsingXDocument)
        {
            _isSaveUsingXDocument = isSaveUsingXDocument;
            _configLocation = pathName;
            _fileConfiguration = new FileConfiguration(_configLocation);
        }

        public void Dispose()
        {
            if (_fileConfiguration == null)
            {
                return;
            }

            _fileConfiguration.Dispose();
            _fileConfiguration = null;
        }

        /// <summary>
        /// Keeps each key at most once; clearing the flag makes later reads return the stored text
        /// unchanged.
        /// </summary>
        internal void SetEncryptionFlag(string key, bool isEncrypted)
        {
            if (isEncrypted)
            {
                if (_encryptedKeysList.Contains(key))
                {
                    return;
                }

                _encryptedKeysList.Add(key);
            }
            else
            {
                _encryptedKeysList.Remove(key);
            }
        }

        internal string this[string key]
        {
            get
            {
                lock (_locker)
                {
                    var configuration = Configuration;
                    var keyValueConfigurationElement = configuration.AppSettings.Settings[key];

                    // A missing key throws KeyNotFoundException, which ConfigurationBase catches
                    // to apply a default.
                    if (keyValueConfigurationElement == null)
                    {
                        throw new KeyNotFoundException(key);
                    }
                    var value = keyValueConfigurationElement.Value;

                    if (!_encryptedKeysList.Contains(key))
                    {
                        return value;
                    }

                    // A flagged key that still holds plain text is rewritten encrypted in the
                    // file, but this call returns the plain value; later reads take the Decrypt
                    // path.
                    if (!StringEncrypted(value))
                    {
                        if (_isSaveUsingXDocument)
                        {
                            SaveUsingXDocument(key, Encrypt(value), _configLocation);
                        }
                        else
                        {
                            configuration.AppSettings.Settings[key].Value = Encrypt(value);
                            configuration.Save();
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
                    // The XDocument route is taken only when the file already exists; otherwise
                    // the Configuration API adds the key if it is missing and saves only modified
                    // elements.
                    if (_isSaveUsingXDocument && System.IO.File.Exists(_configLocation))
                    {
                        SaveUsingXDocument(key, !_encryptedKeysList.Contains(key) ? value : Encrypt(value), _configLocation);
                    }
                    else
                    {
                        var configuration = Configuration;
                        var keyValueConfigurationElement = configuration.AppSettings.Settings[key];
                        if (keyValueConfigurationElement == null)
                        {
                            configuration.AppSettings.Settings.Add(key, "");
                        }
                        configuration.AppSettings.Settings[key].Value = !_encryptedKeysList.Contains(key) ? value : Encrypt(value);
                        configuration.Save(ConfigurationSaveMode.Modified);
                    }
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
        
        private static string Encrypt(string value)
        {
            byte[] encrypted;

            using (var memoryStream = new MemoryStream())
            {
                var binaryWriter = new BinaryWriter(memoryStream);
                binaryWriter.Write(value);
                encrypted = memoryStream.ToArray();
            }

            int remaining;
            // BinaryWriter wrote a length prefix followed by UTF-8 bytes. With PaddingMode.None,
            // AES needs whole 16-byte blocks, so the buffer is extended with zero bytes. Example:
            // "abc" gives 1 prefix byte plus 3, so 4 bytes; remaining is 4, and the new size is 4
            // + 16 - 4 = 16.
            Math.DivRem(encrypted.Length, 16, out remaining);
            if (remaining != 0)
            {
                var newBytes = new byte[encrypted.Length + 16 - remaining];
                for (var i = 0; i < encrypted.Length; i++)
                {
                    newBytes[i] = encrypted[i];
                }
                encrypted = newBytes;
            }

            var aes = new AesCryptoServiceProvider { Padding = PaddingMode.None };
            using (var encryptor = aes.CreateEncryptor(Key, Vector))
            using (var memoryStream = new MemoryStream())
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                cryptoStream.Write(encrypted, 0, encrypted.Length);
                encrypted = memoryStream.ToArray();
            }

            // Each cipher byte becomes an uppercase "0xNN" token. The fold puts a space before
            // every token and Trim drops the leading one, so bytes 0A and FF give "0x0A 0xFF".
            return BitConverter.ToString(encrypted).Split('-').Aggregate(string.Empty, (str1, str2) => str1 + " 0x" + str2).Trim();
        }

        private static bool StringEncrypted(string data)
        {
            // Matches one or more tokens of 0x plus two hex digits, separated by single spaces,
            // with nothing else around them; a plain value written in exactly that form is also
            // treated as encrypted.
            return !string.IsNullOrWhiteSpace(data) && new System.Text.RegularExpressions.Regex(@"^((0x){1}[0-9A-Fa-f]{2} )*((0x){1}[0-9A-Fa-f]{2}){1}$").IsMatch(data);
        }

        private static string Decrypt(string value)
        {
            // Reverses the text form: dropping "0x" and splitting on spaces turns "0x0A 0xFF" back
            // into bytes 0A and FF.
            var encrypted = value
                .Replace("0x", "")
                .Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => Convert.ToByte(e, 16))
                .ToArray();

            var aes = new AesCryptoServiceProvider { Padding = PaddingMode.None };
            using (var decryptor = aes.CreateDecryptor(Key, Vector))
            using (var stream = new MemoryStream(encrypted))
            using (var cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
            {
                var tmp = new byte[encrypted.Length];
                cryptoStream.Read(tmp, 0, tmp.Length);
                encrypted = tmp;
            }

            // ReadString reads the length prefix first, so the zero bytes that Encrypt appended
            // after the string are ignored.
            using (var binaryReader = new BinaryReader(new MemoryStream(encrypted)))
            {
                return binaryReader.ReadString();
            }
        }

        private static void SaveUsingXDocument(string key, string value, string configFile)
        {
            try
            {
                // A missing file is replaced by a minimal configuration/appSettings skeleton
                // before the key is set.
                var xDocument = File.Exists(configFile)
                    ? XDocument.Load(configFile)
                    : new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("configuration",
                            new XElement("appSettings")));
                
                var appSettings = xDocument.Root?.Element("appSettings");
                // If the root has no appSettings element, the value is not saved and nothing
                // signals it.
                if (appSettings == null) return;

                // Keys are matched exactly here; an add element that lacks a key attribute throws,
                // and the catch below turns that into a silent return.
                var existingElement = appSettings.Elements("add")
                    .FirstOrDefault(x => x.Attribute("key").Value == key);

                if (existingElement != null)
                {
                    existingElement.Attribute("value").Value = value;
                }
                else
                {
                    appSettings.Add(
                        new XElement("add",
                            new XAttribute("key", key),
                            new XAttribute("value", value)));
                }
                xDocument.Save(configFile);
            }
            catch
            {
                // Every failure is swallowed, so callers get no sign that the value was not
                // stored.
                return;
            }
        }
    }
}
