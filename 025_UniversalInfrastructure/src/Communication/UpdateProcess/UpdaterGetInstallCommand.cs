/*
 * Updater command with a settable Archive byte array.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UpdateProcess
{
    [Serializable]
    public class UpdaterGetInstallCommand : AbstractUpdaterCommand
    {
        /// <summary>
        /// Null rather than empty until set, unlike the OHIP Result array.
        /// </summary>
        public byte[] Archive { get; set; }

        public UpdaterGetInstallCommand(string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
         :base(userName, connectionString, action)
        {
        }
    }
}
