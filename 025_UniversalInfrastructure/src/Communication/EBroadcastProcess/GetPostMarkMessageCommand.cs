/*
 * Serializable process command naming a message by ServerToken and MessageId, with a settable
 * Result byte array.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class GetPostMarkMessageCommand : AbstractProcessCommand
    {
        public string ServerToken { get; set; }
        public string MessageId { get; set; }

        /// <summary>
        /// Result starts null, because the constructor fills only the two lookup values.
        /// </summary>
        public byte[] Result { get; set; }

        public GetPostMarkMessageCommand(string userName, string connectionString, string serverToken, string messageId, Actions action = Actions.none) :
            base(userName, connectionString, action)
        {
            ServerToken = serverToken;
            MessageId = messageId;
        }
    }
}
