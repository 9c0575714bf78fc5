/*
 * Sends mail and checks SMTP accounts with MailKit. Send builds the MIME message, and Validate
 * only connects and signs in; both go through Connect, which opens the connection with the chosen
 * security and authenticates. Each public method catches every exception and reports its message
 * through error instead of throwing.
 */
using System;
using System.Collections.Generic;
using MailerSmtp.Model;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace MailerSmtp
{
    /// <summary>
    /// Sends and checks mail over SMTP with MailKit.
    /// </summary>
    public static class SmtpMailKitHelper
    {
        public static int TimeoutMs { get; set; } = 60000;

        /// <summary>
        /// Sends one message from the account's user name to the ';' or ',' separated addresses; replyTo is the reply
        /// address. False with the error text when it fails.
        /// </summary>
        public static bool Send(string replyTo, string fromName, string userName, string password, int port, string host, bool useSsl,
            string subject, string body, string to, bool isHtml, List<AttachmentInfo> attachments, ref string error, bool isStartTls = false)
        {
            try
            {
                var message = new MimeMessage();
                // The sender address is always the account's user name; fromName is only its
                // display name.
                message.From.Add(new MailboxAddress(fromName ?? string.Empty, userName));
                if (!string.IsNullOrWhiteSpace(replyTo))
                    message.ReplyTo.Add(MailboxAddress.Parse(replyTo));
                // Recipients are split on ';' and ',' with empty entries dropped; an address that
                // fails to parse throws and fails the whole send.
                foreach (var address in (to ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    message.To.Add(MailboxAddress.Parse(address.Trim()));
                message.Subject = subject ?? string.Empty;
                var builder = new BodyBuilder();
                if (isHtml) builder.HtmlBody = body; else builder.TextBody = body;
                // Attachments with no content are skipped.
                foreach (var attachment in attachments ?? new List<AttachmentInfo>())
                    if (attachment?.FileContent != null)
                        builder.Attachments.Add(attachment.ShortFileName, attachment.FileContent);
                message.Body = builder.ToMessageBody();

                using (var client = Connect(host, port, useSsl, isStartTls, userName, password))
                {
                    client.Send(message);
                    // Disconnect(true) ends the session with QUIT before the client is disposed.
                    client.Disconnect(true);
                }
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Connects and signs in; false with the error text when the server or the account is refused.
        /// </summary>
        public static bool Validate(string host, int port, bool useSsl, bool isStartTls, string userName, string password, ref string error)
        {
            try
            {
                using (var client = Connect(host, port, useSsl, isStartTls, userName, password))
                    client.Disconnect(true);
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        private static SmtpClient Connect(string host, int port, bool useSsl, bool isStartTls, string userName, string password)
        {
            // TimeoutMs is in milliseconds and is read anew for each connection.
            var client = new SmtpClient { Timeout = TimeoutMs };
            // useSsl false gives no encryption, whatever isStartTls says. useSsl with isStartTls
            // starts plain and upgrades with STARTTLS. useSsl alone uses TLS from the start of the
            // connection.
            var options = !useSsl ? SecureSocketOptions.None : isStartTls ? SecureSocketOptions.StartTls : SecureSocketOptions.SslOnConnect;
            client.Connect(host, port, options);
            // Signs in only when the server offers authentication and a user name is given;
            // otherwise the session goes on unauthenticated.
            if (client.Capabilities.HasFlag(SmtpCapabilities.Authentication) && !string.IsNullOrEmpty(userName))
                client.Authenticate(userName, password ?? string.Empty);
            return client;
        }
    }
}
