/*
 * WSIB poll command with only the base fields: client machine name, error strings, user,
 * connection string and action.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.WsibProcess
{
    [Serializable]
    public class PollRequestCommand : AbstractLayer.AbstractWsibCommand
    {
        public PollRequestCommand(string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(clientMachineName, userName, connectionString, action)
        {
        }
    }
}
