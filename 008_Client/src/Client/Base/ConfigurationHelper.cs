using System;
using System.Configuration;
using System.IO;

namespace Client.Base
{
    /// <summary>
    /// Readers of the client's appSettings.
    /// </summary>
    public static class ConfigurationHelper
    {
        public static string GetString(string key) => ConfigurationManager.AppSettings[key];

        public static bool GetBoolean(string key, bool defaultValue = false) => bool.TryParse(GetString(key), out var value) ? value : defaultValue;

        public static int GetInt(string key, int defaultValue) => int.TryParse(GetString(key), out var value) ? value : defaultValue;

        public static string DefaultDataBaseName => GetString(nameof(DefaultDataBaseName)) ?? "UniversalCPR";

        /// <summary>
        /// Machine of the UniversalService; empty means the SQL server's machine.
        /// </summary>
        public static string ServiceMachineName => GetString(nameof(ServiceMachineName));

        /// <summary>
        /// The server list file: one server a line (see DbDescription.Parse); relative to the program folder.
        /// </summary>
        public static string SrvDataBasesFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetString(nameof(SrvDataBasesFile)) ?? "SrvDataBases.txt");

        /// <summary>
        /// Seconds to wait before locking again after an error.
        /// </summary>
        public static int DelayAfterLockingError => GetInt(nameof(DelayAfterLockingError), 10);

        public static int DelayAfterNotificationsError => GetInt(nameof(DelayAfterNotificationsError), 10);
    }
}
