/*
 * Asks a remote service over UniversalTransport, on Port, for its release version. It returns that
 * version, or null together with a readable error in the out parameter; exceptions are turned into
 * that error rather than thrown.
 */
using System;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using ElteBex.Api.Utils;
using System.Runtime.CompilerServices;
using BaseCommunications.TCP.AbstractLayer;
using UniversalInfrastructure.Communication;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.UpdateProcess;

namespace ElteBex
{
    public static class ServerClient
    {
        /// <summary>
        /// The service's UniversalTransport port.
        /// </summary>
        public static int Port { get; set; } = 48655;

        public static ReleaseShortInfo GetVersion(string serverMachineName, out string error)
        {
            var command = new UpdaterGetVersionCommand("sa", string.Empty);

            try
            {
                // The call returns the reply command, which replaces the request; the catch below
                // covers transport failures that throw instead.
                command = AbstractProcessCommunicator.SendCommandToUniversalTransport(command, serverMachineName, Port);

                // A channel error is converted and copied into ExceptionMessage, so the check
                // below reads a single field.
                if (command.ChannelError != null)
                {
                    command.ChannelError = AbstractCommunicator.ErrorConvert(command.ChannelError);
                    command.ExceptionMessage = command.ChannelError.Message;
                }

                error = command.ExceptionMessage;

                // A reply with no error but a major version of 0 also counts as undetectable. An
                // error of "timeout", for example, yields "UO server version cannot be detected.",
                // a new line, then "Error message: "timeout".".
                if (string.IsNullOrEmpty(error) && command.ReleaseInfo.UoSuiteVersion.Major > 0)
                {
                    return command.ReleaseInfo;
                }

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
