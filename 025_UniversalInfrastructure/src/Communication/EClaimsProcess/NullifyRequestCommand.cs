/*
 * E-claim nullify request whose only addition to the base command is a reason string.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EClaimsProcess
{
    [Serializable]
    public class NullifyRequestCommand : AbstractLayer.AbstractEClaimCommand
    {
        /// <summary>
        /// Neither the constructor nor Communicator.CreateCommand sets this, so it is null until a
        /// caller assigns it.
        /// </summary>
        public string NullifyReason { get; set; }

        public NullifyRequestCommand(double invoiceId, string currentMessageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
        : base(invoiceId, currentMessageId, clientMachineName, userName, connectionString, action)
        {
        }
    }
}
