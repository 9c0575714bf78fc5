/*
 * Sends mail through whichever integration the stored mail settings name, and keeps PostMark
 * server and stream records in step with the remote account. SendEmail is the single dispatch
 * point. SendNowEmail and SendBroadcastTestEmail first check the settings, the subscription and
 * the PostMark state, then call it, while CheckEmailSettings tests credentials without sending.
 * CheckPostMarkStreamIds creates a missing PostMark server and streams, writes their ids back
 * through the given database context, and mails a notice when a stream is created or replaced. Its
 * isDb flag says whether the settings object is the row tracked by that context or a detached copy
 * whose changes must be mirrored onto the stored row.
 */
using BroadcastServiceLib.Agents;
using BroadcastServiceLib.Model;
using ElasticEmailClient.ApiTypes;
using MailerSmtp;
using MailerSmtp.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniversalCommunications;
using UniversalCommunications.Email;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using Veldenia.Models;
using ElteBex.Api.Model;

namespace BroadcastServiceLib.POCO
{
    /// <summary>
    /// Holds no state of its own; each method that touches the database opens or receives its own
    /// context, so calls share only the rows they read and save.
    /// </summary>
    public static class Mailer
    {
        /// <summary>
        /// Parses settings.IntegrationMethod into an enum member by name, so a string naming no
        /// member throws and is rethrown below, and a parsed type with no case returns the empty
        /// SendResult. idBroadcast matters only for PostMark, where it picks the stream.
        /// </summary>
        public static async Task<SendResult> SendEmail(EM_Settings settings, string to,
            string subject, string body, bool idBroadcast, IEnumerable<AttachmentInfo> attachments = null)
        {
            var result = new SendResult();
            try
            {
                SettingsIntegrationType sendType = (SettingsIntegrationType)Enum.Parse(typeof(SettingsIntegrationType), settings.IntegrationMethod);
                switch (sendType)
                {
                    case SettingsIntegrationType.SMTP:
                        // With no ReplyTo set, the SMTP username is used if it is a valid address;
                        // otherwise a fixed no-reply address is used.
                        string replyTo = string.IsNullOrWhiteSpace(settings.ReplyTo) ? (settings.Username.ValidateEmail() ? settings.Username : "noreply@company.example") : settings.ReplyTo;
                        string error = null;
                        // Encryption "SSL" or "STARTTLS" turns on a secure connection, and the
                        // last flag asks for STARTTLS in particular; any other value, including
                        // empty, sets both flags false. On success FromEmail is the username, on
                        // failure an empty string, and the helper's error text goes to
                        // result.Error.
                        result.FromEmail = SmtpMailKitHelper.Send(replyTo, settings.FromName,
                            settings.Username, settings.Password, settings.Port, settings.HostName, settings.Encryption == "SSL" || settings.Encryption == "STARTTLS",
                            subject, body, to, true, attachments?.ToList(), ref error, settings.Encryption == "STARTTLS") ? settings.Username : string.Empty;
                        result.Error = error;
                        break;
                    case SettingsIntegrationType.ElasticEmail:
                        // The API senders return their own SendResult, which replaces the one
                        // created above; SendGrid is given ReplyToForSendGridApi instead of
                        // ReplyTo, and Mailgun runs synchronously.
                        result = await ApiMailer.SendViaElastic(settings.ReplyTo, settings.ApiKey, subject, body, to, attachments);
                        break;
                    case SettingsIntegrationType.SendGrid:
                        result = await ApiMailer.SendViaSendGrid(settings.ReplyToForSendGridApi, settings.ApiKey, subject, body, to, attachments);
                        break;
                    case SettingsIntegrationType.MailGun:
                        result = ApiMailer.SendViaMailgun(settings.ApiKey, subject, body, to, attachments);
                        break;
                    case SettingsIntegrationType.PostMark:
                        // An empty token or stream id ends the PostMark case here with a message
                        // in Error and no send attempt.
                        string token = settings.PostMarkServerTokenDecrypt;
                        if (string.IsNullOrWhiteSpace(token))
                        {
                            result.Error = "PostMarkServerToken is empty!";
                            break;
                        }
                        // Broadcast sends use the broadcast stream and all others the
                        // transactional one; SendNowEmail passes false, so it depends on
                        // PostMarkStreamTransactionalId.
                        var streamId = idBroadcast ? settings.PostMarkStreamBroadcastId : settings.PostMarkStreamTransactionalId;
                        if (string.IsNullOrWhiteSpace(streamId))
                        {
                            result.Error = "PostMarkStreamId is empty!";
                            break;
                        }
                        string err = null;
                        if (PostMarkHelper.SendViaPostMark(token, streamId, settings.ReplyTo,
                            settings.FromName, subject, body, to, true, attachments?.ToList(), ref err))
                        {
                            // For PostMark the sender name, not an address, is recorded as
                            // FromEmail.
                            result.FromEmail = settings.FromName;
                        }
                        result.Error = err;
                        break;
                }
                return result;

            }
            catch (Exception exc)
            {
                // Flattens one level of inner exception into the message, for example "Send
                // failed" plus "Connection refused" becomes "Send failed Connection refused". The
                // original exception type and stack are not kept.
                throw new Exception(exc.Message + (exc.InnerException != null ? " " + exc.InnerException.Message : ""));
            }
        }

        #region CheckEmail

        /// <summary>
        /// Sends a transactional message using the first settings row of the named database. Checks
        /// run in order: settings correct, subscription active, PostMark transactional stream
        /// usable; the first failure returns IsSuccess false with its description. Exceptions from
        /// the send are caught and logged, but those from opening the database or from the checks
        /// propagate.
        /// </summary>
        public static async Task<CommonResult> SendNowEmail(string serverName, string dbName, string sendTo,
            string subject, string body, MailFile[] files)
        {
            var result = new CommonResult();
            using (UniversalCPR dbContext = UniversalCPR.Open(serverName, dbName))
            {
                EM_Settings settings = dbContext.EM_Settings.FirstOrDefault();
                // A missing row makes the null-conditional comparison false, so that case falls to
                // the else branch.
                if (settings?.CheckMailServerSettings() == (int)EMSettingsCheckResult.SettingsCorrect)
                {
                    if (!dbContext.IsDatabaseActive())
                    {
                        result.ErrorDescription = "Your subscription is expired!";
                        result.IsSuccess = false;
                        return result;
                    }

                    // isDb is true because settings is the row tracked by dbContext; only Item2,
                    // the transactional flag, is tested because the send below passes idBroadcast
                    // false.
                    var postMarkStreamIdOk = CheckPostMarkStreamIds(dbContext, settings, true, out string error);
                    if (!postMarkStreamIdOk.Item2)
                    {
                        result.ErrorDescription = error;
                        result.IsSuccess = false;
                        return result;
                    }

                    try
                    {
                        // A null or empty file array sends no attachments; the Select is lazy, and
                        // the SMTP and PostMark paths materialize it with ToList.
                        var sendResult = await SendEmail(settings, sendTo, subject, body, false,
                            files != null && files.Any()
                            ? files.Select(f => new AttachmentInfo { FileName = f.FileName, FileContent = f.FileContent })
                            : null);
                        // Success is the inverse of SendResult.IsError, and the error text is
                        // copied only on failure.
                        result.IsSuccess = !sendResult.IsError;
                        if (!result.IsSuccess)
                        {
                            result.ErrorDescription = sendResult.Error;
                        }
                    }
                    catch (Exception exc)
                    {
                        result.ErrorDescription = exc.Message;
                        result.IsSuccess = false;
                        // The log line includes the recipient string and the exception message
                        // only.
                        BroadcastServiceAgent.Log.Error("Sending Email on " + sendTo + " error: " + exc.Message);
                    }
                }
                else
                {
                    // With no settings row the comparison with NotConfigured is also false, so a
                    // missing row is reported as "not valid" rather than "not configured".
                    result.ErrorDescription = settings?.CheckMailServerSettings() == (int)EMSettingsCheckResult.NotConfigured ? "Mail Server settings are not configured" : "Mail Server settings are not valid";
                    result.IsSuccess = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Tests settings passed in by the caller rather than read from the database, by sending a
        /// fixed message over the broadcast stream. Because the EM_Settings built here is detached,
        /// the PostMark check runs with isDb false, so any server or stream it creates is also
        /// written to the stored row.
        /// </summary>
        public static async Task<CommonResult> SendBroadcastTestEmail(string toEmail, Settings settings, string connectionString)
        {
            var result = new CommonResult();

            var emailSettings = new EM_Settings
            {
                Encryption = settings.Encryption,
                FromName = settings.FromName,
                HostName = settings.HostName,
                Password = settings.Password,
                Port = settings.Port,
                ReplyTo = settings.ReplyTo,
                ReplyToForSendGridApi = settings.ReplyToForSendGridApi,
                Username = settings.Username,
                ApiKey = settings.ApiKey,
                IntegrationMethod = settings.IntegrationMethod,

                PostMarkServerName = settings.PostMarkServerName,
                PostMarkServerId = settings.PostMarkServerId,
                PostMarkStreamBroadcastName = settings.PostMarkStreamBroadcastName,
                PostMarkStreamBroadcastId = settings.PostMarkStreamBroadcastId,
                PostMarkStreamTransactionalName = settings.PostMarkStreamTransactionalName,
                PostMarkStreamTransactionalId = settings.PostMarkStreamTransactionalId,
                AcceptPostMark = settings.AcceptPostMark
            };

            // A check result with no case here leaves IsSuccess false and ErrorDescription null.
            switch (emailSettings.CheckMailServerSettings())
            {
                case (int)EMSettingsCheckResult.NotConfigured:
                    result.ErrorDescription = "Mail Server settings are not configured";
                    result.IsSuccess = false;
                    break;
                case (int)EMSettingsCheckResult.SettingsCorrect:
                    try
                    {
                        // A separate context from the connection string, used only for the
                        // subscription and PostMark checks; it is disposed before the send.
                        using (var dbContext = new UniversalCPR(connectionString))
                        {
                            // A break inside the using disposes the context and leaves the whole
                            // switch, skipping the send.
                            if (!dbContext.IsDatabaseActive())
                            {
                                result.ErrorDescription = "Your subscription is expired!";
                                result.IsSuccess = false;
                                break;
                            }

                            var postMarkStreamIdOk = CheckPostMarkStreamIds(dbContext, emailSettings, false, out string error);
                            // Only Item1 is tested because the test mail is sent with idBroadcast
                            // true.
                            if (!postMarkStreamIdOk.Item1)
                            {
                                result.ErrorDescription = error;
                                result.IsSuccess = false;
                                break;
                            }
                        }
                        // The split only confirms that at least one non-blank entry exists; the
                        // send below still receives the raw toEmail string. For example " ; , "
                        // splits into three single-space entries, all empty after Trim, so it
                        // fails here.
                        string[] recipientEmails = (toEmail ?? string.Empty)
                            .Split(new[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries)
                            .Where(m => !string.IsNullOrEmpty(m.Trim())).ToArray();
                        if (!recipientEmails.Any())
                        {
                            result.ErrorDescription = "SendBroadcastTestEmail: recipientEmails empty or not valid: " + toEmail;
                            result.IsSuccess = false;
                            break;
                        }

                        // Subject and body are fixed, and no attachments are sent.
                        var sendResult = await SendEmail(emailSettings, toEmail, "eBroadcast test email", "Test is successful!", true);
                        result.IsSuccess = !sendResult.IsError;
                        if (!result.IsSuccess)
                        {
                            result.ErrorDescription = sendResult.Error;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Exceptions from the context, the PostMark check or the send end here as
                        // the message only, without logging.
                        result.ErrorDescription = exc.Message;
                        result.IsSuccess = false;
                    }
                    break;
                case (int)EMSettingsCheckResult.FailedToSet:
                    result.ErrorDescription = "Mail Server settings are not valid";
                    result.IsSuccess = false;
                    break;
            }
            return result;
        }

        #endregion

        #region CheckSettings

        /// <summary>
        /// Tests the stored settings against the provider without sending mail. SMTP is validated
        /// by the helper with host, port, encryption flags and credentials; PostMark passes when
        /// either stream is usable; ElasticEmail needs an account in Free, Active or ActiveExpires
        /// state; MailGun validates the key. Types with no case, SendGrid among them, keep the
        /// initial IsSuccess true.
        /// </summary>
        public static CommonResult CheckEmailSettings(string serverName, string dbName)
        {
            var result = new CommonResult { IsSuccess = true };
            using (UniversalCPR dbContext = UniversalCPR.Open(serverName, dbName))
            {
                EM_Settings settings = dbContext.EM_Settings.FirstOrDefault();
                if (settings?.CheckMailServerSettings() == (int)EMSettingsCheckResult.SettingsCorrect)
                {
                    SettingsIntegrationType sendType = (SettingsIntegrationType)Enum.Parse(typeof(SettingsIntegrationType), settings.IntegrationMethod);
                    string error = string.Empty;
                    switch (sendType)
                    {
                        case SettingsIntegrationType.SMTP:
                            result.IsSuccess = SmtpMailKitHelper.Validate(settings.HostName, settings.Port, settings.Encryption == "SSL" || settings.Encryption == "STARTTLS", settings.Encryption == "STARTTLS", settings.Username,
                                settings.Password, ref error);
                            break;
                        case SettingsIntegrationType.PostMark:
                            var postMarkStreamIdOk = CheckPostMarkStreamIds(dbContext, settings, true, out error);
                            // Either stream being usable counts as success; error holds whatever
                            // the PostMark check last wrote.
                            result.IsSuccess = postMarkStreamIdOk.Item1 || postMarkStreamIdOk.Item2;
                            break;
                        case SettingsIntegrationType.ElasticEmail:
                            // Blocks on the asynchronous account lookup with .Result. An Elastic
                            // failure leaves error as the empty string, so ErrorDescription
                            // becomes empty.
                            var (account, status) = ApiMailer.GetAccountInfo(settings.ApiKey).Result;
                            result.IsSuccess = account != null &&
                                (status == AccountSendStatus.Free || status == AccountSendStatus.Active || status == AccountSendStatus.ActiveExpires);
                            break;
                        case SettingsIntegrationType.MailGun:
                            result.IsSuccess = ApiMailer.ValidateMailgun(settings.ApiKey, out error);
                            break;
                    }

                    if (!result.IsSuccess)
                    {
                        result.ErrorDescription = error;
                    }
                }
                else
                {
                    result.ErrorDescription = settings?.CheckMailServerSettings() == (int)EMSettingsCheckResult.NotConfigured ? "Mail Server settings are not configured" : "Mail Server settings are not valid";
                    result.IsSuccess = false;
                }

                return result;
            }
        }

        /// <summary>
        /// Returns (broadcast stream usable, transactional stream usable). Non-PostMark settings
        /// pass with (true, true), and PostMark that is not accepted fails with (false, false).
        /// Otherwise it confirms the remote server for a stored token, creates a server when there
        /// is no token, then checks or creates each stream and saves new ids through dbContext.
        /// With isDb false the first stored EM_Settings row receives the same values.
        /// </summary>
        public static (bool, bool) CheckPostMarkStreamIds(UniversalCPR dbContext, EM_Settings settings, bool isDb, out string error)
        {
            error = null;
            // Compares against the enum member's name as text, the same form Enum.Parse reads
            // elsewhere.
            if (settings.IntegrationMethod != $"{SettingsIntegrationType.PostMark}")
            {
                return (true, true);
            }

            if (!settings.AcceptPostMark)
            {
                error = "Not accepted PostMark!";
                return (false, false);
            }

            CompanyInfo ci = null;
            var token = settings.PostMarkServerTokenDecrypt;
            //check exist
            if (!string.IsNullOrEmpty(token))
            {
                // CheckServer answers three ways: true continues, false means the server no longer
                // exists and the stored PostMark data is reset, and null fails with (false, false)
                // just below.
                var hasServer = PostMarkHelper.CheckServer(token, out error);
                if (hasServer == false)
                {
                    try
                    {
                        // The tracked row gets the full reset, which also withdraws
                        // AcceptPostMark. The detached path instead clears the stored row's
                        // server, token and stream fields and leaves acceptance unchanged.
                        if (isDb)
                        {
                            PostMarkFullReset(dbContext, settings);
                        }
                        else
                        {
                            EM_Settings emSettings = dbContext.EM_Settings.FirstOrDefault();
                            if (emSettings != null)
                            {
                                emSettings.PostMarkServerName = null;
                                emSettings.PostMarkServerTokenDecrypt = string.Empty;
                                emSettings.PostMarkServerCreatedAt = null;
                                emSettings.PostMarkStreamBroadcastId = null;
                                emSettings.PostMarkStreamTransactionalId = null;
                                emSettings.PostMarkStreamBroadcastName = null;
                                emSettings.PostMarkStreamTransactionalName = null;
                                dbContext.SaveChanges();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        error = exc.ExtendedEfMessage();
                        return (false, false);
                    }
                }

                if (hasServer == null)
                {
                    return (false, false);
                }
            }

            // Reached with an empty token. A new server is named from the company info and
            // created, and the non-null ci later marks the notice as a creation.
            if (string.IsNullOrEmpty(token))
            {
                // Without company info no server name can be built; a blank read error is replaced
                // with a default message.
                ci = CompanyInfo.Read(out string readError);
                if (ci == null)
                {
                    if (string.IsNullOrEmpty(readError))
                    {
                        readError = "No company info!";
                    }
                    error = readError;
                    return (false, false);
                }

                settings.PostMarkServerName = UniversalCPR.MakePostMarkServerName(ci.CompanyName, ci.OrganizationId);
                // token is passed by ref and receives the new server's token when creation
                // succeeds.
                if (!PostMarkHelper.CreateServer(settings.PostMarkServerName, ref token, ref error))
                {
                    return (false, false);
                }

                settings.PostMarkServerTokenDecrypt = token;
                // Stored in local time, not UTC.
                settings.PostMarkServerCreatedAt = DateTime.Now;

                try
                {
                    // For detached settings the values are copied onto the stored row; for the
                    // tracked row, SaveChanges alone persists the assignments above.
                    if (!isDb)
                    {
                        EM_Settings emSettings = dbContext.EM_Settings.FirstOrDefault();
                        if (emSettings != null)
                        {
                            emSettings.PostMarkServerName = settings.PostMarkServerName;
                            emSettings.PostMarkServerTokenDecrypt = token;
                            emSettings.PostMarkServerCreatedAt = settings.PostMarkServerCreatedAt;
                        }
                    }
                    dbContext.SaveChanges();
                }
                catch (Exception exc)
                {
                    error = exc.ExtendedEfMessage();
                    return (false, false);
                }
            }

            // Broadcast is checked before transactional, and both calls write error, so afterwards
            // it holds the transactional check's message.
            var resultBroadcast = CheckPostMarkStreamId(dbContext, settings, true, isDb, out error, out var broadCreated);
            var resultTransactional = CheckPostMarkStreamId(dbContext, settings, false, isDb, out error, out var transCreated);

            // A created or replaced stream triggers a sign-up notice over the transactional
            // stream. A failed send is only logged and leaves the returned flags unchanged, though
            // it can overwrite error.
            if (broadCreated || transCreated)
            {
                var bc = dbContext.GetBusiness_Center();
                // The "Created" wording and the company line appear only when this call created
                // the server.
                var html = "<HTML><BODY>"
                    + $"<P>{(ci != null ? "Created " : "")}PostMark Server: {settings.PostMarkServerName}.</P>"
                    + (ci != null ? $"<P>   for company: {ci.CompanyName}|{ci.OrganizationId ?? string.Empty}.</P>" : "")
                    + $"<P>CANO: {bc.CANO}.</P>"
                    + $"<P>BusinessName: {bc.BusinessName}.</P>"
                    + "</BODY></HTML>";

                if (!PostMarkHelper.SendViaPostMark(settings.PostMarkServerTokenDecrypt, settings.PostMarkStreamTransactionalId,
                    settings.ReplyTo, "DaltaVel", "Premium Email Service sign up", html, "billing@company.example", true, null, ref error))
                {
                    BroadcastServiceAgent.Log.Error("CheckPostMarkStreamIds: " + error);
                }
            }
            return (resultBroadcast, resultTransactional);
        }

        /// <summary>
        /// A lighter check: once a server token exists it makes no remote calls and reports which
        /// stream ids are set, so a present broadcast id and a blank transactional id give (true,
        /// false). Without a token it falls back to the full check on the tracked row.
        /// </summary>
        public static (bool useForBroadcast, bool useForSystem) CheckPostMark(UniversalCPR dbContext, EM_Settings settings, out string error)
        {
            error = null;
            if (settings.IntegrationMethod != $"{SettingsIntegrationType.PostMark}")
            {
                return (true, true);
            }

            if (!settings.AcceptPostMark)
            {
                error = "Not accepted PostMark!";
                return (false, false);
            }

            if (string.IsNullOrEmpty(settings.PostMarkServerTokenDecrypt))
            {
                return CheckPostMarkStreamIds(dbContext, settings, true, out error);
            }

            return (!string.IsNullOrWhiteSpace(settings.PostMarkStreamBroadcastId),
                !string.IsNullOrWhiteSpace(settings.PostMarkStreamTransactionalId));
        }

        /// <summary>
        /// Runs the full reset only when the stored settings are correct, use PostMark, are
        /// accepted, hold a token, and the server check reports false; true or null leave
        /// everything unchanged. Every exception is logged and swallowed.
        /// </summary>
        public static void CheckPostMarkOnReset(string serverName, string dbName)
        {
            try
            {
                using (var dbContext = UniversalCPR.Open(serverName, dbName))
                {
                    var settings = dbContext.EM_Settings.FirstOrDefault();
                    if (settings?.CheckMailServerSettings() != (int)EMSettingsCheckResult.SettingsCorrect)
                    {
                        return;
                    }

                    var sendType = (SettingsIntegrationType)Enum.Parse(typeof(SettingsIntegrationType), settings.IntegrationMethod);
                    if (sendType != SettingsIntegrationType.PostMark)
                    {
                        return;
                    }

                    var token = settings.PostMarkServerTokenDecrypt;
                    if (!settings.AcceptPostMark || string.IsNullOrEmpty(token))
                    {
                        return;
                    }

                    //check exist
                    var hasServer = PostMarkHelper.CheckServer(token, out var error);
                    if (hasServer != false)
                    {
                        return;
                    }

                    PostMarkFullReset(dbContext, settings);
                }
            }
            catch (Exception exc)
            {
                BroadcastServiceAgent.Log.Error("CheckPostMarkOnReset: " + exc.ExtendedMessage());
            }
        }

        /// <summary>
        /// Withdraws PostMark acceptance and clears the server and stream fields on the tracked
        /// settings, then saves; the server token is left as it is. Save failures are logged, not
        /// thrown, so callers cannot tell whether the reset persisted.
        /// </summary>
        private static void PostMarkFullReset(UniversalCPR dbContext, EM_Settings settings)
        {
            try
            {
                settings.AcceptPostMark = false;

                settings.PostMarkServerId = null;
                settings.PostMarkServerName = null;
                settings.PostMarkServerCreatedAt = null;
                settings.PostMarkStreamBroadcastName = null;
                settings.PostMarkStreamBroadcastId = null;
                settings.PostMarkStreamTransactionalName = null;
                settings.PostMarkStreamTransactionalId = null;
                dbContext.SaveChanges();
                BroadcastServiceAgent.Log.Info("PostMarkFullReset - settings cleared.");
            }
            catch (Exception exc)
            {
                BroadcastServiceAgent.Log.Error("PostMarkFullReset: " + exc.ExtendedMessage());
            }
        }

        /// <summary>
        /// Makes sure one stream, broadcast or transactional, exists and returns whether it is
        /// usable. A missing id creates the stream; an existing id is checked with
        /// CheckStreamState, which may return a replacement id. created reports a new or
        /// replacement stream, and any new id is saved through dbContext, mirrored onto the stored
        /// row when isDb is false.
        /// </summary>
        private static bool CheckPostMarkStreamId(UniversalCPR dbContext, EM_Settings settings, bool isBroadcast, bool isDb, out string error, out bool created)
        {
            created = false;
            error = null;
            var token = settings.PostMarkServerTokenDecrypt;
            // The newly generated name is assigned even when the id already exists, so a later
            // SaveChanges on a tracked row stores it even if no id changes.
            var streamName = dbContext.MakePostMarkStreamName(out var color);
            if (isBroadcast)
            {
                settings.PostMarkStreamBroadcastName = streamName;
            }
            else
            {
                settings.PostMarkStreamTransactionalName = streamName;
            }

            var streamId = isBroadcast ? settings.PostMarkStreamBroadcastId : settings.PostMarkStreamTransactionalId;
            if (string.IsNullOrEmpty(streamId))
            {
                // CreateStream's own result is returned whenever no save fails, even when it
                // produced an id; a failed save returns false instead.
                var result = PostMarkHelper.CreateStream(token, streamName, color, isBroadcast, ref streamId, ref error, ref created);
                if (!string.IsNullOrEmpty(streamId))
                {
                    try
                    {
                        if (isBroadcast)
                        {
                            settings.PostMarkStreamBroadcastName = streamName;
                            settings.PostMarkStreamBroadcastId = streamId;
                        }
                        else
                        {
                            settings.PostMarkStreamTransactionalName = streamName;
                            settings.PostMarkStreamTransactionalId = streamId;
                        }

                        if (!isDb)
                        {
                            EM_Settings emSettings = dbContext.EM_Settings.FirstOrDefault();
                            if (emSettings != null)
                            {
                                if (isBroadcast)
                                {
                                    emSettings.PostMarkStreamBroadcastId = streamId;
                                    emSettings.PostMarkStreamBroadcastName = streamName;
                                }
                                else
                                {
                                    emSettings.PostMarkStreamTransactionalId = streamId;
                                    emSettings.PostMarkStreamTransactionalName = streamName;
                                }
                            }
                        }
                        dbContext.SaveChanges();
                    }
                    catch (Exception exc)
                    {
                        error = exc.ExtendedEfMessage();
                        return false;
                    }
                }
                return result;
            }

            // created becomes true only after a replacement id is saved, and that in turn sends
            // the notice in CheckPostMarkStreamIds.
            var check = PostMarkHelper.CheckStreamState(token, streamId, streamName, color, isBroadcast, out string newId, out error);
            if (check && !string.IsNullOrEmpty(newId))
            {
                try
                {
                    if (isBroadcast)
                    {
                        settings.PostMarkStreamBroadcastName = streamName;
                        settings.PostMarkStreamBroadcastId = newId;
                    }
                    else
                    {
                        settings.PostMarkStreamTransactionalName = streamName;
                        settings.PostMarkStreamTransactionalId = newId;
                    }
                    if (!isDb)
                    {
                        EM_Settings emSettings = dbContext.EM_Settings.FirstOrDefault();
                        if (emSettings != null)
                        {
                            if (isBroadcast)
                            {
                                emSettings.PostMarkStreamBroadcastId = newId;
                                emSettings.PostMarkStreamBroadcastName = streamName;
                            }
                            else
                            {
                                emSettings.PostMarkStreamTransactionalId = newId;
                                emSettings.PostMarkStreamTransactionalName = streamName;
                            }
                        }
                    }

                    dbContext.SaveChanges();
                    created = true;
                }
                catch (Exception exc)
                {
                    error = exc.ExtendedEfMessage();
                    return false;
                }
            }
            return check;
        }
        #endregion
    }
}
