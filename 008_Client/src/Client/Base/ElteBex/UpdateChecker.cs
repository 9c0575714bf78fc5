/*
 * Decides whether the client should update from the machine that hosts its database server.
 * CheckNewVersion finds that machine through GetServerMachineName, skips the check when this
 * machine is itself the server, then compares the server's reported suite version with the local
 * release info. Failures return false instead of throwing; version-request errors and caught
 * exceptions are shown to the user.
 */
using System;
using System.Linq;
using UniversalInfrastructure.Communication.UpdateProcess;
using ElteBex;
using ElteBex.Api.Utils;
using ElteBex.Model;
using Client.Base.Resources;

namespace Client.Base.ElteBex
{
    public static class UpdateChecker
    {
        /// <summary>
        /// This machine counts as the server when the name matches its own name ignoring case, or
        /// when the named service is installed here.
        /// </summary>
        private static bool IsServer(string serverMachineName)
        {
            return
                string.Equals(serverMachineName, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase)
                || ServiceHelper.ServiceIsInstalled("Universal Office Service");
        }

        public static bool CheckNewVersion(ref string sqlServer, out TargetReleaseInfo targetReleaseInfo, out bool forcibly)
        {
            forcibly = false;
            targetReleaseInfo = null;
            var serverMachineName = GetServerMachineName(ref sqlServer);
            if (string.IsNullOrEmpty(serverMachineName)) 
                return false;
            try
            {
                var localInfo = ReleaseInfo.Read();
                if (localInfo == null)
                    return false;

                // Если локально установленная версия является сервером, -- проверку не выполняем
                if (IsServer(serverMachineName)) 
                    return false;

                var releaseShortInfo = ServerClient.GetVersion(serverMachineName, out var error);
                if (!string.IsNullOrEmpty(error))
                {
                    CommonData.ErrorMessage(error, "Error");
                    return false;
                }
                // Any difference from the local version counts, not only a newer one, but a
                // reported major version of zero is ignored.
                var versionUpdated = releaseShortInfo != null
                    && releaseShortInfo.UoSuiteVersion.Major > 0
                    && releaseShortInfo.UoSuiteVersion != localInfo.AppVersion;

                // если разница в номере ревизии не меньше 5 -- ставим принудительное обновление
                if (versionUpdated)
                {
                    targetReleaseInfo = new TargetReleaseInfo
                    {
                        ServerMachineName = serverMachineName,
                        ReleaseDate = releaseShortInfo.ReleaseDate,
                        AppVersion = releaseShortInfo.UoSuiteVersion
                    };
                    // Example: server revision 12 against local revision 6 gives 6, which is at
                    // least 5, so the update is forced; only the revisions are subtracted.
                    forcibly = releaseShortInfo.UoSuiteVersion.Revision - localInfo.AppVersion.Revision >= 5;
                }

                return versionUpdated;
            }
            catch (Exception e)
            {
                CommonData.ErrorMessage(e.Message, "Error");
                return false;
            }
        }

        // Имя машины, на которой установлен сервер
        private static string GetServerMachineName(ref string sqlServer)
        {
            // Returns empty when no server name is given and the descriptions do not name exactly
            // one server, and null when nothing matches or the lookup throws.
            var search = sqlServer;
            try
            {
                if (string.IsNullOrEmpty(search))
                {
                    // Grouping ignores case, so SRV and srv form one group, and sqlServer is then
                    // set to the lowercased key "srv".
                    var groups = CommonData.DbDescriptions.GroupBy(s => s.ServerName.ToLower()).ToArray();
                    if (groups.Length == 1)
                    {
                        var group = groups.First();
                        sqlServer = group.Key;
                        return group.First().ServerMachineName;
                    }
                    else
                        return string.Empty;
                }

                return CommonData.DbDescriptions.FirstOrDefault(d => 
                    !string.IsNullOrEmpty(search) 
                    && d.ServerName.ToLower() == search.ToLower())?.ServerMachineName;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
