/*
 * Sends HTML email through Elastic Email, SendGrid or Mailgun, and checks provider accounts. Each
 * send splits the recipient string on semicolons and commas. It returns a SendResult with Error
 * for an empty list or a rejected key or account, and otherwise a SendResult naming the sender.
 * Elastic Email calls go through the library's static Api object, so they are serialised by one
 * semaphore held across their awaits; SendGrid and Mailgun use clients created per call. Provider
 * exceptions are rethrown as a plain Exception whose message joins the original message and its
 * inner message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BroadcastServiceLib.Agents;
using BroadcastServiceLib.ApiHelpers;
using BroadcastServiceLib.Model;
using ElasticEmailClient;
using ElasticEmailClient.ApiTypes;
using MailerSmtp.Model;
using MailerSmtp.Utils;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using SendGrid;
using SendGridAPI = SendGrid.Helpers.Mail;

namespace BroadcastServiceLib.POCO
{
    public static class ApiMailer
    {
        /// <summary>
        /// A one-slot SemaphoreSlim is used instead of a lock statement because the slot must stay
        /// held across awaits, which lock cannot span.
        /// </summary>
        private static readonly SemaphoreSlim ApiKeyLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Returns the account details and its ability to send for the given key. The key stays set
        /// on Api after return, and the slot is released in finally even when either call throws.
        /// </summary>
        public static async Task<(Account, AccountSendStatus)> GetAccountInfo(string apiKey)
        {
            // Api.ApiKey is static, so calls that use it are serialised by ApiKeyLock.
            await ApiKeyLock.WaitAsync();
            try
            {
                Api.ApiKey = apiKey;

                var account = await Api.Account.LoadInfoAsync();
                var status = await Api.Account.GetAccountAbilityToSendEmailAsync();

                return (account, status);
            }
            finally
            {
                ApiKeyLock.Release();
            }
        }

        public static async Task<SendResult> SendViaElastic(string from, string apiKey, string subjectContent, string htmlBody, string recipientEmail, IEnumerable<AttachmentInfo> emailFiles)
        {
            var toEmails = recipientEmail
                .Split(new[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries)
                .Where(m => !string.IsNullOrWhiteSpace(m))
                .Select(m => m.Trim()).ToArray();

            // Checked before the semaphore is taken, so an empty list returns without waiting on
            // other Elastic Email calls.
            if (!toEmails.Any())
            {
                var msg = "SendViaElastic: recipient emails empty or not valid: " + recipientEmail;
                BroadcastServiceAgent.Log?.Info(msg);
                return new SendResult() { Error = msg };
            }

            await ApiKeyLock.WaitAsync();
            try
            {
                Api.ApiKey = apiKey;

                var accountInfo = await Api.Account.ProfileOverviewAsync();
                var accountSendStatus = await Api.Account.GetAccountAbilityToSendEmailAsync();

                // Any other send status returns an error result naming that status, and nothing is
                // sent.
                if (accountSendStatus == AccountSendStatus.CanSendEmails ||
                    accountSendStatus == AccountSendStatus.CanSendEmailsNoAttachments)
                {
                    // An empty subject becomes null; a null subject passes through unchanged.
                    var subject = subjectContent == string.Empty ? null : subjectContent;
                    var fromEmail = string.IsNullOrEmpty(from) ? accountInfo.Email : from;
                    // The sender name is the account's company, or "FirstName LastName" when the
                    // company is empty.
                    var fromName = string.IsNullOrEmpty(accountInfo.Company) ? accountInfo.FirstName + " " + accountInfo.LastName : accountInfo.Company;
                    var replyTo = string.Empty;
                    var strBody = ImageHelper.PreventBareLineFeed(htmlBody, true);


                    var fileDatas = new List<FileData>();
                    // Attachments are dropped when the account may only send without them; a
                    // resulting empty list is turned into null below.
                    if (emailFiles != null && accountSendStatus != AccountSendStatus.CanSendEmailsNoAttachments)
                    {
                        foreach (var attachmentInfo in emailFiles)
                        {
                            fileDatas.Add(new FileData
                            {
                                Content = attachmentInfo.FileContent,
                                FileName = attachmentInfo.DisplayFileName
                            });
                        }
                    }

                    if (!fileDatas.Any())
                    {
                        fileDatas = null;
                    }

                    // Only subject, sender, recipients, HTML body, reply-to and files are set;
                    // every other option is passed as null or a default.
                    await Api.Email.SendAsync(subject, fromEmail, fromName, null, null, null, null, null, null, toEmails, null, null, null, null, null, null, null, null, strBody, replyTo, null, null, null, EncodingType.None, null, fileDatas, null, null, null, null, null, false, null, null, null);

                    return new SendResult { FromEmail = fromEmail };
                }

                return new SendResult { Error = $"Bad account status: {accountSendStatus}" };
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : ""));
            }
            finally
            {
                // Released on every exit path, including the bad-status return and exceptions.
                ApiKeyLock.Release();
            }
        }

        /// <summary>
        /// Needs no semaphore, because the client and key exist only within this call.
        /// </summary>
        public static async Task<SendResult> SendViaSendGrid(string from, string apiKey, string subjectContent, string htmlBody, string recipientEmail, IEnumerable<AttachmentInfo> emailFiles)
        {
            try
            {
                var client = new SendGridClient(apiKey);
                // The from argument is used as given, with no fallback to the account address.
                var fromEmail = new SendGridAPI.EmailAddress(from);
                var subject = subjectContent;
                var plainTextData = "";
                var htmlData = ImageHelper.PreventBareLineFeed(htmlBody, true);

                // Unlike the Elastic Email path, parsing runs inside the try, so an exception here
                // reaches the caller wrapped.
                var toEmails = recipientEmail
                    .Split(new[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(m => !string.IsNullOrWhiteSpace(m))
                    .Select(m => m.Trim()).ToArray();

                if (!toEmails.Any())
                {
                    var msg = "SendViaSendGrid: recipient emails empty or not valid: " + recipientEmail;
                    BroadcastServiceAgent.Log?.Info(msg);
                    return new SendResult() { Error = msg };
                }

                var attachments = new List<SendGridAPI.Attachment>();
                if (emailFiles != null)
                {
                    foreach (var attachmentInfo in emailFiles)
                    {
                        // Each file is Base64-encoded and named by FileName, not DisplayFileName,
                        // with the same name reused as its content id.
                        var fileContent = Convert.ToBase64String(attachmentInfo.FileContent);

                        var sendAttachment = new SendGridAPI.Attachment
                        {
                            Filename = attachmentInfo.FileName,
                            Type = "txt/plain",
                            Content = fileContent,
                            ContentId = attachmentInfo.FileName
                        };

                        attachments.Add(sendAttachment);
                    }
                }

                // One address uses the single-recipient helper; two or more use the
                // multiple-recipient helper, which sends one message to all of them.
                var message = toEmails.Length == 1
                    ? SendGridAPI.MailHelper.CreateSingleEmail(fromEmail, new SendGridAPI.EmailAddress(toEmails[0]), subject, plainTextData, htmlData)
                    : SendGridAPI.MailHelper.CreateSingleEmailToMultipleRecipients(fromEmail, toEmails.Select(s => new SendGridAPI.EmailAddress(s)).ToList(), subject, plainTextData, htmlData);

                if (attachments.Any())
                {
                    message.AddAttachments(attachments);
                }

                var resp = await client.SendEmailAsync(message);

                // Only 401, 400, 404 and 500 map to errors. Any other status code, including other
                // non-2xx codes, returns FromEmail = from with no Error.
                if (resp.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return new SendResult { Error = "Incorrect API key. Please, check and try again." };
                }

                if (resp.StatusCode == HttpStatusCode.BadRequest || resp.StatusCode == HttpStatusCode.InternalServerError || resp.StatusCode == HttpStatusCode.NotFound)
                {
                    return new SendResult { Error = $"Something wrong ({resp.StatusCode}). Please, try later." };
                }

                return new SendResult { FromEmail = from };
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Validates a Mailgun key by listing domains with HTTP basic auth as user "api", and
        /// returns true when any returned domain has state "active". A body that deserialises to
        /// null also ends in "No active account".
        /// </summary>
        public static bool ValidateMailgun(string apiKey, out string error)
        {
            error = null;
            try
            {
                var client = new RestClient();
                client.BaseUrl = new Uri("https://api.mailgun.net/v3");
                client.Authenticator = new HttpBasicAuthenticator("api", apiKey);
                var request = new RestRequest { Resource = "domains" };
                // The query asks for the first page only (skip 0, limit 10), so only those domains
                // are checked for an active one.
                request.AddParameter("skip", 0);
                request.AddParameter("limit", 10);
                var response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    error = "Incorrect API key. Please, check and try again.";
                    return false;
                }

                if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.NotFound)
                {
                    error = "Something wrong. Please, try later.";
                    return false;
                }

                var commonInfo = JsonConvert.DeserializeObject<ApiHelpers.MailgunApiHelpers.AccountInfo>(response.Content);
                var workAccount = commonInfo?.items.FirstOrDefault(account => account.state == "active");
                if (workAccount != null)
                {
                    return true;
                }

                error = "No active account";
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Repeats the domain probe from ValidateMailgun, then reuses the same request object to
        /// post one message per recipient through the first active domain.
        /// </summary>
        public static SendResult SendViaMailgun(string apiKey, string subjectContent, string htmlBody, string recipientEmail, IEnumerable<AttachmentInfo> emailFiles)
        {
            try
            {
                var toEmails = recipientEmail
                    .Split(new[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(m => !string.IsNullOrWhiteSpace(m))
                    .Select(m => m.Trim()).ToArray();

                if (!toEmails.Any())
                {
                    var msg = "SendViaMailgun: recipient emails empty or not valid: " + recipientEmail;
                    BroadcastServiceAgent.Log?.Info(msg);
                    return new SendResult() { Error = msg };
                }

                var client = new RestClient
                {
                    BaseUrl = new Uri("https://api.mailgun.net/v3"),
                    Authenticator = new HttpBasicAuthenticator("api", apiKey)
                };

                var request = new RestRequest { Resource = "domains" };
                request.AddParameter("skip", 0);
                request.AddParameter("limit", 10);
                var response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return new SendResult { Error = "Incorrect API key. Please, check and try again." };
                }

                if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.NotFound)
                {
                    return new SendResult { Error = "Something wrong. Please, try later." };
                }

                var commonInfo = JsonConvert.DeserializeObject<ApiHelpers.MailgunApiHelpers.AccountInfo>(response.Content);
                // The first domain with state "active" supplies both the URL domain and the from
                // address for every message.
                var workAccount = commonInfo?.items.FirstOrDefault(account => account.state == "active");

                if (workAccount != null)
                {
                    // Files are added once, before the loop, onto the request that every
                    // recipient's post reuses.
                    if (emailFiles != null)
                    {
                        foreach (var attachmentInfo in emailFiles)
                        {
                            request.AddFile(attachmentInfo.ShortFileName, attachmentInfo.FileContent, attachmentInfo.DisplayFileName);
                        }
                    }

                    // "{domain}" is a URL-segment placeholder, filled by the "domain" parameter
                    // added in the loop.
                    request.Resource = "{domain}/messages";
                    request.Method = Method.POST;

                    foreach (var recipient in toEmails)
                    {
                        // Clearing drops the probe's skip and limit values and the previous
                        // recipient's fields, so each post carries exactly one "to".
                        request.Parameters.Clear();
                        request.AddParameter("domain", workAccount.name, ParameterType.UrlSegment);
                        request.AddParameter("from", workAccount.smtp_login);
                        request.AddParameter("subject", subjectContent);
                        request.AddParameter("html", ImageHelper.PreventBareLineFeed(htmlBody, true));
                        request.AddParameter("to", recipient);
                        client.Execute(request);
                    }

                    // Reports the domain's SMTP login as the sender, or "MailGun API" when that
                    // login is null.
                    return new SendResult { FromEmail = workAccount.smtp_login ?? "MailGun API" };
                }

                return new SendResult { Error = "No active account" };
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : ""));
            }
        }
    }
}
