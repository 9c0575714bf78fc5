/*
 * One entry of the server/database list, filled from a line of the list file, with derived values
 * for display and for connecting.
 */
namespace UO_Recycle_Bin.Resources
{
    using Client.Base;
    using Veldenia.Models;

    public class DbDescription
    {
        public bool IsDefault { get; set; }
        public string ServerName { get; set; }
        public string IpAddress { get; set; }
        public string ServerVersion { get; set; }
        public string DatabaseName { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// A configured service machine name wins; otherwise the part before any backslash is used,
        /// so "SRV01\SQLEXPRESS" gives "SRV01" and a null ServerName gives null.
        /// </summary>
        public string ServerMachineName
        {
            get
            {
                var machineNameFromConfig = ConfigurationHelper.ServiceMachineName;
                if (!string.IsNullOrEmpty(machineNameFromConfig))
                {
                    return machineNameFromConfig;
                }

                return ServerName?.Split('\\')[0];
            }
        }

        public string TotalName
        {
            get
            {
                // E.g. server "SRV01" with database "Main" gives "SRV01 (Main)"; with no database
                // it gives just the server name.
                var databaseAppendix = string.IsNullOrEmpty(DatabaseName) ? string.Empty : $@" ({DatabaseName})";
                return ServerName + databaseAppendix;
            }
        }

        public string ConnectionString 
        {
            get
            {
                // An empty database name falls back to CommonData's default.
                var dataBaseName = string.IsNullOrEmpty(DatabaseName) ? CommonData.DefaultDataBaseName : DatabaseName;
                return UniversalCPR.BuildConnectionString(ServerName, dataBaseName);
            }
        }
    }
}
