/*
 * WSIB request for one invoice, adding a get-only InvoiceId. It shares its simple name with the
 * e-claim RequestCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.WsibProcess
{
    [Serializable]
    public class RequestCommand : AbstractLayer.AbstractWsibCommand
    {
        /// <summary>
        /// A double, as on the e-claim commands; stop commands set it to 0.
        /// </summary>
        public double InvoiceId { get; }
       
        public RequestCommand(double invoiceId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(clientMachineName, userName, connectionString, action)
        {
            InvoiceId = invoiceId;
        }
    }
}
