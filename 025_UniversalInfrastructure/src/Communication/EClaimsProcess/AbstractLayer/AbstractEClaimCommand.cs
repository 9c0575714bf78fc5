/*
 * Base for every e-claim command: the invoice, current message and client machine are fixed at
 * construction, and user name, connection string and action go on to AbstractProcessCommand.
 */
using System;
using System.Collections.Generic;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EClaimsProcess.AbstractLayer
{
    [Serializable]
    public abstract class AbstractEClaimCommand : AbstractProcessCommand
    {
        public double InvoiceId { get; }
        public string CurrentMessageId { get; }
        public string ClientMachineName { get; }
        /// <summary>
        /// Get-only but created with each instance, so it is never null, and results are added to
        /// this list rather than replacing it.
        /// </summary>
        public List<ErrorOrWarning> ErrorsOrWarnings { get; } = new List<ErrorOrWarning>();
        public string SubmittionErrors { get; set; }

        protected AbstractEClaimCommand(double invoiceId, string currentMessageId, string clientMachineName, string userName, string connectionString, Actions action = Actions.none)
            : base(userName, connectionString, action)
        {
            InvoiceId = invoiceId;
            CurrentMessageId = currentMessageId;
            ClientMachineName = clientMachineName;
        }
    }
}
