/*
 * Opens a mapped exe configuration for one file on first use and reopens it after the file changes
 * on disk. The first load also starts a FileSystemWatcher on that file, whose Changed event only
 * raises a flag. The next Configuration read under the lock sees the flag and loads a fresh
 * object.
 */
using System;
using System.Configuration;
using System.IO;

namespace UniversalInfrastructure.ConfigurationManagment
{
    public class FileConfiguration : IDisposable
    {
        private readonly object _locker = new object();
        private readonly string _configLocation;
        private System.Configuration.Configuration _configuration;
        private bool _needReRead;
        private FileSystemWatcher Watcher { get; set; }

        public FileConfiguration(string location)
        {
            _configLocation = location;
        }

        public void Dispose()
        {
            // An instance that was never loaded has no watcher either, so there is nothing to
            // release.
            if (_configuration == null)
            {
                return;
            }
            Watcher.Changed -= OnChanged;
            Watcher.Dispose();
            Watcher = null;
            _configuration = null;
        }

        public System.Configuration.Configuration Configuration
        {
            get
            {
                lock (_locker)
                {
                    if (_configuration == null || _needReRead)
                    {
                        _needReRead = false;
                        var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = _configLocation };
                        _configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

                        if (Watcher == null)
                        {
                            // The watcher is created once and later reloads reuse it; resolving
                            // the full path lets a relative location give its folder.
                            var folder = Path.GetDirectoryName(Path.GetFullPath(_configLocation));
                            var filename = Path.GetFileName(_configLocation);

                            Watcher = new FileSystemWatcher(folder, filename)
                            {
                                NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime
                            };
                            Watcher.Changed += OnChanged;
                            Watcher.EnableRaisingEvents = true;
                        }
                    }

                    return _configuration;
                }
            }
        }

        /// <summary>
        /// Runs on a watcher thread and takes no lock; callers keep the old Configuration object
        /// until they read the property again.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            _needReRead = true;
        }
    }
}
