using System;
using System.Collections.Generic;
using System.Linq;
using Veldenia.Models;

namespace Client.Base.Resources
{
    /// <summary>
    /// One server entry from the server list file.
    /// </summary>
    public class DbDescription
    {
        public bool IsDefault { get; set; }
        public string ServerName { get; set; }
        public string IpAddress { get; set; }
        public string ServerVersion { get; set; }
        public string DatabaseName { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// The configured service machine, else the machine part of ServerName ("HOST\SQL2019" gives "HOST").
        /// </summary>
        public string ServerMachineName
        {
            get
            {
                var machineNameFromConfig = ConfigurationHelper.ServiceMachineName;
                return !string.IsNullOrEmpty(machineNameFromConfig) ? machineNameFromConfig : ServerName?.Split('\\')[0];
            }
        }

        public string TotalName => ServerName + (string.IsNullOrEmpty(DatabaseName) ? string.Empty : $@" ({DatabaseName})");

        public string ConnectionString => UniversalCPR.BuildConnectionString(ServerName, string.IsNullOrEmpty(DatabaseName) ? ConfigurationHelper.DefaultDataBaseName : DatabaseName);

        /// <summary>
        /// The plain SQL Server part of ConnectionString, for code that is not Entity Framework.
        /// </summary>
        public string SqlConnectionString => new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder(ConnectionString).ProviderConnectionString;

        /// <summary>
        /// Each non-empty line holds six tab-separated fields: default flag, server, IP address,
        /// server version, database, display name. A flag that does not parse counts as false.
        /// </summary>
        public static List<DbDescription> Parse(string content)
        {
            return content.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(item =>
                {
                    var fields = item.Split('\t');
                    bool.TryParse(fields[0], out var isDefault);
                    return new DbDescription
                    {
                        IsDefault = isDefault,
                        ServerName = fields[1],
                        IpAddress = fields[2],
                        ServerVersion = fields[3],
                        DatabaseName = fields[4],
                        DisplayName = fields[5]
                    };
                }).ToList();
        }
    }
}
