/*
 * Command for restoring an e-claim response, with no members beyond a constructor that forwards
 * all six arguments to AbstractEClaimCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EClaimsProcess
{
    [Serializable]
    public class RestoreResponseCommand : AbstractLayer.AbstractEClaimCommand
    {
        public RestoreResponseCommand(double invoiceId, string currentMessageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
      : base(invoiceId, currentMessageId, clientMachineName, userName, connectionString, action)
        {
        }
    }
}
