/*
 * Holds mail server settings for several integration methods and checks whether the fields the
 * chosen method needs are filled in. The PostMark server id is stored Base64-encoded, and
 * PostMarkServerTokenDecrypt gives the plain view of it for reading and writing.
 * CheckMailServerSettings returns a three-way code, so callers can tell an unset method apart from
 * an incomplete one.
 */
using System;
using UniversalCommunications.Email;

namespace Veldenia.Models
{
    public class EM_Settings
    {
        public string PostMarkServerTokenDecrypt
        {
            get
            {
                // When the stored value cannot be decoded, the exception is swallowed and the raw
                // stored value is returned instead.
                try
                {
                    return PostMarkServerId.Base64Decode();
                }
                catch
                {
                    return PostMarkServerId;
                }
            }
            set
            {
                // Writing through this property is what encodes the token, while assigning
                // PostMarkServerId directly stores the text as given.
                PostMarkServerId = value.Base64Encode();
            }
        }

        public int ID { get; set; }
        public string FromName { get; set; }
        public string ReplyTo { get; set; }
        public string HostName { get; set; }
        public short Port { get; set; }
        public string Encryption { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsChecked { get; set; }
        public string IntegrationMethod { get; set; }
        public bool IsHttpApi { get; set; }
        public string ReplyToForSendGridApi { get; set; }
        public string ApiKey { get; set; }

        public bool AcceptPostMark { get; set; }
        public string PostMarkServerName { get; set; }
        public string PostMarkServerId { get; set; }
        public string PostMarkStreamBroadcastName { get; set; }
        public string PostMarkStreamBroadcastId { get; set; }
        public string PostMarkStreamTransactionalName { get; set; }
        public string PostMarkStreamTransactionalId { get; set; }
        public DateTime? PostMarkServerCreatedAt { get; set; }

        /// <summary>
        /// Returns 0 when IntegrationMethod is empty or does not parse, 2 when the method's
        /// required fields are missing, and 1 when they are all present.
        /// </summary>
        public int CheckMailServerSettings()
        {
            if (string.IsNullOrEmpty(IntegrationMethod))
                return 0;

            // Type dependent validation
            if (!Enum.TryParse<SettingsIntegrationType>(IntegrationMethod, out var type))
                return 0;

            // A parsed method with no case in the switch keeps false and yields 2. For example,
            // SMTP with Username, Password and HostName set but an empty FromName also yields 2.
            var checkSettings = false;
            switch (type)
            {
                case SettingsIntegrationType.SMTP:
                    checkSettings = !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(HostName) && !string.IsNullOrEmpty(FromName);
                    break;
                case SettingsIntegrationType.ElasticEmail:
                    checkSettings = !string.IsNullOrEmpty(ApiKey);
                    break;
                case SettingsIntegrationType.SendGrid:
                    checkSettings = !string.IsNullOrEmpty(ApiKey) && !string.IsNullOrEmpty(ReplyToForSendGridApi);
                    break;
                case SettingsIntegrationType.MailGun:
                    checkSettings = !string.IsNullOrEmpty(ApiKey);
                    break;
                case SettingsIntegrationType.PostMark:
                    checkSettings = !string.IsNullOrEmpty(FromName) && !string.IsNullOrEmpty(ReplyTo) && AcceptPostMark;
                    break;
            }
            if (!checkSettings)
                return 2;
            return 1;
        }

    }
}
