/*
 * Updater command whose settable ReleaseInfo is null until assigned, so readers must check it
 * before reading the version or date.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UpdateProcess
{
    [Serializable]
    public class UpdaterGetVersionCommand : AbstractUpdaterCommand
    {
        public ReleaseShortInfo ReleaseInfo { get; set; }

        public UpdaterGetVersionCommand(string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
         : base(userName, connectionString, action)
        {
        }
    }
}
