/*
 * Serves one dedicated TCP port for a single client conversation and hands each received
 * TransferCommand to its channel container. The constructor starts a listener task and an
 * inactivity watchdog without awaiting either. The listener accepts one connection and runs
 * TransmitData until the conversation ends. The watchdog disposes the channel once nothing has
 * happened for longer than MaxInactivityTime. The two share lastActivityTime, which the message
 * loop refreshes, and isProlongedInactivity, which the watchdog sets before disposing. However the
 * conversation ends, the channel disposes itself, so it never accepts a second client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UniversalCommunications.UniversalTransport.AbstractLayer;
using static BaseCommunications.TCP.AbstractLayer.AbstractCommunicator;

namespace UniversalCommunications.UniversalTransport
{
    public class Channel : AbstractChannel
    {
        /// <summary>
        /// Serialized into the payload of each follow-up command the channel sends to the container
        /// while the container keeps answering with transmitAndWait.
        /// </summary>
        public const string IterationCommandObject = "Iteration Command Object";

        private readonly string errorPrefix;
        private readonly TcpListener channelListener;
        private TcpClient currentTcpClient;
        /// <summary>
        /// Set by the watchdog just before it disposes the channel, and read in the listener's
        /// catch block to decide how the resulting failure is handled.
        /// </summary>
        private bool isProlongedInactivity;
        /// <summary>
        /// Refreshed on every command read and on every wait iteration, and the watchdog measures
        /// idleness from it.
        /// </summary>
        private DateTime lastActivityTime = DateTime.Now;

        public override TimeSpan InactivitySpan => DateTime.Now - lastActivityTime;
        public override TimeSpan MaxInactivitySpan => TimeSpan.FromMilliseconds(MaxInactivityTime);
        public int Port => ChannelId;
        public int MaxInactivityTime { get; } = 0;

        /// <summary>
        /// The port doubles as the channel id passed to the base class; for example, port 5100
        /// gives the errorPrefix "Channel Port=5100:" followed by a newline.
        /// </summary>
        internal Channel(int port, int maxInactivityTime, IChannelContainer channelContainer) : base(channelContainer, port)
        {
            this.MaxInactivityTime = maxInactivityTime;
            errorPrefix = $"Channel Port={Port}:{Environment.NewLine}";
            channelListener = new TcpListener(IPAddress.Any, Port);
            // Neither task is awaited, so construction returns at once while the listener waits
            // for a client and the watchdog begins its 100 ms checks.
            Task startTcpListenerTask = StartTcpListener();
            Task inactivityTrackingTask = InactivityTracking();
        }

        #region public overrides
        /// <summary>
        /// Closing the accepted client and stopping the listener interrupts a blocked accept or
        /// read on the listener task, which then reaches its finally block and calls Dispose again;
        /// the IsDisposed check lets such a repeat call return early.
        /// </summary>
        public override void Dispose()
        {
            if (IsDisposed)
                return;
            currentTcpClient?.Dispose();
            channelListener?.Stop();
            base.Dispose();
        }
        #endregion public overrides

        #region private methods
        /// <summary>
        /// Checks idleness every 100 ms by starting a new un-awaited call of itself rather than
        /// looping. Example: with MaxInactivityTime 5000 and the last activity 5100 ms ago, the
        /// flag is set and the channel disposes itself; at 4900 ms another check is scheduled
        /// instead.
        /// </summary>
        private async Task InactivityTracking()
        {
            if (IsDisposed)
                return;
            await Task.Delay(100);
            var iterationTime = (DateTime.Now - lastActivityTime).TotalMilliseconds;
            if (iterationTime > MaxInactivityTime)
            {
                this.isProlongedInactivity = true;
                Dispose();
            }
            else
            {
                Task inactivityTracking = InactivityTracking();
            }
        }

        /// <summary>
        /// Runs the blocking accept and the whole conversation on a separate task so the caller is
        /// not held. Exactly one client is accepted, and when TransmitData returns or throws, the
        /// finally block disposes the channel.
        /// </summary>
        private async Task StartTcpListener()
        {
            channelListener.Start();
            var channelTask = new Task(() =>
            {
                try
                {
                    currentTcpClient = channelListener.AcceptTcpClient();
                    using (currentTcpClient)
                    {
                        using (var stream = currentTcpClient.GetStream())
                        {
                            TransmitData(stream);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // When the watchdog flag is not set, the exception is wrapped with the
                    // inactivity message. When it is set, the port is reported to the container as
                    // unreliable along with the inactivity limit in milliseconds. In both cases
                    // the exception is logged with the port prefix if a log exists.
                    if (!this.isProlongedInactivity)
                    {
                        exc = new Exception("Channel closed due to long inactivity", exc);
                    }
                    else
                    {
                        ChannelContainer.RegisterUnreliablePort(new UnreliablePort(Port,
                            Convert.ToInt32(MaxInactivitySpan.TotalMilliseconds)));
                    }

                    ChannelContainer.Log?.WriteToLog(exc, errorPrefix);
                }
                finally
                {
                    Dispose();
                }
            });
            channelTask.Start();
            await channelTask;
        }

        /// <summary>
        /// Handles one command by the same rules as TransmitData, but where more commands are
        /// expected it continues the conversation by calling TransmitData on the same stream
        /// instead of looping.
        /// </summary>
        private void TransmitDataWithRecursion(NetworkStream stream)
            //big commands is pain. Longsleep commands is pain too
        {
            lastActivityTime = DateTime.Now;
            var command = CommandFromChannel<TransferCommand>(stream);
            if (command.ChannelId != Port)
            {
                var error = new Exception($"Command.ChannelId ({command.ChannelId}) is not valid");
                if (command.ChannelBehavior == ChannelBehavior.transmitAndResponse)
                {
                    var errorCommand = new TransferResponseCommand(command.ChannelId, command.Descriptor,
                        ChannelBehavior.close, null, error.Message);
                    CommandToChannel<TransferResponseCommand>(errorCommand, stream);
                }
                throw error;
            }
            switch (command.ChannelBehavior)
            {
                case ChannelBehavior.transmitAndClose:
                    ChannelContainer.TransmitData(command);
                    break;
                case ChannelBehavior.close:
                    break;
                case ChannelBehavior.transmitAndResponse:
                    var response = ChannelContainer.TransmitData(command);
                    switch (response.ChannelBehavior)
                    {
                        case ChannelBehavior.transmitAndResponse:
                            CommandToChannel(response, stream);
                            TransmitData(stream);
                            break;
                        case ChannelBehavior.transmitAndWait:
                            var innerResponse = response;
                            while (innerResponse.ChannelBehavior == ChannelBehavior.transmitAndWait)
                            {
                                CommandToChannel(innerResponse, stream);
                                innerResponse = ChannelContainer.TransmitData(
                                    new TransferCommand(command.ChannelId, command.Descriptor,
                                        command.ChannelBehavior, ObjectToByteArray(IterationCommandObject)));
                                lastActivityTime = DateTime.Now;
                            }

                            CommandToChannel(innerResponse, stream);
                            if (innerResponse.ChannelBehavior == ChannelBehavior.transmitAndResponse)
                            {
                                TransmitData(stream);
                            }

                            break;
                        case ChannelBehavior.transmitAndClose:
                        case ChannelBehavior.close:
                            CommandToChannel(response, stream);
                            break;
                    }

                    break;
                case ChannelBehavior.transmitAndWait:
                    ChannelContainer.TransmitData(command);
                    TransmitData(stream);
                    break;
            }
        }

        /// <summary>
        /// Each pass reads one TransferCommand, checks that it names this channel and acts on its
        /// ChannelBehavior. The loop ends on close, on a transmitAndClose request or on a closing
        /// reply. Any exception propagates to the listener task, which logs it and disposes the
        /// channel.
        /// </summary>
        private void TransmitData(NetworkStream stream)
        {
            while (true)
            {
                // Refreshed before the read, so time spent blocked waiting for the next command
                // counts as inactivity.
                lastActivityTime = DateTime.Now;
                var command = CommandFromChannel<TransferCommand>(stream);
                // A command for another port is rejected. If the sender expects a reply, it first
                // receives a close response carrying the error text, so it is not left waiting.
                if (command.ChannelId != Port)
                {
                    var error = new Exception($"Command.ChannelId ({command.ChannelId}) is not valid");
                    if (command.ChannelBehavior == ChannelBehavior.transmitAndResponse)
                    {
                        var errorCommand = new TransferResponseCommand(command.ChannelId, command.Descriptor,
                            ChannelBehavior.close, null, error.Message);
                        CommandToChannel<TransferResponseCommand>(errorCommand, stream);
                    }
                    throw error;
                }
                
                switch (command.ChannelBehavior)
                {
                    // One-way push: the command is forwarded and the conversation ends without a
                    // reply.
                    case ChannelBehavior.transmitAndClose:
                        ChannelContainer.TransmitData(command);
                        return;
                    case ChannelBehavior.close:
                        return;
                    case ChannelBehavior.transmitAndResponse:
                        var response = ChannelContainer.TransmitData(command);
                        switch (response.ChannelBehavior)
                        {
                            // The reply is sent and the loop reads the next request on the same
                            // connection.
                            case ChannelBehavior.transmitAndResponse:
                                CommandToChannel(response, stream);
                                break;
                            // Streaming reply: each transmitAndWait response is sent on, and the
                            // container is asked again under the same descriptor until it answers
                            // with another behavior. That final response is also sent; if it is
                            // transmitAndResponse the loop continues, otherwise the conversation
                            // ends. Example: wait, wait, transmitAndClose sends three responses,
                            // then returns.
                            case ChannelBehavior.transmitAndWait:
                                var innerResponse = response;
                                while (innerResponse.ChannelBehavior == ChannelBehavior.transmitAndWait)
                                {
                                    CommandToChannel(innerResponse, stream);
                                    innerResponse = ChannelContainer.TransmitData(
                                        new TransferCommand(command.ChannelId, command.Descriptor,
                                            command.ChannelBehavior, ObjectToByteArray(IterationCommandObject)));
                                    // Refreshed on each iteration so a long run of partial
                                    // responses does not trip the watchdog.
                                    lastActivityTime = DateTime.Now;
                                }

                                CommandToChannel(innerResponse, stream);
                                if (innerResponse.ChannelBehavior == ChannelBehavior.transmitAndResponse)
                                {
                                    continue;
                                }

                                return;
                            case ChannelBehavior.transmitAndClose:
                            case ChannelBehavior.close:
                                CommandToChannel(response, stream);
                                return;
                        }

                        break;
                    // A batch item that expects no reply is forwarded, and the next command is
                    // read.
                    case ChannelBehavior.transmitAndWait:
                        ChannelContainer.TransmitData(command);
                        break;
                }
            }
        }
        #endregion private methods
    }
}
