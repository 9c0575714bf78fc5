/*
 * Sends backup notification mails through SendNotifications to an SmtpSink on loopback and checks
 * the envelope recipients, headers and decoded body. PointAtLoopback sets the static host, port,
 * login and SSL values that the sends read, so it runs before each send. Each test uses its own
 * port so that a listener left over from one test cannot take another test's connection.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Text;
using BackupInfrastructure.Models;
using Xunit;

namespace BackupInfrastructure.Tests
{
    public class NotificationTests
    {
        /// <summary>
        /// Base port; the tests add 0, 1 and 2 to it.
        /// </summary>
        private const int Port = 41500;

        private static void PointAtLoopback(int port)
        {
            SendNotifications.BackupEmailHost = "127.0.0.1";
            SendNotifications.BackupEmailPort = port;
            SendNotifications.BackupEmailUsername = "backup@clinic.test";
            SendNotifications.BackupEmailPassword = "secret";
            SendNotifications.BackupEmailSsl = false;
        }

        private static string Decoded(string data)
        {
            // The body is whatever follows the first blank line; its line breaks are removed and
            // it is decoded as base64 UTF-8, falling back to the raw data when it is not base64.
            var body = data.Substring(data.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4).Replace("\r\n", "");
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(body)); }
            catch (FormatException) { return data; }
        }

        [Fact]
        public void CompletedBackupMailReachesTheRecipients()
        {
            PointAtLoopback(Port);
            using (var sink = new SmtpSink(Port))
            {
                var settings = new BackupNotification { ToEmail = "admin@clinic.test; second@clinic.test", FromName = "Clinic", OnComplete = true };
                // An empty return means success; the instance "HOST\SQLEXPRESS" appears as just
                // "HOST" in the subject.
                Assert.Equal(string.Empty, SendNotifications.SendOnCompleted(settings, @"HOST\SQLEXPRESS", "Clinic", new DateTime(2024, 1, 1, 20, 0, 0)));

                var (recipients, data) = sink.Messages.Single();
                // Both addresses from the ';'-separated ToEmail receive the mail, yet only the
                // first is in the To header, so the second never appears in the data.
                Assert.Equal(new[] { "admin@clinic.test", "second@clinic.test" }, recipients);
                Assert.Contains("UO Backup for [HOST - Clinic] was Successfully Completed", data);
                Assert.Contains("To: admin@clinic.test", data);
                Assert.DoesNotContain("second@clinic.test", data);
                // The configured username is expected to appear in the message data.
                Assert.Contains("backup@clinic.test", data);
                Assert.Contains("[HOST - Clinic] Backup, scheduled for", Decoded(data));
            }
        }

        [Fact]
        public void FailureGoesToSupportEvenWhenTheClinicTurnedFailureMailsOff()
        {
            PointAtLoopback(Port + 1);
            using (var sink = new SmtpSink(Port + 1))
            {
                var settings = new BackupNotification { ToEmail = "admin@clinic.test", OnFails = false };
                Assert.Equal(string.Empty, SendNotifications.SendOnFails(settings, @"HOST\SQLEXPRESS", "Clinic", "Dental Co", "555-0199", "disk full", DateTime.Now));

                var (recipients, data) = sink.Messages.Single();
                // Even with OnFails false the mail goes out, but only to
                // SendNotifications.EmailToPelterel and not to ToEmail.
                Assert.Equal(new[] { SendNotifications.EmailToPelterel }, recipients);
                Assert.Contains("Failed To Complete", data);
                Assert.Contains("Dental Co", Decoded(data));
            }
        }

        [Fact]
        public void SendingReportsSettingsAndServerErrors()
        {
            PointAtLoopback(Port + 2);
            // Settings are checked before any connection: null settings and a ToEmail that fails
            // validation return these messages.
            Assert.Equal("No Notification Settings", SendNotifications.SendTest(null));
            Assert.Equal("Not valid 'ToEmail'", SendNotifications.SendTest(new BackupNotification { ToEmail = "admin@clinic.test, bad" }));
            // Nothing listens on Port + 2, yet SendOnWasNot is expected to return an empty string
            // for these settings, where OnWasNotDone keeps its default.
            Assert.Equal(string.Empty, SendNotifications.SendOnWasNot(new BackupNotification { ToEmail = "admin@clinic.test" }, "HOST", "Clinic", new[] { DateTime.Now }));
            // nothing listens on this port
            var error = SendNotifications.SendTest(new BackupNotification { ToEmail = "admin@clinic.test" });
            // The connection failure comes back as a non-empty message rather than the success
            // text.
            Assert.NotEqual("Email sent successfully", error);
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
