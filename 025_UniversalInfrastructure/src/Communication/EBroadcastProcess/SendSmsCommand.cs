/*
 * Serializable process command in which PhoneNumber and Body are fixed at construction and the
 * three result properties can be written only through Response.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class SendSmsCommand : AbstractProcessCommand
    {
        public string PhoneNumber { get; }
        public string Body { get; }

        /// <summary>
        /// These stay false, null and 0 until Response is called.
        /// </summary>
        public bool QueuedSuccessfully { get; private set; }
        public string ResponseString { get; private set; }
        public int MessageId { get; private set; }

        public SendSmsCommand(string phoneNumber, string body, string userName, string connectionString, Actions action = Actions.none) :
            base(userName, connectionString, action)
        {
            PhoneNumber = phoneNumber;
            Body = body;
        }

        /// <summary>
        /// Sets all three results in one call; a second call overwrites them.
        /// </summary>
        public void Response(bool successfully, string responseString, int messageId)
        {
            QueuedSuccessfully = successfully;
            ResponseString = responseString;
            MessageId = messageId;
        }
    }
}
