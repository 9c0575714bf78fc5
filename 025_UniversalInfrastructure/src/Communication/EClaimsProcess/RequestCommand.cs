/*
 * Plain e-claim request command, identical in shape to its base. Communicator matches it by the
 * simple name RequestCommand, which the WSIB process also uses for a different class.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EClaimsProcess
{
    [Serializable]
    public class RequestCommand: AbstractLayer.AbstractEClaimCommand
    {
        public RequestCommand(double invoiceId, string currentMessageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
        : base(invoiceId, currentMessageId, clientMachineName, userName, connectionString, action)
        {
        }
    }
}
