/*
 * Extends an instance description with a full server name and the names of the databases found on
 * it. Both factory methods connect through SqlServer to fill DatabaseList and copy that call's
 * LastException. A failed connection therefore leaves DatabaseList null with the error recorded.
 * Setting ServerName or ExtendedPhrase recomputes ExtendedName.
 */
using System;
using System.Linq;

namespace SqlExtensions.MS
{
    public class LocalServerPresent : ServerInstancePresent
    {
        private string _serverName;
        private string _extendedName;
        private string _extendedPhrase;
        private string[] _databaseList;

        /// <summary>
        /// Builds the server name from the machine name and the instance name joined by a
        /// backslash, so instance ANX on machine PC1 gives PC1\ANX. It lists only databases whose
        /// names contain dbNameSubStr.
        /// </summary>
        public static LocalServerPresent CreateServerPresent(ServerInstancePresent instance, string userId, string password, string dbNameSubStr = "")
        {
            var lsp = new LocalServerPresent
                      {
                          InstanceName = instance.InstanceName,
                          CurrentVersion = instance.CurrentVersion,
                          ProtocolList = instance.ProtocolList,
                          ServerName = $@"{Environment.MachineName}\{instance.InstanceName}"
                      };
            var sqlServer = new SqlServer(lsp.ServerName);
            lsp.DatabaseList = sqlServer.GetDataBaseList(userId, password, dbNameSubStr);
            lsp.LastException = sqlServer.LastException;
            return lsp;
        }

        /// <summary>
        /// Uses the given server name as is, leaving InstanceName, CurrentVersion and ProtocolList
        /// unset.
        /// </summary>
        public static LocalServerPresent CreateServerPresent(string serverName, string userId, string password, string dbNameSubStr = "")
        {
            var lsp = new LocalServerPresent
                      {
                          ServerName = serverName,
                      };
            var sqlServer = new SqlServer(lsp.ServerName);
            lsp.DatabaseList = sqlServer.GetDataBaseList(userId, password, dbNameSubStr);
            lsp.LastException = sqlServer.LastException;
            return lsp;
        }

        /// <summary>
        /// Opens a separate connection per database to look up its logical file name. DatabaseList
        /// must be non-null, because Select over a null source throws.
        /// </summary>
        public DatabasePresent[] GetDatabasePresentList(string userId, string password)
        {
            var sqlServer = new SqlServer(ServerName);
            return _databaseList.Select(item => new DatabasePresent{
                                                                       Name = item,
                                                                       LogicalFileName = sqlServer.GetLogicalFileName(userId, password, item)
                                                                   }).ToArray();
        }

        public string ServerName
        {
            get { return _serverName; }
            private set
            {
                _serverName = value;
                NotifyPropertyChanged(@"ServerName");
                GenerateExtendedName();
            }
        }

        public string ExtendedName
        {
            get { return _extendedName; }
            private set
            {
                _extendedName = value;
                NotifyPropertyChanged(@"ExtendedName");
            }
        }

        public string ExtendedPhrase
        {
            get { return _extendedPhrase; }
            set
            {
                _extendedPhrase = value;
                NotifyPropertyChanged(@"ExtendedPhrase");
                GenerateExtendedName();
            }
        }

        public string[] DatabaseList
        {
            get { return _databaseList; }
            private set
            {
                _databaseList = value;
                NotifyPropertyChanged(@"DatabaseList");
            }
        }

        /// <summary>
        /// Appends the phrase in parentheses when one is set. For example, PC1\ANX with phrase main
        /// gives PC1\ANX (main), while an empty or null phrase gives the server name alone.
        /// </summary>
        private void GenerateExtendedName()
        {
            var ep = string.IsNullOrEmpty(_extendedPhrase)
                         ? string.Empty
                         : $" ({_extendedPhrase})";
            ExtendedName = _serverName + ep;
        }
    }
}
