/*
 * Serializable process command whose recipient, subject, body and attachments are fixed at
 * construction.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class SendEmailCommand : AbstractProcessCommand
    {
        public string SendTo { get; }
        public string Subject { get; }
        public string Body { get; }
        public MailFile[] Files { get; }

        /// <summary>
        /// Unlike the base constructor, this one takes the message values first and userName and
        /// connectionString after them. The Files array reference is stored as passed.
        /// </summary>
        public SendEmailCommand(string sendTo, string subject, string body, MailFile[] files, string userName, string connectionString, Actions action = Actions.none) :
            base(userName, connectionString, action)
        {
            SendTo = sendTo;
            Subject = subject;
            Body = body;
            Files = files;
        }
    }
}
