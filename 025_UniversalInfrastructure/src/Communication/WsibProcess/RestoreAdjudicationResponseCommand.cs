/*
 * WSIB command to restore an adjudication response, identified only by message id.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.WsibProcess
{
    [Serializable]
    public class RestoreAdjudicationResponseCommand : AbstractLayer.AbstractWsibCommand
    {
        public string MessageId { get; }
        
        /// <summary>
        /// Unlike the acknowledgment commands, it takes no invoice id, so its stop command passes
        /// four empty strings.
        /// </summary>
        public RestoreAdjudicationResponseCommand(string messageId, string clientMachineName, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(clientMachineName, userName, connectionString, action)
        {
            MessageId = messageId;
        }
    }
}
