/*
 * Decides whether this workstation's installed release differs from the release reported by the
 * server, and whether that difference is large enough to force an update. CheckNewVersion resolves
 * the SQL server name from the connection file through FindSqlServerName and turns it into a
 * machine name with ServerMachineName. It skips the check when running on the server itself, then
 * asks the server for its version and compares it with the local ReleaseInfo. Server messages and
 * exceptions are shown in message boxes and turned into a false result rather than propagated.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using UniversalInfrastructure.Communication.UpdateProcess;
using ElteBex;
using ElteBex.Api.Utils;
using ElteBex.Model;

namespace WellaRel.ElteBex
{
    public static class UpdateChecker
    {
        /// <summary>
        /// True when the names match ignoring case, or when a service named "Universal Office
        /// Service" is installed here, even if the names differ.
        /// </summary>
        private static bool IsServer(string serverMachineName)
        {
            return String.Equals(serverMachineName, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase)
                   || ServiceHelper.ServiceIsInstalled("Universal Office Service");
        }

        // возвращает true, если на сервере установлен другой номер версии UO Suite, нежели на рабочей станции
        public static bool CheckNewVersion(ref string sqlServer, out TargetReleaseInfo targetReleaseInfo, out bool forcibly)
        {
            forcibly = false;
            targetReleaseInfo = null;
            // The resolved name goes back to the caller through ref: null if the file could not be
            // read, empty if the name was ambiguous or unknown, otherwise the spelling found in
            // the file.
            sqlServer = FindSqlServerName(sqlServer);
            // если адрес SQL-сервера неизвестен, возвращаем false, чтобы обработать это в вызывающем коде
            if (string.IsNullOrEmpty(sqlServer))
            {
                return false;
            }
            var serverMachineName = ServerMachineName(sqlServer);

            try
            {
                var releaseInfo = ReleaseInfo.Read();
                // если сведения о версии отсутствуют, возвращаем false, чтобы обработать это в вызывающем коде
                if (releaseInfo == null || releaseInfo.AppVersion.Major == 0)
                {
                    // A major version of 0 is treated the same as having no release info.
                    return false;
                }

                // если приложение работает на сервере, обновление невозможно
                if (IsServer(serverMachineName))
                {
                    return false;
                }

                string message;
                ReleaseShortInfo versionOnServer = ServerClient.GetVersion(serverMachineName, out message);
                // A non-empty message means the server query reported a problem; it is shown and
                // no version comparison happens.
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message);
                    return false;
                }

                // The cast to object makes the null test a plain reference check. A server major
                // version of 0 counts as unknown, and any difference counts, including a server
                // that is older.
                var mustForcedUpdate = ((object)versionOnServer != null && versionOnServer.UoSuiteVersion.Major > 0 &&
                                            versionOnServer.UoSuiteVersion != releaseInfo.AppVersion);

                if (mustForcedUpdate)
                {
                    targetReleaseInfo = new TargetReleaseInfo()
                                 {
                                     ServerMachineName = serverMachineName,
                                     ReleaseDate = versionOnServer.ReleaseDate,
                                     AppVersion = versionOnServer.UoSuiteVersion
                                 };
                    // если на сервере 5 и более патчей к пакету UO Suite, пакет на рабочей станции 
                    // будет обновлятся принудительно
                    forcibly = ((versionOnServer.UoSuiteVersion.Revision - releaseInfo.AppVersion.Revision) >= 5);
                    // Local revision 3 and server revision 8 give a gap of 5, so the update is
                    // forced and this notice shown. Server revision 7 gives 4, so the method still
                    // returns true but forcibly stays false. A lower server revision gives a
                    // negative gap and never forces.
                    if (forcibly)
                    {
                        MessageBox.Show("A different version of the program is installed on the server." + Environment.NewLine
                                    + $"  local={releaseInfo.AppVersion}, server={targetReleaseInfo.AppVersion}." + Environment.NewLine
                                    + "The program on your computer will be updated.",
                                        "Force update Universal Office CPR Enterprise",
                                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                // targetReleaseInfo is filled only when this is true.
                return mustForcedUpdate;
            }
            catch (Exception ex)
            {
                // Failures from reading release info or querying the server end here and yield
                // false.
                MessageBox.Show(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Each line of Constants.SrvConnFile is split on tabs and its second field taken as a
        /// server name. Any exception, such as a missing file or a line without a tab, returns
        /// null.
        /// </summary>
        private static string FindSqlServerName(string sqlServer)
        {
            try
            {
                var sqlSrvNameList = System.IO.File.ReadAllLines(Constants.SrvConnFile);
                var srvNames = sqlSrvNameList
                    .Select(item => { var strArr = item.Split('\t'); return strArr[1]; })
                    .ToArray();
                if (string.IsNullOrEmpty(sqlServer))
                {
                    // Names are grouped lowercased, so "SRV\SQL" and "srv\sql" form one group and
                    // the returned key is "srv\sql".
                    var g = srvNames.GroupBy(s => s.ToLower()).ToArray();
                    if (g.Length == 1)
                    {
                        var k = g.First();
                        return k.Key;
                    }
                    // No names, or more than one distinct name, leave the choice to the caller.
                    return String.Empty;
                }
                // Returns the file's spelling of the matching name, or null when nothing matches.
                return srvNames.FirstOrDefault(s => s.ToLower() == sqlServer.ToLower());
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// "(local)" and "localhost" map to this machine. Otherwise the text before the first
        /// backslash is returned, so "DBHOST\SQLEXPRESS" gives "DBHOST". The "localhost" test is
        /// case-sensitive, and null input returns null.
        /// </summary>
        private static string ServerMachineName(string sqlServerName)
        {
            var serverName = sqlServerName == @"(local)" ? Environment.MachineName : sqlServerName;
            var strings = serverName?.Split('\\');
            if (strings?[0] == @"localhost")
            {
                return Environment.MachineName;
            }
            return strings?[0];
        }
    }
}
