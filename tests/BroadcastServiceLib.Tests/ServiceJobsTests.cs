/*
 * A shared fixture starts local SMS gateway, MailChimp and PostMark servers. It then runs the
 * service with its MailChimp and PostMark URLs overridden to point at them, and waits until the
 * eBroadcast process is running. Every class in the "Service" collection shares that one fixture,
 * so the servers and the service start once and are disposed after the whole collection. Each test
 * sends a command to the service's transport port and fails on any channel error. It then checks
 * the command's result, response text or exception message against what the local servers were
 * started with or hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseCommunications.TCP.AbstractLayer;
using BroadcastServiceLib.POCO;
using MailerSmtp;
using MailerSmtp.Model;
using Tests.Shared;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using Xunit;

namespace BroadcastServiceLib.Tests
{
    /// <summary>
    /// The service with its shipped config, the eBroadcast process's outside services pointed at the replacements of stubs/.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// These are the key and token the local servers are started with; tests that pass them are
        /// accepted, and any other value is refused.
        /// </summary>
        public const string MailChimpKey = "0a1b2c3d4e5f-lc1", PostMarkToken = "server-token";
        private readonly IDisposable[] _servers;
        public readonly RunningService Service;

        public ServiceFixture()
        {
            _servers = new IDisposable[]
            {
                SwiftSmsGateway.Program.Start(43351), // the port of the shipped SwiftSMSSoap endpoint
                MailChimpServer.Program.Start(43301, MailChimpKey, "Clinic", new[] { "Patients", "Newsletter" }),
                PostMarkServer.Program.Start(43302, PostMarkToken)
            };
            // Each tuple overrides one setting by name. "{0}" is a format placeholder that the
            // service fills in when it builds the URL.
            Service = new RunningService(("MailChimpServerUrl", "http://localhost:43301/{0}/3.0/"), ("PostMarkApiUrl", "http://localhost:43302"));
            // No command may be sent before this returns, or it would reach a process that is not
            // yet running.
            Service.WaitForRunning("eBroadcast");
        }

        public void Dispose()
        {
            // The service is disposed before the servers it talks to.
            Service.Dispose();
            Array.ForEach(_servers, s => s.Dispose());
        }
    }

    /// <summary>
    /// The name ties the fixture to every class marked [Collection("Service")]; those classes run
    /// one after another on a single shared instance.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }

    /// <summary>
    /// Each job sent as 012's SendClient sends it, to the eBroadcast process the service hosts.
    /// </summary>
    [Collection("Service")]
    public class ServiceJobsTests
    {
        private const string ConnectionString = "Data Source=localhost;Initial Catalog=Clinic;Integrated Security=True";

        /// <summary>
        /// The reply comes back as a new command object that replaces the one passed in, so the
        /// caller reads results from the returned value.
        /// </summary>
        private static T Send<T>(T command) where T : AbstractProcessCommand
        {
            command = AbstractProcessCommunicator.SendCommandToUniversalTransport(command, "localhost", AbstractProcessCommunicator.UniversalTransportHostPort, 10000);
            Assert.Null(command.ChannelError);
            return command;
        }

        [Fact]
        public void TestSmsIsQueuedByTheGatewayAndANumberIsRequired()
        {
            var sent = Send(new SendTestSmsCommand("4165550100", "account-key", "4165550199", "ann", ConnectionString));
            Assert.True(sent.QueuedSuccessfully, sent.ResponseString ?? sent.ExceptionMessage);
            // The gateway's queue is shared across the fixture, so the message id is taken from
            // its count after sending. For example, with two messages already queued, Count is 3,
            // the reply must read "Message 3 queued", and index 2 holds this message.
            var id = SwiftSmsGateway.Program.Queue.Count;
            Assert.Equal($"Message {id} queued", sent.ResponseString);
            Assert.Equal(("account-key", "4165550100"), (SwiftSmsGateway.Program.Queue[id - 1].AccountKey, SwiftSmsGateway.Program.Queue[id - 1].Number));

            // An empty cell number is refused inside the process: QueuedSuccessfully is false and
            // the reason is in ResponseString, while the channel reports no error.
            var refused = Send(new SendTestSmsCommand("", "account-key", "4165550199", "ann", ConnectionString));
            Assert.False(refused.QueuedSuccessfully);
            Assert.Equal("Cell number is required", refused.ResponseString);
        }

        [Fact]
        public void MailChimpCheckAcceptsTheAccountsKeyOnly()
        {
            Assert.Null(Send(new CheckMailChimpSettingsCommand("ann", ConnectionString, ServiceFixture.MailChimpKey)).ExceptionMessage);
            // Any key other than the account's comes back as "Invalid Api Key." in
            // ExceptionMessage rather than as a channel error.
            Assert.Equal("Invalid Api Key.", Send(new CheckMailChimpSettingsCommand("ann", ConnectionString, "ffffffffffff-lc1")).ExceptionMessage);
        }

        [Fact]
        public void MailChimpListsAreTheAccountsLists()
        {
            var command = Send(new GetMailChimpListsCommand("ann", ConnectionString, ServiceFixture.MailChimpKey));
            Assert.Null(command.ExceptionMessage);
            // Result is a serialized byte array; deserialized, it holds the server's lists in the
            // order they were given, each with its own id.
            var lists = (List<MailChimpList>)AbstractCommunicator.ObjectFromByteArray(command.Result);
            Assert.Equal(new[] { "Patients", "Newsletter" }, lists.Select(l => l.Name));
            Assert.Equal(2, lists.Select(l => l.Id).Distinct().Count());
        }

        [Fact]
        public void PostMarkMessageIsReadBackByIdWithItsServerToken()
        {
            // The message is sent as the mailer sends it, to the PostMark API the process was pointed at.
            string error = null;
            Assert.True(PostMarkHelper.SendViaPostMark(ServiceFixture.PostMarkToken, "outbound", null, "desk@clinic.test", "Reminder", "<p>See you</p>",
                "ann@patient.test", true, null, ref error), error);
            // Single() throws unless the PostMark server holds exactly one message, which is the
            // one just sent.
            var id = PostMarkServer.Program.Messages.Keys.Single();

            var command = Send(new GetPostMarkMessageCommand("ann", ConnectionString, ServiceFixture.PostMarkToken, id));
            Assert.Null(command.ExceptionMessage);
            var message = (MessageDetails)AbstractCommunicator.ObjectFromByteArray(command.Result);
            Assert.Equal((id, "ann@patient.test", "Reminder", "<p>See you</p>"), (message.MessageId, message.To, message.Subject, message.HtmlBody));

            // Reading the same id with a different token returns the server's refusal as
            // ExceptionMessage.
            Assert.Equal("The server token is not valid.", Send(new GetPostMarkMessageCommand("ann", ConnectionString, "other-token", id)).ExceptionMessage);
        }
    }
}
