/*
 * Locates the local SQL Server instance that holds the application's databases, then queries them.
 * SetServerPresent first tries the running instance whose name contains the default instance name,
 * then probes the other instances in parallel. It adopts an instance that lists a database
 * matching the default name. Success raises ServerPresentChanged; failure raises ServerSearchError
 * carrying LastException. GetWebIds and the other members work on the chosen ServerPresent, so
 * SetServerPresent must run first.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SqlExtensions.MS
{
    public class PelterelLocalMachine : LocalMachine
    {
		/// <summary>
		/// Guards the shared errors list, which the parallel tasks in SetServerPresent append to.
		/// </summary>
		private readonly object _lockErrors = new object();
        public const string DefaultDbName = "UniversalCPR";
        public const string UserId = "<db-user>";
        public const string Pwd = "<db-password>";
        public const string DefaultInstanceName = "ANXSQLSERVER";
        public const string BusinessCenterTableName = "Business_Center";

        private LocalServerPresent _serverPresent;

        public LocalServerPresent ServerPresent
        {
            get { return _serverPresent; }
            private set
            {
                // Skips the notification when the same object is assigned again.
                if (_serverPresent == value)
                    return;
                _serverPresent = value;
                RaisePropertyChanged(@"ServerPresent");
            }
        }

        public event EventHandler ServerPresentChanged;
        public event ErrorEventHandler ServerSearchError;

        public void SetServerPresent()
        {
            // Clears the backing field directly, so resetting it raises no property-change
            // notification.
            _serverPresent = null;
            var errors = new List<Exception>();
            var instances = GetServerInstances(false);
            // A null result with no recorded exception means the registry key was missing or no
            // instance started within the wait. Both cases are reported as SQL Server not
            // installed.
            if (instances == null && LastException == null)
            {
                LastException = new Exception("MS SQL Server is not installed");
            }
            if (LastException != null)
            {
                ServerSearchError?.Invoke(this, new ErrorEventArgs(LastException));
                return;
            }
            // Matches by substring, so a name such as ANXSQLSERVER2 also qualifies; only the first
            // match is tried here.
            var srv = instances.FirstOrDefault(item => item.InstanceName.Contains(DefaultInstanceName));
            if (srv != null)
            {
                var ls = LocalServerPresent.CreateServerPresent(srv, UserId, Pwd, DefaultDbName);
                if (ls.LastException == null)
                {
                    if (ls.DatabaseList != null && ls.DatabaseList.Length > 0)
                    {
                        ServerPresent = ls;
                        ServerPresentChanged?.Invoke(this, null);
                        return;
                    }
                }
                else
                {
                    errors.Add(ls.LastException);
                }
            }
            // Each remaining instance is probed on its own task, and only a task that still sees
            // ServerPresent as null assigns it.
            var tasks = new List<Task>();
            foreach (var instance in instances)
            {
                if (instance == srv)
                {
                    continue;
                }
                tasks.Add(Task.Run(() =>
                                   {
                                       var ls = LocalServerPresent.CreateServerPresent(instance, UserId, Pwd, DefaultDbName);
                                       if (ls.LastException == null)
                                       {
                                           if (ServerPresent == null && ls.DatabaseList != null && ls.DatabaseList.Length > 0)
                                           {
                                               ServerPresent = ls;
                                               ServerPresentChanged?.Invoke(this, null);
                                           }
                                       }
                                       else
                                       {
                                           lock (_lockErrors)
                                           {
                                               errors.Add(ls.LastException);
                                           }
                                       }
                                   }));
            }
            // Waits for every probe to finish, so the errors list is complete before it is
            // wrapped.
            Task.WaitAll(tasks.ToArray());
            if (_serverPresent != null)
                return;
            // An empty errors list here means the instances answered but none held a matching
            // database.
            LastException = new AggregateException("UO Data Server is not found", errors);
            ServerSearchError?.Invoke(this, new ErrorEventArgs(LastException));
        }

        public DatabasePresent[] GetDatabasePresentList()
        {
            return ServerPresent.GetDatabasePresentList(UserId, Pwd);
        }

        /// <summary>
        /// Maps each database that has the Business_Center user table to the WebID from that
        /// table's first returned row. Databases without the table are left out, and an empty table
        /// maps to null.
        /// </summary>
        public Dictionary<DatabasePresent, string> GetWebIds()
        {
            if (ServerPresent == null)
            {
                throw new InvalidOperationException("ServerPresent is not assigned. First execute SetServerPresent()");
            }

            var res = new Dictionary<DatabasePresent, string>();
            var list = GetDatabasePresentList();
            foreach (var dbPres in list)
            {
                using (var connection = new SqlConnection($"Data Source={ServerPresent.ServerName};Initial Catalog={dbPres.Name};Persist Security Info=True;User ID={UserId};Password={Pwd}"))
                {
                    connection.Open();
                    string command = $@"select name from sys.objects where name = '{BusinessCenterTableName}' and type = 'U'";
                    using (SqlCommand sqlCommand = new SqlCommand(command, connection))
                    {
                        string tableName = sqlCommand.ExecuteScalar() as string;
                        // The continue leaves the using block, which closes this database's
                        // connection before the next one is opened.
                        if (string.IsNullOrEmpty(tableName))
                            continue;
                    }
                    command = $@"select WebID from {BusinessCenterTableName}";
                    using (SqlCommand sqlCommand = new SqlCommand(command, connection))
                    {
                        string webId = sqlCommand.ExecuteScalar() as string;
                        res.Add(dbPres, webId);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns false when no server has been chosen, without touching any service.
        /// </summary>
        public bool RestartSqlServerInstance()
        {
            return ServerPresent != null && RestartSqlServer(ServerPresent.InstanceName);
        }
    }
}
