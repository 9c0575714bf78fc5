/*
 * Finds local SQL Server instances and the matching databases on them, and checks whether this
 * machine meets the update prerequisites. Server discovery tries a UDP broadcast, then the
 * registry instance list, then a tab-separated file, stopping at the first source that returns
 * anything. Only running instances are queried, through Common.GetDbList, and each server is tried
 * with integrated security before the uouser login. When requested, every database found is also
 * provisioned with Common.CreateUser. EnableUpdate runs every check even after one fails and
 * collects all messages in the errors list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using ElteBex.Api.Model;
using ElteBex.Api.Utils;
using static ElteBex.Api.Visual.Delegates;
using Microsoft.Win32;
using System.IO;

namespace ElteBex.Api.DbWork
{
    public static class DbFinder
    {
        /// <summary>
        /// This login name matches the one written directly into Common's SQL batch and connection
        /// strings.
        /// </summary>
        public const string UoUser = "uouser";
        public const string UoPassword = "<password>";

        private const string MySqlServer = @"testhost.example\SQL2014";
        private const string MySqlDbName = "UniversalCPR";

        /// <summary>
        /// In test mode no servers are contacted, and a single fixed entry with version 12.0.5223.6
        /// is returned. Otherwise discovery runs, and withUserSet decides whether the login is
        /// provisioned on each database found.
        /// </summary>
        public static DatabaseInfo[] GetDatabases(bool withUserSet, bool testMode, Add2Log cbAdd2Log, bool allLike)
        {
            List<DatabaseInfo> dbList;
            if (testMode)
            {
                dbList = new List<DatabaseInfo>
                             {
                                 new DatabaseInfo
                                     {
                                         ServerName = MySqlServer,
                                         DbName = MySqlDbName,
                                         SqlVersion = new Version(12, 0, 5223, 6),
                                         Description = "UniversalCPR for test",
                                         ConnectionString = "Server=" + MySqlServer + ";Database=" + MySqlDbName + ";User ID=" + UoUser + ";Password=" + UoPassword
                                     }
                             };                
            }
            else
            {
                dbList = GetAllUoDatabases(withUserSet, allLike, cbAdd2Log);
            }
            return dbList.ToArray(); 
        }

        private class AuthMethod
        {
            public string Login { get; set; }
            public string Password { get; set; }
        }

        /// <summary>
        /// Order matters here. The empty login comes first, and GetDbList treats an empty user as
        /// integrated security, so Windows authentication is tried first. The uouser pair is used
        /// only when that first attempt throws.
        /// </summary>
        private static readonly AuthMethod[] AuthMethods = new[]
                                                               {
                                                                   new AuthMethod
                                                                       {
                                                                           Login = "",
                                                                           Password = ""
                                                                       },
                                                                   new AuthMethod
                                                                       {
                                                                           Login = UoUser,
                                                                           Password = UoPassword
                                                                       }
                                                               };

        private static List<DatabaseInfo> GetAllUoDatabases(bool withUserSet, bool allLike, Add2Log cbAdd2Log)
        {  // шукаємо на тих серверах, які запущено
            // A discovered server is kept only if UpdateUtils reports its instance as started. The
            // instance name is derived from the server's Name.
            var startedServers = GetServerList().Where(s => UpdateUtils.IsStartedSqlServer(UpdateUtils.GetSqlServerInstanceName(s.Name), cbAdd2Log)).ToArray();
            return GetAllUoDatabases(startedServers, withUserSet, allLike, cbAdd2Log);
        }

        /// <summary>
        /// For each server, the credential pairs are tried in order. An exception is logged and the
        /// next pair is tried. The first call that does not throw ends the loop, even if it found
        /// no databases. A server for which every pair throws contributes nothing.
        /// </summary>
        public static List<DatabaseInfo> GetAllUoDatabases(ServerInfo[] srvList, bool withUserSet, bool allLike, Add2Log cbAdd2Log = null)
        {
            var dbList = new List<DatabaseInfo>();
            foreach (var server in srvList)
            {
                foreach (var am in AuthMethods)
                {
                    try
                    {
                        var serverDbList = Common.GetDbList(server.Name, am.Login, am.Password, allLike, cbAdd2Log);
                        if (serverDbList.Any())
                        {
                            if (withUserSet)
                            {
                                foreach (var d in serverDbList)
                                {
                                    // Provisioning reuses the credentials that just succeeded, so
                                    // an empty login means CreateUser also connects with
                                    // integrated security.
                                    Common.CreateUser(am.Login, am.Password, server.Name, d, cbAdd2Log);
                                }
                            }
                            dbList.AddRange(serverDbList);
                            if (cbAdd2Log != null)
                                cbAdd2Log("serverName=" + server.Name + " dbList: " + string.Join("; ", serverDbList.Select(d => d.DbName)), false);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (cbAdd2Log != null)
                            cbAdd2Log("serverName=" + server.Name + ", Login=" + am.Login + ". Error: " + UpdateUtils.InnerMessage(ex), false);
                        continue;
                    }
                    // Reached only after GetDbList succeeded, so the remaining credential pairs
                    // are skipped for this server.
                    break;
                }
            }
            return dbList;
        }

        /// <summary>
        /// Each fallback source is consulted only when all earlier sources returned an empty list.
        /// </summary>
        public static List<ServerInfo> GetServerList()
        {
            var resultList = GetServerListUsingSockets();
            if (!resultList.Any())
                resultList = GetServerListByRegistry();
            if (!resultList.Any())
                resultList = GetServerListBySrvConnFile();
            return resultList;
        }

        /// <summary>
        /// Each non-empty line must have at least two tab-separated fields, and the second field is
        /// the server name. Repeated names are reduced to their first occurrence by exact,
        /// case-sensitive comparison.
        /// </summary>
        public static List<ServerInfo> GetServerListBySrvConnFile()
        {
            var resultList = new List<ServerInfo>();
            if (!File.Exists(Constants.SrvConnFile))
                return resultList;
            resultList = File.ReadAllText(Constants.SrvConnFile)
                .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                .Select(item => new { arr = item.Split('\t') })
                .Select(arrt => new ServerInfo() { Name = arrt.arr[1] } )
                .GroupBy(s => s.Name)
                .Select(g => g.First())
                .ToList();
            return resultList;
        }

        /// <summary>
        /// Sends a one-byte request to the broadcast address on UDP port 1434 and collects the
        /// replies. The first Receive waits up to 3 seconds. Later waits are cut to 300 ms, and the
        /// loop normally ends when a Receive times out. That timeout throws, and the empty catch
        /// absorbs it, keeping the list built so far.
        /// </summary>
        public static List<ServerInfo> GetServerListUsingSockets()
        {
            //get a socket
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            //allow broadcasting
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

            //set a time-out
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 3000);

            string machineName = Environment.MachineName;

            var srvList = new List<ServerInfo>();
            try
            {
                var sendBuffer = new byte[1] { 0x02 };
                IPEndPoint receiver = new IPEndPoint(IPAddress.Broadcast, 1434);
                socket.SendTo(sendBuffer, receiver);
                int receivedBytes = 0;
                var receiveBuffer = new byte[0x2000];
                do
                {
                    receivedBytes = socket.Receive(receiveBuffer);
                    // The reply text starts at byte 3, and its length is the 16-bit value in bytes
                    // 1 and 2, read with BitConverter.ToInt16.
                    string response = Encoding.ASCII.GetString(receiveBuffer, 3, BitConverter.ToInt16(receiveBuffer, 1));
                    var si = new ServerInfo();
                    string serverName = "";
                    string instanceName = "";
                    // The text is a sequence of key;value pairs, walked two items at a time with
                    // empty pieces dropped. A record is complete once both ServerName and
                    // InstanceName have been seen. For example,
                    // "ServerName;PC1;InstanceName;SQLEXPRESS" yields "PC1\SQLEXPRESS", while the
                    // default instance MSSQLSERVER yields "(local)". The state is then reset for
                    // the next record in the same reply.
                    var items = (from s in response.Split(';') where !string.IsNullOrEmpty(s) select s).ToArray();
                    for (int i = 0; i < items.Length; i += 2)
                    {
                        string key = items[i];
                        string value = items[i + 1];
                        switch (key.ToLower())
                        {
                            case "servername":
                                si.Name = value;
                                serverName = si.Name;
                                break;
                            case "instancename":
                                instanceName = value;
                                break;
                            case "version":
                                // не заметил, чтобы кто-то использовал эти данные, но если понадобится - то нужно перевести из hex в int.
                                break;
                        }
                        if (!string.IsNullOrEmpty(si.Name) && !string.IsNullOrEmpty(instanceName))
                        {
                            if (instanceName != "MSSQLSERVER")
                                si.Name += "\\" + instanceName;
                            else
                                si.Name = "(local)";
                            // Instances whose server name does not match this machine name
                            // (case-insensitive and trimmed), localhost or (local) are ignored, as
                            // are names already in the list.
                            if (serverName.ToLower().Trim() == machineName.ToLower().Trim() 
                                || serverName.ToLower() == "localhost" 
                                || serverName.ToLower() == "(local)")
                            {
                                if (srvList.All(s => s.Name != si.Name))
                                    srvList.Add(si);
                            }

                            si = new ServerInfo();
                            instanceName = string.Empty;
                            serverName = string.Empty;
                        }
                    }
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 300);
                } while (receivedBytes != 0);
            }
            catch (Exception)
            {
            }
            finally
            {
                socket.Close();
            }

            return srvList;
        }

        /// <summary>
        /// The registry view follows the operating system's bitness, so a 32-bit process on a
        /// 64-bit system still reads the 64-bit instance list. Each value name under Instance
        /// Names\SQL is an instance. The default instance becomes "(local)", and any other becomes
        /// machine\instance. If the key is missing, an empty list is returned.
        /// </summary>
        public static List<ServerInfo> GetServerListByRegistry()
        {
            var serverList = new List<ServerInfo>();
            var machineName = Environment.MachineName;
            var registryView = (Environment.Is64BitOperatingSystem) ? RegistryView.Registry64 : RegistryView.Registry32;
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                // goes through the classic instances list
                RegistryKey instan = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false);
                if (instan != null)
                {
                    foreach (string srv in instan.GetValueNames())
                    {
                        serverList.Add(new ServerInfo() {Name = (srv.ToLower() == "(local)" || srv.ToLower() == "MSSQLSERVER".ToLower()) ? "(local)" : machineName + "\\" + srv });
                    }
                }
            }
            return serverList;
        }

        /// <summary>
        /// An empty list passes. Any database whose server reports a major version below 12 fails
        /// the check and adds one message.
        /// </summary>
        private static bool CheckDbServer(DatabaseInfo[] dbList, List<String> errors)
        {
            if (!dbList.Any()) return true;
            if (dbList.Any(d => d.SqlVersion.Major < 12))
            {
                errors.Add("MS SQL older than 2014");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every check runs, and result becomes false if any of them fails. The free space on C:\
        /// must exceed needSpaceMb plus the sum of DbSize: with needSpaceMb 500 and databases of
        /// 200 and 300, more than 1000 is required. Unlike the version and name-length checks, the
        /// space check applies whether or not isServer is set. A 15-character computer name fails
        /// on a server.
        /// </summary>
        public static bool EnableUpdate(bool isServer, DatabaseInfo[] dbList, List<String> errors, bool need20NetFramework, bool need35NetFramework, Version netVersion, Version coreVersion, long needSpaceMb)
        {
            bool result = true;

            // порядок проверки
            if (!UpdateUtils.IsRunAsAdmin())
            {
                errors.Add("Administration rights required!");
                result = false;
            }

            // перевірямо чи сервер задовільняє умовам
            if (isServer && !CheckDbServer(dbList, errors))
                result = false;

            int allDbs = dbList.Sum(d => d.DbSize);
            if (UpdateUtils.GetTotalFreeSpace(@"C:\") <= needSpaceMb + allDbs)
            {
                errors.Add("There is not enough disk space");
                result = false;
            }

            if (isServer && Environment.MachineName.Length > 14)
            {
                errors.Add("Computer name exceeds 14 chars");
                result = false;
            }

            if (!UpdateUtils.CheckWinVersion())
            {
                errors.Add("Windows version must be Windows 7 or leter");
                result = false;
            }

            if (need20NetFramework && !NetWorker.IsNetfx20Installed())
            {
                errors.Add(".NET Framework 2.0 is not installed");
                result = false;
            }

            if (need35NetFramework && !NetWorker.IsNetfx35Installed())
            {
                errors.Add(".NET Framework 3.5 is not installed");
                result = false;
            }

            if (!UpdateUtils.NetInstalled(netVersion))
            {
                errors.Add(string.Format(".NET Framework {0} is not installed", netVersion));
                result = false;
            }

            if (!UpdateUtils.NetCoreInstalled(coreVersion))
            {
                errors.Add(string.Format(".NET Core {0} is not installed", coreVersion));
                result = false;
            }

            return result;
        }
    }
}
