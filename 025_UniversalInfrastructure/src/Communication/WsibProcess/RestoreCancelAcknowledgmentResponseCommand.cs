/*
 * WSIB command to restore a cancel acknowledgment response, shaped exactly like
 * RestoreAcknowledgmentResponseCommand, with an invoice id and a message id.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.WsibProcess
{
    [Serializable]
    public class RestoreCancelAcknowledgmentResponseCommand : AbstractLayer.AbstractWsibCommand
    {
        public string MessageId { get; }
        public double InvoiceId { get; }
        
        /// <summary>
        /// Invoice id comes first in the arguments; the stop command passes 0 and empty strings.
        /// </summary>
        public RestoreCancelAcknowledgmentResponseCommand(double invoiceId, string messageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(clientMachineName, userName, connectionString, action)
        {
            MessageId = messageId;
            InvoiceId = invoiceId;
        }
    }
}
