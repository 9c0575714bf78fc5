/*
 * WSIB command to restore a payment advice, identified by message id alone.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.WsibProcess
{
    [Serializable]
    public class RestorePaymentAdviceCommand : AbstractLayer.AbstractWsibCommand
    {
        public string MessageId { get; }
        
        /// <summary>
        /// Message id comes first and the client machine name follows, matching the other restore
        /// commands.
        /// </summary>
        public RestorePaymentAdviceCommand(string messageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(clientMachineName, userName, connectionString, action)
        {
            MessageId = messageId;
        }
    }
}
