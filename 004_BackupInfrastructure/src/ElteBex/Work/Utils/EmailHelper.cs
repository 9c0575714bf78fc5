/*
 * Sends one message through an SMTP server and reports the outcome as a bool plus error text
 * instead of throwing. Recipients come from a single delimited string and attachments from
 * in-memory byte arrays. The account username also serves as the sender address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using MailerSmtp.Model;

namespace ElteBex.Work.Utils
{
    public static class EmailHelper
    {
        public static bool SendViaSmtp(string replyTo, string fromName, string username, string password, int port, string hostName, bool enableSsl, 
            string subjectContent, string htmlBody, string to, bool isHtml, IEnumerable<AttachmentInfo> emailFiles, out string error)
        {
            error = string.Empty;
            try
            {
                // Splits on semicolons and commas. Blank entries are dropped before trimming, so
                // "a@x; ;b@y" yields two addresses.
                var toEmails = to.Split(new[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(m => !string.IsNullOrWhiteSpace(m))
                    .Select(m => m.Trim()).ToArray();
                if (!toEmails.Any())
                {
                    error = "recipient emails empty or not valid: " + to;
                    return false;
                }

                var mail = new MailMessage();

                // Only the first address goes to To; every later one is added as Bcc, hidden from
                // the other recipients.
                foreach (var m in toEmails)
                {
                    if (mail.To.Count == 0) mail.To.Add(new MailAddress(m));
                    else mail.Bcc.Add(new MailAddress(m));
                }
                mail.From = !string.IsNullOrEmpty(fromName)
                    ? new MailAddress(username, fromName)
                    : new MailAddress(username);
                // The reply-to address gets the same display name as the sender.
                mail.ReplyToList.Add(!string.IsNullOrEmpty(fromName)
                    ? new MailAddress(replyTo, fromName)
                    : new MailAddress(replyTo));
                mail.Subject = subjectContent;
                mail.IsBodyHtml = isHtml;
                mail.Body = htmlBody;

                // The streams are kept in this list so they can be closed after sending, whether
                // Send succeeds or throws.
                var attachmentStreams = new List<MemoryStream>();
                if (emailFiles != null)
                    foreach (var attachmentInfo in emailFiles)
                    {
                        if (attachmentInfo == null) continue;
                        // A null FileContent makes this constructor throw, and the outer catch
                        // turns that into a false result.
                        MemoryStream stream = new MemoryStream(attachmentInfo.FileContent);
                        attachmentStreams.Add(stream);
                        var attachment = new Attachment(stream, attachmentInfo.FileName);
                        mail.Attachments.Add(attachment);
                    }

                // The timeout is two minutes, 120000 ms.
                using (var client = new SmtpClient { Port = port, Host = hostName, EnableSsl = enableSsl, Timeout = (int)new TimeSpan(0, 2, 0).TotalMilliseconds })
                {
                    client.Credentials = new NetworkCredential(username, password);
                    try
                    {
                        client.Send(mail);
                    }
                    finally
                    {
                        foreach (var attachmentStream in attachmentStreams)
                        {
                            attachmentStream.Close();
                        }
                    }


                }
                return true;
            }
            catch (Exception e)
            {
                // Only the first level of InnerException is appended.
                error = e.Message + (e.InnerException != null ? " " + e.InnerException.Message : "");
                return false;
            }
        }

    }
}
