/*
 * WSIB void request for one invoice, shaped like RequestCommand with a get-only InvoiceId.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.WsibProcess
{
    [Serializable]
    public class VoidRequestCommand : AbstractLayer.AbstractWsibCommand
    {
        public double InvoiceId { get; }
       
        /// <summary>
        /// WSIB Communicator.CreateStopCommand has no case for this type and returns null for it.
        /// </summary>
        public VoidRequestCommand(double invoiceId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(clientMachineName, userName, connectionString, action)
        {
            InvoiceId = invoiceId;
        }
    }
    
}
