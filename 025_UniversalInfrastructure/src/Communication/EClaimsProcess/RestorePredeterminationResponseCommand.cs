/*
 * Command for restoring a predetermination response; it carries only the base e-claim fields and
 * sits in the namespace that IsEclaimsDescriptor matches on.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EClaimsProcess
{
    [Serializable]
    public class RestorePredeterminationResponseCommand : AbstractLayer.AbstractEClaimCommand
    {
        /// <summary>
        /// Adds nothing beyond forwarding its arguments.
        /// </summary>
        public RestorePredeterminationResponseCommand(double invoiceId, string currentMessageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
        : base(invoiceId, currentMessageId, clientMachineName, userName, connectionString, action)
        {
        }
    }
}
