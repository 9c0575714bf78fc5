using System;
using System.Collections.Generic;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using BroadcastServiceLib.ca.smsgateway;
using BroadcastServiceLib.POCO;
using MailerSmtp.Model;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.EBroadcastProcess;

namespace DaltaVel.Resources
{
    /// <summary>
    /// Sends and reads through the service's eBroadcast process: each call is one command to the
    /// UniversalTransport host of the selected server. The error text of a failed call is given
    /// back in the out parameter (or in the response).
    /// </summary>
    public static class SendClient
    {
        private const int UniversalTransportPort = 48655;

        private static T Send<T>(T command, out string error) where T : AbstractProcessCommand
        {
            command = AbstractProcessCommunicator.SendCommandToUniversalTransport(command, CommonData.SelectedDbDescription.ServerMachineName, UniversalTransportPort);
            error = command.ChannelError != null
                ? AbstractCommunicator.ErrorConvert(command.ChannelError).Message
                : command.ExceptionMessage;
            return command;
        }

        private static string UserName => CommonData.User.UserName;

        private static string ConnectionString => CommonData.SelectedDbDescription.ConnectionString;

        private static T FromBytes<T>(byte[] data) where T : class => data == null ? null : AbstractCommunicator.ObjectFromByteArray(data) as T;

        public static bool SendEmail(string sendTo, string subject, string body, MailFile[] files, out string error)
        {
            Send(new SendEmailCommand(sendTo, subject, body, files, UserName, ConnectionString), out error);
            return string.IsNullOrEmpty(error);
        }

        public static SMSSendMessageResponse SendSMS(string sendTo, string body)
        {
            var command = Send(new SendSmsCommand(sendTo, body, UserName, ConnectionString), out var error);
            return new SMSSendMessageResponse
            {
                QueuedSuccessfully = string.IsNullOrEmpty(error) && command.QueuedSuccessfully,
                ErrorMessage = string.IsNullOrEmpty(error) ? command.ResponseString : error,
                MessageID = command.MessageId
            };
        }

        public static bool CheckMailChimpKey(string apiKey, out string error)
        {
            Send(new CheckMailChimpSettingsCommand(UserName, ConnectionString, apiKey), out error);
            return string.IsNullOrEmpty(error);
        }

        public static List<MailChimpList> GetMailChimpLists(string apiKey, out string error) =>
            FromBytes<List<MailChimpList>>(Send(new GetMailChimpListsCommand(UserName, ConnectionString, apiKey), out error).Result);

        /// <summary>
        /// The merge fields of a list; withAdding has the service add the fields the list lacks.
        /// </summary>
        public static List<ApiMailChimpMergeField> GetMailChimpFields(string apiKey, string listId, bool withAdding, out string error) =>
            FromBytes<List<ApiMailChimpMergeField>>(Send(new GetMailChimpMergeFieldCommand(UserName, ConnectionString, apiKey, listId, withAdding), out error).Result);

        public static MailLogItem[] GetPostMarkMailLogItems(int offset, int count, bool isBroadcast, string recipient, string subject, out int totalCount, out string error)
        {
            var command = Send(new GetPostMarkLogCommand(UserName, ConnectionString, isBroadcast, offset, count, recipient, subject), out error);
            totalCount = command.TotalCount;
            return FromBytes<MailLogItem[]>(command.Result);
        }

        public static MessageDetails GetPostMarkMessageDetails(string serverToken, string messageId, out string error) =>
            FromBytes<MessageDetails>(Send(new GetPostMarkMessageCommand(UserName, ConnectionString, serverToken, messageId), out error).Result);
    }

    /// <summary>
    /// The size limit of a message's attachments.
    /// </summary>
    public static class TxMailBox
    {
        public const long MaxAttachmentsSize = 10 * 1024 * 1024;

        /// <summary>
        /// True when length bytes of attachments may be sent; otherwise the user is told the limit.
        /// </summary>
        public static bool CheckMaxSize(long length)
        {
            if (length <= MaxAttachmentsSize)
                return true;
            CommonData.WarningMessage($"The attachments exceed {MaxAttachmentsSize / (1024 * 1024)} MB and cannot be sent.", "Attachments size");
            return false;
        }
    }
}
