using System;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.UpdateProcess;
using BaseCommunications.TCP.AbstractLayer;

namespace ElteBex
{
    /// <summary>
    /// Asks the UniversalService (UniversalTransport channel) for the installed release.
    /// </summary>
    public static class ServerClient
    {
        /// <summary>
        /// The service's UniversalTransport port.
        /// </summary>
        public static int Port { get; set; } = 48655;

        /// <summary>
        /// Returns null with a readable error on any failure, and never throws.
        /// </summary>
        public static ReleaseShortInfo GetVersion(string serverMachineName, out string error)
        {
            var command = new UpdaterGetVersionCommand("sa", string.Empty);
            try
            {
                command = AbstractProcessCommunicator.SendCommandToUniversalTransport(command, serverMachineName, Port);
                if (command.ChannelError != null)
                {
                    command.ChannelError = AbstractCommunicator.ErrorConvert(command.ChannelError);
                    command.ExceptionMessage = command.ChannelError.Message;
                }

                error = command.ExceptionMessage;
                if (string.IsNullOrEmpty(error) && command.ReleaseInfo.UoSuiteVersion.Major > 0)
                    return command.ReleaseInfo;

                error = "UO server version cannot be detected." + (!string.IsNullOrEmpty(error) ? Environment.NewLine + "Error message: \"" + error + "\"." : string.Empty);
                return null;
            }
            catch (Exception ex)
            {
                error = "UO server version cannot be detected." + Environment.NewLine + "Exception message: \"" + ex.Message + "\".";
                return null;
            }
        }
    }
}
