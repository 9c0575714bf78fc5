/*
 * E-claim predetermination request that adds no state of its own to AbstractEClaimCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EClaimsProcess
{
    [Serializable]
    public class PredeterminationRequestCommand : AbstractLayer.AbstractEClaimCommand
    {
        /// <summary>
        /// Passes every argument straight to the base; action stays Actions.none unless a stop
        /// command is built.
        /// </summary>
        public PredeterminationRequestCommand(double invoiceId, string currentMessageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
        : base(invoiceId, currentMessageId,clientMachineName, userName, connectionString, action)
        {
        }
    }
}
