/*
 * Runs the service's broadcast process, which has two parts. Start sets up the outside services,
 * switches on a CommandDistributor and runs BroadcastServiceAgent.Start on its own background STA
 * thread, and Stop shuts the agent down before the distributor. The distributor keys one handler
 * per command type by the type's full name. While it is running, Answer turns the request bytes
 * back into a command, runs the handler and sends that same command back as the reply. Most
 * handlers take the server and database from the command's connection string, call the mail, SMS,
 * MailChimp or PostMark helpers, and copy results or error text onto the command.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using BaseCommunications.TCP.AbstractLayer;
using BroadcastServiceLib.Agents;
using BroadcastServiceLib.POCO;
using MailerSmtp;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using UniversalInfrastructure.ConfigurationModel;
using Veldenia.Communications;

namespace BroadcastServiceLib
{
    /// <summary>
    /// The service's "eBroadcast" process: runs BroadcastServiceAgent on its own thread and answers the
    /// EBroadcastProcess commands that the clients send to the UniversalTransport host.
    /// </summary>
    public class Process : AbstractServiceProcess
    {
        private readonly CommandDistributor _distributor;
        private Thread _agentThread;

        public Process(string name, ServiceManager serviceManager) : base(name, serviceManager)
        {
            _distributor = new CommandDistributor(serviceManager.UniversalTransportManager, $"The Service Process \"{Name}\" is stopped");
            // The distributor starts out stopped, so requests that come in before Start are routed
            // to the unalive items rather than to the job handlers.
            _distributor.Stop();
        }

        public override void Start(Checkpoint checkpoint, int checkpointInterval)
        {
            base.Start(checkpoint, checkpointInterval);
            // The outside services' addresses from the service's settings (MailChimpService keeps its URL for all instances).
            var config = ServerConfiguration.CurrConfig;
            // An empty setting leaves the MailChimp URL and PostMarkHelper.ApiUrl as they already
            // were.
            if (!string.IsNullOrEmpty(config.MailChimpServerUrl))
                new MailChimpService(config.MailChimpServerUrl);
            if (!string.IsNullOrEmpty(config.PostMarkApiUrl))
                PostMarkHelper.ApiUrl = config.PostMarkApiUrl;
            _distributor.Start();
            // The local machine is handed to the agent before its thread is started, so
            // BroadcastServiceAgent.Start runs with it already set.
            BroadcastServiceAgent.SetPelterelLocalMachine(ServiceManager.PelterelLocalMachine);
            _agentThread = new Thread(BroadcastServiceAgent.Start) { IsBackground = true, Name = Name };
            // The apartment state can only be set before the thread starts, so this call has to
            // come before Start.
            _agentThread.SetApartmentState(ApartmentState.STA);
            _agentThread.Start();
        }

        public override void Stop()
        {
            base.Stop();
            BroadcastServiceAgent.Stop();
            _distributor.Stop();
        }

        /// <summary>
        /// One handler per command type; the answer is the command itself with its results set, or with
        /// ExceptionMessage when the job failed.
        /// </summary>
        internal class CommandDistributor : AbstractDataDistributor
        {
            public CommandDistributor(IUniversalTransportManager transportManager, string stoppedErrorMessage)
                : base(transportManager, stoppedErrorMessage)
            {
                // Each entry casts the incoming command to its concrete type. PingCommand does
                // nothing, so its reply is the command sent back unchanged.
                var handlers = new (Type type, Action<AbstractProcessCommand> run)[]
                {
                    (typeof(PingCommand), c => { }),
                    (typeof(SendEmailCommand), c => SendEmail((SendEmailCommand)c)),
                    (typeof(SendSmsCommand), c => SendSms((SendSmsCommand)c)),
                    (typeof(SendTestEmailCommand), c => SendTestEmail((SendTestEmailCommand)c)),
                    (typeof(SendTestSmsCommand), c => SendTestSms((SendTestSmsCommand)c)),
                    (typeof(CheckEmailSettingsCommand), c => CheckEmailSettings((CheckEmailSettingsCommand)c)),
                    (typeof(CheckMailChimpSettingsCommand), c => CheckMailChimpSettings((CheckMailChimpSettingsCommand)c)),
                    (typeof(GetMailChimpListsCommand), c => GetMailChimpLists((GetMailChimpListsCommand)c)),
                    (typeof(GetMailChimpMergeFieldCommand), c => GetMailChimpMergeFields((GetMailChimpMergeFieldCommand)c)),
                    (typeof(GetPostMarkLogCommand), c => GetPostMarkLog((GetPostMarkLogCommand)c)),
                    (typeof(GetPostMarkMessageCommand), c => GetPostMarkMessage((GetPostMarkMessageCommand)c))
                };
                // Both lists are built from the same table, so the same set of type names is
                // recognised whether the distributor is running or stopped. Only the running list
                // wraps the handlers in Answer.
                AliveDataDistributorItems = Array.ConvertAll(handlers, h => new DataDistributorItem(h.type.FullName, command => Answer(command, h.run)));
                UnaliveDataDistributorItems = Array.ConvertAll(handlers, h => new DataDistributorItem(h.type.FullName, UnAliveCommonHandler));
            }

            private static TransferResponseCommand Answer(TransferCommand transfer, Action<AbstractProcessCommand> run)
            {
                // The command is read back outside the try block, so a failure to read it leaves
                // Answer as an exception instead of becoming ExceptionMessage.
                var command = AbstractProcessCommunicator.CommandFromByteArray<AbstractProcessCommand>(transfer.Data);
                try
                {
                    run(command);
                }
                catch (Exception ex)
                {
                    // When the exception wraps another, the inner message is reported instead.
                    // Only one level is unwrapped.
                    command.ExceptionMessage = (ex.InnerException ?? ex).Message;
                }
                // The reply reuses the request's channel id and descriptor so it is matched to
                // that request, and it asks for the channel to be closed once the reply is sent.
                return new TransferResponseCommand(transfer.ChannelId, transfer.Descriptor, ChannelBehavior.transmitAndClose,
                    AbstractCommunicator.ObjectToByteArray(command));
            }

            /// <summary>
            /// The server and database of the client's connection string.
            /// </summary>
            private static (string server, string db) Database(AbstractProcessCommand command)
            {
                // For example, "Data Source=SRV\SQL;Initial Catalog=Clinic" gives ("SRV\SQL",
                // "Clinic").
                var builder = new SqlConnectionStringBuilder(command.ConnectionString);
                return (builder.DataSource, builder.InitialCatalog);
            }

            private static void Check(CommonResult result, AbstractProcessCommand command)
            {
                // A failure without a description is reported as "Failed". A success leaves
                // ExceptionMessage untouched.
                if (!result.IsSuccess)
                    command.ExceptionMessage = result.ErrorDescription ?? "Failed";
            }

            private static void SendEmail(SendEmailCommand command)
            {
                var (server, db) = Database(command);
                Check(Mailer.SendNowEmail(server, db, command.SendTo, command.Subject, command.Body, command.Files).Result, command);
            }

            private static void SendTestEmail(SendTestEmailCommand command) =>
                Check(Mailer.SendBroadcastTestEmail(command.TestEmail, command.Settings, command.ConnectionString).Result, command);

            private static void CheckEmailSettings(CheckEmailSettingsCommand command)
            {
                var (server, db) = Database(command);
                Check(Mailer.CheckEmailSettings(server, db), command);
            }

            private static void SendSms(SendSmsCommand command)
            {
                var (server, db) = Database(command);
                using (var dbContext = Veldenia.Models.UniversalCPR.Open(server, db))
                {
                    // Only the first SMS settings row is read.
                    var accountKey = System.Linq.Enumerable.FirstOrDefault(dbContext.EM_SmsSettings)?.AccountKey;
                    // Throwing here makes Answer report "SMS settings are not configured" to the
                    // client instead of calling the SMS gateway.
                    if (string.IsNullOrEmpty(accountKey))
                        throw new InvalidOperationException("SMS settings are not configured");
                    var result = new SwiftSMSSoapClient().Send(accountKey, command.PhoneNumber, command.Body);
                    command.Response(result.QueuedSuccessfully, result.ErrorMessage, result.MessageID);
                }
            }

            private static void SendTestSms(SendTestSmsCommand command)
            {
                var result = new SwiftSMSSoapClient().Send(command.AccountKey, command.TestPhoneNumber, "This is a test message from eBroadcast.");
                // On success the text names the queued message id, and on failure it carries the
                // gateway's error.
                command.Response(result.QueuedSuccessfully, result.QueuedSuccessfully ? $"Message {result.MessageID} queued" : result.ErrorMessage);
            }

            private static void CheckMailChimpSettings(CheckMailChimpSettingsCommand command)
            {
                // This does the same as Check, written out inline.
                var result = new MailChimpService().CheckApiKey(command.ApiKey);
                if (!result.IsSuccess)
                    command.ExceptionMessage = result.ErrorDescription ?? "Failed";
            }

            private static void GetMailChimpLists(GetMailChimpListsCommand command)
            {
                var result = EmailQueueHelper.GetMailChimpLists(command.ApiKey);
                Check(result, command);
                // Result is copied even when Check has set ExceptionMessage, so callers should
                // look at ExceptionMessage first.
                command.Result = result.Result;
            }

            private static void GetMailChimpMergeFields(GetMailChimpMergeFieldCommand command)
            {
                var (server, db) = Database(command);
                var result = EmailQueueHelper.GetMailChimpMergeFields(server, db, command.ApiKey, command.ListId, command.WithAdding);
                Check(result, command);
                command.Result = result.Result;
            }

            private static void GetPostMarkLog(GetPostMarkLogCommand command)
            {
                var (server, db) = Database(command);
                // Offset and Count select one page of the log, filtered by recipient and subject.
                var result = EmailQueueHelper.GetPostMarkLog(server, db, command.IsBroadcast, command.Offset, command.Count, command.Recipient, command.Subject);
                Check(result, command);
                // TotalCount is the full number of matching entries, apart from the single page in
                // Result, so the client can page through the log.
                command.TotalCount = result.TotalCount;
                command.Result = result.Result;
            }

            private static void GetPostMarkMessage(GetPostMarkMessageCommand command)
            {
                // No database is needed here, because the message is looked up with the server
                // token that comes with the command.
                var result = EmailQueueHelper.GetPostMarkMessage(command.ServerToken, command.MessageId);
                Check(result, command);
                command.Result = result.Result;
            }
        }
    }
}
