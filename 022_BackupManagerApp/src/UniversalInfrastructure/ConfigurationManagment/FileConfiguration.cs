/*
 * Loads a configuration file from a given path through ConfigurationManager on first use, and
 * reloads it after the file changes on disk. The first read of Configuration opens the file and
 * starts a FileSystemWatcher on that one file. The watcher's Changed handler only sets a flag, and
 * the next read reopens the file under the lock. Dispose detaches and releases the watcher.
 */
using System;
using System.Configuration;
using System.IO;


namespace UniversalInfrastructure.ConfigurationManagment
{
    public class FileConfiguration : IDisposable
    {
        private readonly string    _configLocation;
        private readonly object    _locker = new object();
        private          Configuration _configuration;
        /// <summary>
        /// Set from the watcher callback without the lock, and cleared by the getter just before it
        /// reopens the file.
        /// </summary>
        private          bool      _needReRead;

        public FileConfiguration(string location)
        {
            _configLocation = location;
        }

        public void Dispose()
        {
            // No configuration means the getter never ran, so no watcher exists to release.
            if (_configuration == null)
                return;
            Watcher.Changed -= OnChanged;
            Watcher.Dispose();
            Watcher        = null;
            _configuration = null;
        }

        private FileSystemWatcher Watcher { get; set; }

        public Configuration Configuration
        {
            get
            {
                lock (_locker)
                {
                    if (_configuration == null || _needReRead)
                    {
                        // Cleared before reopening, so a change reported during the read causes
                        // another reload on the next access.
                        _needReRead = false;
                        var map = new ExeConfigurationFileMap
                                   {
                                       ExeConfigFilename = _configLocation
                                   };
                        _configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

                        // Created only on the first load; later reloads keep the same watcher.
                        if (Watcher == null)
                        {
                            var directory = Path.GetDirectoryName(Path.GetFullPath(_configLocation));
                            var fileName  = Path.GetFileName(_configLocation);
                            Watcher = new FileSystemWatcher(directory, fileName)
                                       {
                                           NotifyFilter = NotifyFilters.Size
                                                          | NotifyFilters.LastWrite
                                                          | NotifyFilters.CreationTime
                                       };
                            Watcher.Changed               += OnChanged;
                            Watcher.EnableRaisingEvents   =  true;
                        }
                    }
                    return _configuration;
                }
            }
        }

        private void OnChanged(object source, FileSystemEventArgs e)
        {
            _needReRead = true;
        }
    }
}
