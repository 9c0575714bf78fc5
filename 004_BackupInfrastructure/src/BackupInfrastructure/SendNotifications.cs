/*
 * Builds and sends backup status emails over SMTP, using static server settings that the host
 * assigns before any send. Each public sender checks the matching BackupNotification flag, formats
 * an HTML subject and body, and goes through Send. Send validates the recipient list and then
 * calls EmailHelper.SendViaSmtp. Every result is a string: empty for success or a skipped send,
 * otherwise the validation or SMTP error text. Failure reports also go to a fixed support address
 * with business name and phone, unless the user's recipients already include it.
 */
using System;
using ElteBex.Work.Utils;
using BackupInfrastructure.Models;
using System.Linq;

namespace BackupInfrastructure
{
	public static class SendNotifications
	{
		public const string EmailToPelterel = "backup-alerts@support.example";
		/// <summary>
		/// These shared SMTP settings are read by SendEmailSmtp on every call. BackupEmailUsername
		/// goes into two of the helper's arguments.
		/// </summary>
		public static string BackupEmailHost;
		public static string BackupEmailUsername;
		public static string BackupEmailPassword;
		public static int BackupEmailPort;
		public static bool BackupEmailSsl;

		/// <summary>
		/// Sends whatever the event flags are set to, and turns an empty error into a success
		/// message for display.
		/// </summary>
		public static string SendTest(BackupNotification notificationSettings)
		{
			var errors = Send(notificationSettings, "Backup Manager Test Email", "<HTML><BODY><P>Test is successful!</P></BODY></HTML>");
			return !string.IsNullOrEmpty(errors)
				? errors
				: "Email sent successfully";
		}

		/// <summary>
		/// Sends only when OnFails is true. Null settings give an empty string, not an error.
		/// </summary>
		public static string SendOnStop(BackupNotification notificationSettings, string serverName, string dbName, string errorMessage, DateTime datetime)
		{
			if (notificationSettings?.OnFails != true)
				return string.Empty;
			var pureServerName = PureServerName(serverName);
			return Send(notificationSettings, $"(!!!) UO Backup for [{pureServerName} - {dbName}] stopped because many errors found", $"<HTML><BODY><P>[{pureServerName} - {dbName}] Backup has stopped on: {DateTime2String(datetime)} &amp; failed due to:</P><P /><P>{errorMessage}</P><P/><P>Please contact Pelterel Software support team to resolve this issue as soon as possible at 555-0100 ext 2.</P></BODY></HTML>");
		}

		public static string SendOnFails(BackupNotification notificationSettings, string serverName, string dbName, string businessName, string phone, string errorMessage, DateTime datetime)
		{
			var pureServerName = PureServerName(serverName);
			// The support copy goes out when failure emails are off, or when ToEmail lacks the
			// support address, so that address gets each failure once. Null settings also trigger
			// it. Its SMTP result is discarded.
			if(notificationSettings?.OnFails != true || notificationSettings.ToEmail?.Contains(EmailToPelterel) != true)
				Send2Pelterel(pureServerName, dbName, businessName, phone, errorMessage, datetime);

			if (notificationSettings?.OnFails != true)
				return string.Empty;

			return Send(notificationSettings, $"(!!!) UO Backup for [{pureServerName} - {dbName}] Failed To Complete", $"<HTML><BODY><P>[{pureServerName} - {dbName}] Backup has started on: {DateTime2String(datetime)} &amp; failed due to:</P><P /><P>{errorMessage}</P><P/><P>Please contact Pelterel Software support team to resolve this issue as soon as possible at 555-0100 ext 2.</P></BODY></HTML>");
		}

		public static string SendOnWasNot(BackupNotification notificationSettings, string serverName, string dbName, DateTime[] events)
		{
			if (notificationSettings?.OnWasNotDone != true)
				return string.Empty;
			var pureServerName = PureServerName(serverName);
			// Builds one paragraph per missed scheduled time. An empty array still sends a mail
			// with only the closing paragraph.
			var body = events.Aggregate("", (current, elem) => current + $"<P>[{ pureServerName } - { dbName}] Backup, scheduled for { DateTime2String(elem) }, Was Not Started.</P>");
			return Send(notificationSettings, $"(!!!) UO Backup for [{pureServerName} - {dbName}] was Not Done", $"<HTML><BODY>{body}<P/><P>Please contact Pelterel Software support team to resolve this issue as soon as possible at 555-0100 ext 2.</P></BODY></HTML>");
		}

		public static string SendOnCompleted(BackupNotification notificationSettings, string serverName, string dbName, DateTime datetime)
		{
			if (notificationSettings?.OnComplete != true)
				return string.Empty;
			var pureServerName = PureServerName(serverName);
			// Sends only when OnComplete is true.
			return Send(notificationSettings, $"UO Backup for [{pureServerName} - {dbName}] was Successfully Completed", $"<HTML><BODY><P>This is a confirmation message regarding [{pureServerName} - {dbName}] Backup, scheduled for {DateTime2String(datetime)}, was Successfully Completed</P></BODY></HTML>");
		}

		private static void Send2Pelterel(string pureServerName, string dbName, string businessName, string phone, string errorMessage, DateTime datetime)
		{
			var subject = $"(!!!) UO Backup for [{pureServerName} - {dbName}] Failed To Complete";
			var body = $"<HTML><BODY><P>[{pureServerName} - {dbName}] Backup has started on: {DateTime2String(datetime)} &amp; failed due to:</P><P /><P>{errorMessage}</P><P/><P>BusinessName: {businessName}, phone: {phone}</P></BODY></HTML>";
			// Calls SendEmailSmtp directly, skipping recipient validation, and uses the business
			// name in the sender name.
			SendEmailSmtp(EmailToPelterel, $"BackupProcess[{businessName}]", subject, body);
		}

		private static string PureServerName(string serverName)
		{
			// Keeps the text before the first backslash, so "SRV01\SQLEXPRESS" becomes "SRV01"; a
			// name without a backslash stays unchanged.
			return serverName.Split(new[] { "\\" }, StringSplitOptions.None)[0];
		}

		public static string DateTime2String(this DateTime datetime)
		{
			// The "f" format is the current culture's long date with a short time.
			return $"{datetime:f}";
		}

		private static string Send(BackupNotification notificationSettings, string subjectContent, string body)
		{
            if (!CheckNotificationSettings(notificationSettings, out var errors))
                return errors;

            // Only the exact text "<P/>" becomes "<br>"; "<P />" in the failure bodies stays a
            // paragraph. The appended style removes paragraph margins.
            var mailBody =
            body.Replace("<P/>", "<br>")
            + Environment.NewLine +
            "<style>p { margin: 0; min-height: 1em; }</style> ";
            return SendEmailSmtp(notificationSettings.ToEmail, notificationSettings.FromName, subjectContent, mailBody);
        }

		private static bool CheckNotificationSettings(BackupNotification notificationSettings, out string errors)
		{
			errors = string.Empty;
			if (notificationSettings == null)
			{
				errors = "No Notification Settings";
				return false;
			}
			// ToEmail may hold several addresses split by ';' or ','. Each one is trimmed and must
			// pass ValidateEmail, so a trailing separator makes an empty entry that fails the
			// whole list.
			if (string.IsNullOrEmpty(notificationSettings.ToEmail) || notificationSettings.ToEmail.Split(';', ',').Select(m => m.Trim()).Any(m => !HelperValidation.ValidateEmail(m)))
			{
				errors = "Not valid 'ToEmail'";
				return false;
			}
			return true;
		}

		private static string SendEmailSmtp(string to, string fromName, string subjectContent, string body)
		{
			var err = string.Empty;
			// The helper's bool result and its out error become the string convention used here:
			// empty on success, the helper's error text otherwise.
			if(!EmailHelper.SendViaSmtp(BackupEmailUsername, fromName, BackupEmailUsername, BackupEmailPassword, BackupEmailPort, BackupEmailHost, BackupEmailSsl, subjectContent, body, to, true, null, out err))
				return err;
			return string.Empty;
        }
    }
}
