/*
 * Command for restoring a nullify response, with the same fields as NullifyRequestCommand,
 * including a settable reason.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EClaimsProcess
{
    [Serializable]
    public class RestoreNullifyResponseCommand : AbstractLayer.AbstractEClaimCommand
    {
        /// <summary>
        /// Left null by the constructor and by both factory methods.
        /// </summary>
        public string NullifyReason { get; set; }

        public RestoreNullifyResponseCommand(double invoiceId, string currentMessageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
        : base(invoiceId, currentMessageId, clientMachineName, userName, connectionString, action)
        {
        }
    }
}
