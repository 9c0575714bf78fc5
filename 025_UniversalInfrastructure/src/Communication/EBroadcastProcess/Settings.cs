/*
 * Serializable bag of sender settings: sender and reply-to values, host connection values, an
 * ApiKey, an integration method, and a group of PostMark server and stream names and ids. Because
 * the class is serializable, any field type added here must be serializable too.
 */
using System;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class Settings
    {
        public string FromName { get; set; }
        public string ReplyTo { get; set; }
        public string HostName { get; set; }
        /// <summary>
        /// Port is a short, so it holds values from -32768 to 32767.
        /// </summary>
        public short Port { get; set; }
        public string Encryption { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ApiKey { get; set; }

        public string IntegrationMethod { get; set; }
        public string ReplyToForSendGridApi { get; set; }

        /// <summary>
        /// AcceptPostMark defaults to false, and the strings below start null.
        /// </summary>
        public bool AcceptPostMark { get; set; }
        public string PostMarkServerName { get; set; }
        public string PostMarkServerId { get; set; }
        public string PostMarkStreamBroadcastName { get; set; }
        public string PostMarkStreamBroadcastId { get; set; }
        public string PostMarkStreamTransactionalName { get; set; }
        public string PostMarkStreamTransactionalId { get; set; }
    }
}
