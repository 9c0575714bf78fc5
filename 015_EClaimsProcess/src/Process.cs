/*
 * Runs e-claim commands that clients send through two channels, the long-operation manager's
 * ReceivedClientData event and a UniversalTransport data distributor. Each command is
 * deserialized, dispatched by its concrete type to a ChiroPhysioClaimRequest method, then
 * serialized and sent back as the reply. Start and Stop switch both channels together between an
 * active mode and a stopped mode, in which replies carry the shared stopped error and no action
 * runs. A BatchCommand<RequestCommand> is handled one item at a time, with the configured
 * submission delay between items, and ends with a stop command.
 */
using EClaimsProcess.Requests;
using System;
using System.Linq;
using System.Reflection;
using UniversalCommunications;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using UniversalInfrastructure.Communication.EClaimsProcess;
using UniversalInfrastructure.Communication.EClaimsProcess.AbstractLayer;
using UniversalInfrastructure.ConfigurationModel;

namespace EClaimsProcess
{
    public class Process : AbstractServiceProcess
    {
        /// <summary>
        /// Built once from the process Name; set as ChannelError on every refusal the
        /// long-operation handler sends while stopped, and handed to the distributor's base class.
        /// </summary>
        private readonly string _stoppedErrorMessage;
        private readonly CommandDistributor _distributor;

        public Process(string name, ServiceManager serviceManager) : base(name, serviceManager)
        {
            _stoppedErrorMessage = $"The Service Process \"{Name}\" is stopped";
            _distributor = new CommandDistributor(serviceManager.UniversalTransportManager, _stoppedErrorMessage);
            // The distributor starts out stopped, so transport commands get the unalive handlers
            // until Start is called.
            _distributor.Stop();
        }

        public override void Start(Checkpoint checkpoint, int checkpointTimerInterval)
        {
            // The base start runs before the event handler is switched and the distributor
            // started; Stop below keeps the same order.
            base.Start(checkpoint, checkpointTimerInterval);

            StartLongOperationManagement();
            _distributor.Start();
        }

        public override void Stop()
        {
            base.Stop();

            StopLongOperationManagement();
            _distributor.Stop();
        }

        /// <summary>
        /// Swaps the stopped handler for the active one and returns false when the service has no
        /// long-operation manager; Start ignores the result.
        /// </summary>
        private bool StartLongOperationManagement()
        {
            if (ServiceManager.LongOperationManager == null)
                return false;
            // Removing a handler that was never added leaves the event unchanged, so this works on
            // the first Start too.
            ServiceManager.LongOperationManager.ReceivedClientData -= LongOperationManager_ReceivedClientData_IsNotAlive;
            ServiceManager.LongOperationManager.ReceivedClientData += LongOperationManager_ReceivedClientData_IsAlive;
            return true;
        }

        /// <summary>
        /// Reverses StartLongOperationManagement, so that incoming commands after Stop are refused
        /// rather than dropped.
        /// </summary>
        private bool StopLongOperationManagement()
        {
            if (ServiceManager.LongOperationManager == null)
                return false;

            ServiceManager.LongOperationManager.ReceivedClientData -= LongOperationManager_ReceivedClientData_IsAlive;
            ServiceManager.LongOperationManager.ReceivedClientData += LongOperationManager_ReceivedClientData_IsNotAlive;
            return true;
        }

        /// <summary>
        /// Active handler: a single command is run and sent back as its own reply; each batch item
        /// is run and sent separately, then a stop command closes the batch.
        /// </summary>
        private void LongOperationManager_ReceivedClientData_IsAlive(object sender, DeliveryEventArgs e)
        {
            if (!Communicator.IsEclaimsDescriptor(e.Descriptor))
                return;

            // Read once per delivery, so every item of one batch waits the same delay.
            var submissionDelay = ServerConfiguration.CurrConfig.SubmissionDely;
            try
            {
                // Only a long-operation manager can send the reply, so other senders get no
                // answer.
                if (!(sender is ILongOperationManager longOperation))
                    return;

                //Converting from a Byte Array to an object of Command. GET
                var commandType = AbstractProcessCommunicator.GetCommandTypeFromDescriptor(e.Descriptor);
                // The payload is deserialized through reflection so that CommandFromByteArray
                // receives the descriptor's own type as its type argument, rather than a fixed
                // base type.
                var commandFromByteArray = typeof(AbstractProcessCommunicator).GetMethod(nameof(AbstractProcessCommunicator.CommandFromByteArray), BindingFlags.Public | BindingFlags.Static);
                if (commandFromByteArray == null)
                    return;
                commandFromByteArray = commandFromByteArray.MakeGenericMethod(commandType);
                var command = commandFromByteArray.Invoke(null, new object[] { e.Data });

                // A generic command type means a batch; RequestCommand is the only element type
                // handled.
                if (commandType.GenericTypeArguments.Any())
                {
                    // Only the simple type name is compared, not the namespace.
                    if (commandType.GenericTypeArguments.First().Name == nameof(RequestCommand))
                    {
                        // A payload that is not a BatchCommand<RequestCommand> fails this cast,
                        // and the outer catch registers it.
                        foreach (var item in ((BatchCommand<RequestCommand>)command).Commands)
                        {
                            // The per-item try lets later items run after one fails; a failed item
                            // sends no reply of its own.
                            try
                            {
                                //Running EClaim-Action according to command. EXECUTE
                                RunEClaimAction(item);

                                //Converting EClaim-Command to an Array of Byte
                                var byteResponse = AbstractProcessCommunicator.CommandToByteArray(item);

                                longOperation.TransmitDataToClient(e.ConnectionId, byteResponse);
                            }
                            catch (Exception itemExc)
                            {
                                Requests.ChiroPhysioClaimRequest.Log.Error($"LongOperationManager_ReceivedClientData_IsAlive: {itemExc.Message}");
                                RegisterException(itemExc);
                            }

                            // The sleep follows every item, the last and failed ones included.
                            // With three items and a delay D, three replies and three waits of D
                            // come before the stop command.
                            System.Threading.Thread.Sleep(submissionDelay);
                        }

                        // The stop command is sent even when some items failed.
                        var bytesResponse = AbstractProcessCommunicator.CommandToByteArray(Communicator.CreateStopCommand<RequestCommand>());
                        longOperation.TransmitDataToClient(e.ConnectionId, bytesResponse);
                    }
                    else
                    {
                        // Other batch element types are only registered as errors, and the client
                        // gets no reply.
                        RegisterException(new Exception($"Operations with BatchCommand<{commandType.GenericTypeArguments.First().Name}> is not supported"));
                    }
                }
                else
                {
                    // A payload that is not an AbstractEClaimCommand gives null here, and
                    // RunEClaimAction then throws into the outer catch.
                    var eClaimCommand = command as AbstractEClaimCommand;

                    //Running EClaim-Action according to command. EXECUTE
                    RunEClaimAction(eClaimCommand);

                    //Converting EClaim-Command to an Array of Byte
                    var byteResponse = AbstractProcessCommunicator.CommandToByteArray(eClaimCommand);

                    longOperation.TransmitDataToClient(e.ConnectionId, byteResponse);
                }
            }
            catch (Exception exc)
            {
                // The error is logged and registered but no reply is sent, so the client receives
                // no response for the failed command.
                Requests.ChiroPhysioClaimRequest.Log.Error($"LongOperationManager_ReceivedClientData_IsAlive: {exc.Message}");
                RegisterException(exc);
            }
        }

        /// <summary>
        /// Stopped handler: echoes each command back with ChannelError set and runs no action.
        /// </summary>
        private void LongOperationManager_ReceivedClientData_IsNotAlive(object sender, DeliveryEventArgs e)
        {
            if (!Communicator.IsEclaimsDescriptor(e.Descriptor))
                return;

            try
            {
                if (!(sender is ILongOperationManager longOperation))
                    return;

                //Converting from a Byte Array to an object of Command. GET
                var commandType = AbstractProcessCommunicator.GetCommandTypeFromDescriptor(e.Descriptor);
                // No reflection is needed here, since only the ChannelError property of the base
                // command is set.
                var command = AbstractProcessCommunicator.CommandFromByteArray<AbstractProcessCommand>(e.Data);

                if (commandType.GenericTypeArguments.Any())
                {
                    if (commandType.GenericTypeArguments.First().Name == nameof(RequestCommand))
                    {
                        var stopCommand = Communicator.CreateStopCommand<RequestCommand>();
                        // A batch is refused as a whole with one stop command carrying the error;
                        // its items are never read.
                        stopCommand.ChannelError = new Exception(_stoppedErrorMessage);

                        //Converting EClaim-Command to an Array of Byte
                        var byteResponse = AbstractProcessCommunicator.CommandToByteArray(stopCommand);

                        longOperation.TransmitDataToClient(e.ConnectionId, byteResponse);
                    }
                    else
                    {
                        RegisterException(new Exception($"Operations with BatchCommand<{commandType.GenericTypeArguments.First().Name}> is not supported"));
                    }
                }
                else
                {
                    command.ChannelError = new Exception(_stoppedErrorMessage);

                    //Converting EClaim-Command to an Array of Byte
                    var byteResponse = AbstractProcessCommunicator.CommandToByteArray(command);

                    longOperation.TransmitDataToClient(e.ConnectionId, byteResponse);
                }
            }
            catch (Exception exc)
            {
                // Unlike the active handler, failures here are registered but not logged.
                RegisterException(exc);
            }
        }

        /// <summary>
        /// Dispatch is on the runtime type's simple name. An unmatched type runs nothing and is
        /// still sent back unchanged, and a null command throws on GetType.
        /// </summary>
        private static void RunEClaimAction(AbstractEClaimCommand command)
        {
            switch (command.GetType().Name)
            {
                case nameof(RequestCommand):
                    ChiroPhysioClaimRequest.RequestChiroPhysio(command as RequestCommand);
                    break;
                case nameof(NullifyRequestCommand):
                    ChiroPhysioClaimRequest.NullifyRequestChiroPhysio(command as NullifyRequestCommand);
                    break;
                case nameof(PredeterminationRequestCommand):
                    ChiroPhysioClaimRequest.PredeterminationRequestChiroPhysio(command as PredeterminationRequestCommand);
                    break;
                case nameof(RestoreResponseCommand):
                    ChiroPhysioClaimRequest.RestoreResponseChiroPhysio(command as RestoreResponseCommand);
                    break;
                case nameof(RestoreNullifyResponseCommand):
                    ChiroPhysioClaimRequest.NullifyRestoreResponseChiroPhysio(command as RestoreNullifyResponseCommand);
                    break;
                case nameof(RestorePredeterminationResponseCommand):
                    ChiroPhysioClaimRequest.PredeterminationRestoreResponseChiroPhysio(command as RestorePredeterminationResponseCommand);
                    break;
            }
        }

        /// <summary>
        /// The same jobs for the clients that send to the UniversalTransport host: a single command is
        /// answered with itself; a batch item by item, then a stop command closes it.
        /// </summary>
        internal class CommandDistributor : AbstractDataDistributor
        {
            /// <summary>
            /// Each single-command type and the RequestCommand batch type, by full name, is mapped
            /// to one handler for alive mode and one for unalive mode.
            /// </summary>
            public CommandDistributor(IUniversalTransportManager transportManager, string stoppedErrorMessage)
                : base(transportManager, stoppedErrorMessage)
            {
                var singles = new[] { typeof(RequestCommand), typeof(NullifyRequestCommand), typeof(PredeterminationRequestCommand),
                    typeof(RestoreResponseCommand), typeof(RestoreNullifyResponseCommand), typeof(RestorePredeterminationResponseCommand) }
                    .Select(type => type.FullName).ToArray();
                var batch = typeof(BatchCommand<RequestCommand>).FullName;
                // Alive mode runs the action, with batches answered item by item.
                AliveDataDistributorItems = singles.Select(descriptor => new DataDistributorItem(descriptor, Answer))
                    .Concat(new[] { new DataDistributorItem(batch, AnswerBatch) }).ToArray();
                // In unalive mode single commands go to the base class's common handler, while
                // batches are refused with a stop command.
                UnaliveDataDistributorItems = singles.Select(descriptor => new DataDistributorItem(descriptor, UnAliveCommonHandler))
                    .Concat(new[] { new DataDistributorItem(batch, RefuseBatch) }).ToArray();
            }

            /// <summary>
            /// Wraps the serialized answer with the incoming channel id and descriptor, so the host
            /// routes it back to the same channel.
            /// </summary>
            private static TransferResponseCommand Reply(TransferCommand command, AbstractProcessCommand answer, ChannelBehavior behavior) =>
                new TransferResponseCommand(command.ChannelId, command.Descriptor, behavior, AbstractProcessCommunicator.CommandToByteArray(answer));

            /// <summary>
            /// A single command is answered with itself once the action has run, and the channel is
            /// closed.
            /// </summary>
            private static TransferResponseCommand Answer(TransferCommand command)
            {
                var eClaimCommand = AbstractProcessCommunicator.CommandFromByteArray<AbstractEClaimCommand>(command.Data);
                RunEClaimAction(eClaimCommand);
                return Reply(command, eClaimCommand, ChannelBehavior.transmitAndClose);
            }

            // The host calls again for each next item while the answer says transmitAndWait.
            private TransferResponseCommand AnswerBatch(TransferCommand command)
            {
                // A command that yields no batch manager is rejected with an exception rather than
                // an empty reply.
                var manager = GetCommandBatchManager<RequestCommand>(command, out var isFirst)
                    ?? throw new InvalidOperationException(NotValidBatch);
                // Here the wait comes before every item but the first, not after each as in the
                // long-operation handler. If only the first call reports isFirst, a three-item
                // batch takes four calls and three waits, the last wait just before the stop
                // reply.
                if (!isFirst)
                    System.Threading.Thread.Sleep(ServerConfiguration.CurrConfig.SubmissionDely);
                // Anything that is not a RequestCommand, including the end of the batch, closes
                // the channel with a stop command.
                if (!(manager.GetNextCommand() is RequestCommand item))
                    return Reply(command, Communicator.CreateStopCommand<RequestCommand>(), ChannelBehavior.transmitAndClose);
                RunEClaimAction(item);
                return Reply(command, item, ChannelBehavior.transmitAndWait);
            }

            private TransferResponseCommand RefuseBatch(TransferCommand command)
            {
                var stopCommand = Communicator.CreateStopCommand<RequestCommand>();
                // The stop command carries the stopped error so the client can tell a refusal from
                // a finished batch.
                stopCommand.ChannelError = new Exception(StoppedErrorMessage);
                return Reply(command, stopCommand, ChannelBehavior.transmitAndClose);
            }
        }
    }
}
