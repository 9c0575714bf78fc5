/*
 * Tests the EClaims service process as the service hosts it. The static constructor writes a
 * throwaway .exe.config that names the process and points ServerConfiguration at it through
 * ConfigFileOwner. CreateAsTheService loads the assembly and type from that entry and starts the
 * process. Deliver raises the long-operation manager's private ReceivedClientData event by
 * reflection, and ReplyRecorder captures each reply. Every command carries a connection string to
 * a port with no listener, so each job fails at its database; the tests check how that error,
 * descriptor routing, batches and the stopped state reach the client, in process and over a
 * UniversalTransport host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EClaimsLib.Model;
using UniversalCommunications;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using UniversalInfrastructure.Communication.EClaimsProcess;
using UniversalInfrastructure.Communication.EClaimsProcess.AbstractLayer;
using UniversalInfrastructure.ConfigurationModel;
using Xunit;

namespace EClaimsProcess.Tests
{
    /// <summary>
    /// Points ServerConfiguration at a config file of the test's own.
    /// </summary>
    internal class ConfigFileOwner : System.Reflection.Assembly
    {
        private readonly string _location;
        public ConfigFileOwner(string location) { _location = location; }
        /// <summary>
        /// Only Location is overridden, returning the exe path next to which the static constructor
        /// writes the .config file.
        /// </summary>
        public override string Location => _location;
    }

    /// <summary>
    /// Takes the replies the process writes back to a long-operation connection.
    /// </summary>
    internal class ReplyRecorder : ILongOperationManager
    {
        /// <summary>
        /// The recorder is only passed as the event sender in Deliver and never raises client data
        /// itself, so subscriptions are ignored.
        /// </summary>
        public event EventHandler<DeliveryEventArgs> ReceivedClientData { add { } remove { } }
        public readonly List<Tuple<ulong, AbstractProcessCommand>> Replies = new List<Tuple<ulong, AbstractProcessCommand>>();

        /// <summary>
        /// Each reply is decoded back into a command and paired with the connection id it was sent
        /// to.
        /// </summary>
        public void TransmitDataToClient(ulong connectionId, byte[] data) =>
            Replies.Add(Tuple.Create(connectionId, AbstractProcessCommunicator.CommandFromByteArray<AbstractProcessCommand>(data)));
    }

    public class ProcessTests
    {
        // The clients' connection string, to a port of the tests' range where nothing listens, with a
        // short connect timeout, so every database call fails at once.
        private static readonly string NoDatabase = Veldenia.Models.UniversalCPR.BuildConnectionString("127.0.0.1,41700;Connect Timeout=1", "UniversalCPR");

        static ProcessTests()
        {
            // A GUID-named temp folder per run; only the config file is written there, and no exe
            // exists beside it.
            var dir = Path.Combine(Path.GetTempPath(), "eclaims-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            var exe = Path.Combine(dir, "UniversalService.exe");
            // One process entry, named EClaims, which CreateAsTheService looks up by name.
            File.WriteAllText(exe + ".config", @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""ProcessSettings"" type=""UniversalInfrastructure.ConfigurationModel.ProcessSection, UniversalInfrastructure"" />
  </configSections>
  <appSettings>
    <add key=""SubmissionDely"" value=""0"" />
  </appSettings>
  <ProcessSettings>
    <Process Name=""EClaims"" Assembly=""EClaimsProcess.dll"" Type=""EClaimsProcess.Process"" />
  </ProcessSettings>
</configuration>");
            // The instance is discarded; everything afterwards reads
            // ServerConfiguration.CurrConfig.
            new ServerConfiguration(new ConfigFileOwner(exe));
        }

        /// <summary>
        /// Loads the process the way the service does, from its ProcessSettings line. Each test has its
        /// own manager, since a stopped process keeps answering on its manager.
        /// </summary>
        private static AbstractServiceProcess CreateAsTheService(out Checkpoint checkpoint, ServiceManager manager = null)
        {
            // Single throws unless exactly one entry is named EClaims.
            var entry = ServerConfiguration.CurrConfig.Processes.Single(p => p.Name == "EClaims");
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, entry.Assembly);
            // The assembly is loaded from the test output folder, and the type is created with the
            // entry's name and a ServiceManager, a new one unless a manager is passed in.
            var process = (AbstractServiceProcess)Activator.CreateInstance(
                System.Reflection.Assembly.LoadFrom(path).GetType(entry.Type), entry.Name, manager ?? new ServiceManager("EClaimsProcess.Tests"));
            checkpoint = new Checkpoint();
            // The checkpoint is kept by the caller; the batch test reads the exception the process
            // reports through it.
            process.Start(checkpoint, 1000);
            return process;
        }

        private static ReplyRecorder Deliver(AbstractServiceProcess process, AbstractProcessCommand command, string descriptor = null)
        {
            var recorder = new ReplyRecorder();
            var manager = process.ServiceManager.LongOperationManager;
            // ReceivedClientData is a field-like event, so its delegate lives in a private
            // instance field of the same name; reading that field lets the test raise the event as
            // the manager would.
            var field = manager.GetType().GetField(nameof(ILongOperationManager.ReceivedClientData),
                BindingFlags.Instance | BindingFlags.NonPublic);
            var handlers = (EventHandler<DeliveryEventArgs>)field.GetValue(manager);
            // The descriptor defaults to the command's full type name, which is what routes it,
            // and every reply must echo connection id 7. With no subscriber the invoke is skipped
            // and the recorder stays empty.
            handlers?.Invoke(recorder, new DeliveryEventArgs(descriptor ?? command.GetType().FullName, 7,
                AbstractProcessCommunicator.CommandToByteArray(command)));
            return recorder;
        }

        /// <summary>
        /// The message id, PC and user are fixed values; NoDatabase makes the job fail when it
        /// loads from the database.
        /// </summary>
        private static RequestCommand Claim(double invoiceId) =>
            Communicator.CreateCommand<RequestCommand>(invoiceId, "MSG-1", "PC-1", "tester", NoDatabase);

        [Fact]
        public void StartedProcessRunsAClaimAndReportsTheDatabaseStopStoppedProcessRefuses()
        {
            var process = CreateAsTheService(out var checkpoint);
            try
            {
                Assert.True(process.IsActive);

                // Exactly one reply, on connection 7, of the same command type and with the same
                // invoice id.
                var reply = Assert.Single(Deliver(process, Claim(12)).Replies);
                Assert.Equal(7UL, reply.Item1);
                var answered = Assert.IsType<RequestCommand>(reply.Item2);
                Assert.Equal(12, answered.InvoiceId);
                Assert.Null(answered.ChannelError);
                // The load fails at the database; the error reaches the client in the command.
                Assert.False(string.IsNullOrEmpty(answered.ExceptionMessage));
                Assert.StartsWith("Submission errors", answered.SubmittionErrors);
                Assert.Contains(answered.ErrorsOrWarnings, e => !string.IsNullOrEmpty(e.MESSAGE_DESCRIPTION_CONTENT));
            }
            finally
            {
                process.Stop();
            }

            Assert.False(process.IsActive);
            // A stopped process still answers on its manager, but with a ChannelError saying it is
            // stopped; no job runs, so ExceptionMessage stays null.
            var stopped = Assert.Single(Deliver(process, Claim(13)).Replies).Item2;
            Assert.Equal(13, ((RequestCommand)stopped).InvoiceId);
            Assert.Contains("is stopped", stopped.ChannelError.Message);
            Assert.Null(stopped.ExceptionMessage);
        }

        [Fact]
        public void DescriptorRoutesSingleCommandsBatchesAndForeignData()
        {
            var process = CreateAsTheService(out var checkpoint);
            try
            {
                // Another process's data on the shared manager is left alone.
                Assert.Empty(Deliver(process, Claim(1), "UniversalInfrastructure.Communication.OnlinePortalProcess.GetClinicIdCommand").Replies);

                // Each command type is dispatched to its own job, which answers with the same type.
                var restore = Communicator.CreateCommand<RestoreNullifyResponseCommand>(2, "MSG-2", "PC-1", "tester", NoDatabase);
                var restored = Assert.IsType<RestoreNullifyResponseCommand>(Assert.Single(Deliver(process, restore).Replies).Item2);
                Assert.False(string.IsNullOrEmpty(restored.ExceptionMessage));

                // A batch answers item by item, then a stop command closes it.
                var batch = new BatchCommand<RequestCommand>(new[] { Claim(3), Claim(4) }, "tester", NoDatabase);
                var replies = Deliver(process, batch).Replies.Select(r => r.Item2).ToList();
                // Two items plus the closing stop command give three replies, the items first and
                // in their order.
                Assert.Equal(3, replies.Count);
                Assert.Equal(new double[] { 3, 4 }, replies.Take(2).Cast<RequestCommand>().Select(c => c.InvoiceId));
                Assert.All(replies.Take(2), r => Assert.False(string.IsNullOrEmpty(r.ExceptionMessage)));
                Assert.Equal(AbstractProcessCommand.Actions.stopWaiting, replies[2].Action);

                // A batch of another command type is refused and reported to the watchdog.
                var voids = new BatchCommand<NullifyRequestCommand>(new[] {
                    Communicator.CreateCommand<NullifyRequestCommand>(5, "MSG-5", "PC-1", "tester", NoDatabase) }, "tester", NoDatabase);
                // No reply is sent at all; the refusal shows only in the checkpoint's exception,
                // whose message names the batch type.
                Assert.Empty(Deliver(process, voids).Replies);
                Assert.Contains("BatchCommand<NullifyRequestCommand>", checkpoint.DetectedException.Exception.Message);
            }
            finally
            {
                process.Stop();
            }
        }

        [Fact]
        public void UniversalTransportClientsGetTheClaimAnswersAndTheStoppedRefusal()
        {
            // The service's manager has the fixed port 48655; a host of the tests' range stands in its place.
            const int port = 42200;
            // The host listens on 42200, with Enumerable.Range(42201, 20) giving ports 42201 to
            // 42220.
            var host = new Host(port, Enumerable.Range(42201, 20).ToArray(), false);
            var manager = new ServiceManager("EClaimsProcess.Tests");
            // The host is set into the manager's UniversalTransportManager by reflection before
            // CreateAsTheService, so the process is built on a manager whose transport is this
            // host.
            typeof(ServiceManager).GetField("<UniversalTransportManager>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, host);
            host.Start();
            var process = CreateAsTheService(out _, manager);
            try
            {
                // A single command, as the client's EClaimsLibRequest sends it: the database error comes back in it.
                var answered = AbstractProcessCommunicator.SendCommandToUniversalTransport(Claim(21), "127.0.0.1", port, 10000);
                Assert.Null(answered.ChannelError);
                Assert.Equal(21, answered.InvoiceId);
                Assert.False(string.IsNullOrEmpty(answered.ExceptionMessage));
                Assert.StartsWith("Submission errors", answered.SubmittionErrors);

                // A batch answers item by item, then the stop command.
                var communicator = new Communicator();
                var received = 0;
                communicator.CommandReceived += (s, e) => received++;
                var batch = communicator.SendBatchToUniversalTransport(
                    new BatchCommand<RequestCommand>(new[] { Claim(22), Claim(23) }, "tester", NoDatabase), "127.0.0.1", port, 10000);
                Assert.Null(batch.ChannelError);
                Assert.Equal(new double[] { 22, 23 }, batch.Commands.Take(2).Select(c => c.InvoiceId));
                Assert.All(batch.Commands.Take(2), c => Assert.False(string.IsNullOrEmpty(c.ExceptionMessage)));
                Assert.Equal(AbstractProcessCommand.Actions.stopWaiting, batch.Commands.Last().Action);
                // CommandReceived fires once per reply, the stop command included: 2 + 1 = 3.
                Assert.Equal(3, received);

                // Stopping here, with the host still running, makes the following sends reach a
                // stopped process rather than a missing listener.
                process.Stop();
                var refused = AbstractProcessCommunicator.SendCommandToUniversalTransport(Claim(24), "127.0.0.1", port, 10000);
                Assert.Contains("is stopped", refused.ChannelError?.Message);
                var refusedBatch = communicator.SendBatchToUniversalTransport(
                    new BatchCommand<RequestCommand>(new[] { Claim(25) }, "tester", NoDatabase), "127.0.0.1", port, 10000);
                Assert.Contains("is stopped", refusedBatch.ChannelError?.Message);
            }
            finally
            {
                process.Stop();
                host.Stop();
            }
        }

        [Fact]
        public void SubmissionErrorTextNumbersErrorsThenIssuesAndAppendsOtherErrors()
        {
            var rd = new ResponseData { ACKNOWLEDGMENT_CODE_VALUE = "AE" };
            var error = new ERRORS_OR_WARNINGS { MESSAGE_TYPE = "E" };
            error.MESSAGE_DESCRIPTION.MESSAGE_DESCRIPTION_CONTENT = "Bad policy";
            error.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT = "/a/b";
            rd.ERRORS_OR_WARNINGS.Add(error);
            var issue = new CAUSED { ISSUE_TYPE_CD = "DUP" };
            issue.ISSUE_DETAILS.ISSUE_DETAILS_CONTENT = "Duplicate claim";
            rd.CAUSED.Add(issue);

            // The formatter is a private static method of the claim request type, so it is reached
            // by reflection and called with the response and a list of extra errors.
            var method = typeof(Process).Assembly.GetType("EClaimsProcess.Requests.ChiroPhysioClaimRequest")
                .GetMethod("GetSubmissionErrorDescription", BindingFlags.NonPublic | BindingFlags.Static);
            var text = (string)method.Invoke(null, new object[] { rd,
                new List<ErrorOrWarning> { new ErrorOrWarning { MESSAGE_DESCRIPTION_CONTENT = "Timeout" } } });

            var lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // The expected layout is a header, then the acknowledgement code, then numbered errors
            // with location and description. A blank-ish line and a helpdesk line follow, then
            // issues continuing the numbering at 2, then each extra error's description. Because
            // the text ends with a newline, Split leaves a final empty string.
            Assert.Equal(new[] { "Submission errors", "AcknowledgementCode: AE", "1. Type: E", "Location: /a/b", "Description: Bad policy",
                "  ", "PLEASE CALL HELPDESK 555-010-0100 x2", "2. Type: DUP", "Description: Duplicate claim", "Timeout", "" }, lines);
        }
    }
}
