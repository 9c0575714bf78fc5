/*
 * Client side of the channel protocol: OpenChannel asks the server at Address and Port for a
 * dedicated channel, then connects to the port it returns. The data methods then exchange
 * TransferCommands over that connection. OpenChannel and Connect set channelPort, client and
 * stream, and every later call relies on them, so OpenChannel must succeed first or each data
 * method throws. Open and close return failures as exceptions. The data methods disconnect and
 * then throw an InvalidOperationException naming the method, address and channel port.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using BaseCommunications.TCP.AbstractLayer;
using UniversalCommunications.UniversalTransport.AbstractLayer;
using static BaseCommunications.TCP.AbstractLayer.AbstractCommunicator;

namespace UniversalCommunications.UniversalTransport
{
    public class Client : AbstractCommunicator
    {
        private const string channelNotOpenMessage = "Channel not open";
        private const string errorPattern = "UniversalTransport {0} exception. Address={1} ChannelPort={2}";
        private int channelPort;
        private TcpClient client;
        private NetworkStream stream;

        public string Address { get; }
        public int Port { get; }
        /// <summary>
        /// False until Connect has created the TcpClient; after that it follows the client's
        /// Connected flag.
        /// </summary>
        public bool IsOpen => client?.Connected ?? false;

        public Client(string address, int port)
        {
            Address = address;
            Port = port;
        }

        /// <summary>
        /// Returns null on success, or the failure as an exception, instead of throwing. The
        /// request goes to the main Port, the channel id in the reply becomes channelPort, and
        /// Connect opens a second connection to that port.
        /// </summary>
        public Exception OpenChannel(int maxInactivityTime, int timeout = 0)
        {
            if (IsOpen)
                return new InvalidOperationException("Channel is already open");
            var openChannelCommand = new OpenChannelCommand(maxInactivityTime);
            var openResponse = SendCommandToTcpChannel<OpenChannelCommand, OpenChannelResponseCommand>(
                openChannelCommand,
                Address, Port, timeout);
            // An error may be reported on the sent command as well as on the reply, and the
            // request's error is checked first.
            if (openChannelCommand.ChannelError != null)
                return openChannelCommand.ChannelError;
            if (openResponse.ChannelError != null)
                return openResponse.ChannelError;
            channelPort = openResponse.ChannelId;
            try
            {
                Connect(timeout);
                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        /// <summary>
        /// Sends a close command with no descriptor or data, which the channel ends on without
        /// forwarding, then disconnects.
        /// </summary>
        public Exception CloseChannel(int timeout = 0)
        {
            if (!IsOpen)
                return new InvalidOperationException("Channel is already closed");
            try
            {
                var dataTransferCommand = new TransferCommand(channelPort, null,
                    ChannelBehavior.close, null);
                CommandToChannel(dataTransferCommand, stream);
                Disconnect();
                return null;
            }
            catch (Exception exc)
            {
                return exc;
            }
        }

        private void Connect(int timeout)
        {
            client = new TcpClient();
            // A timeout of 0 sets no timeout and keeps the TcpClient defaults.
            if (timeout != 0)
            {
                client.ReceiveTimeout = timeout;
                client.SendTimeout = timeout;
            }
            client.Connect(Address, channelPort);
            stream = client.GetStream();
        }

        private void Disconnect()
        {
            stream?.Close();
            client?.Close();
        }

        /// <summary>
        /// transmitAndClose makes the channel forward the data and end, so no reply is read and the
        /// connection closes right after writing.
        /// </summary>
        public void PushData(string descriptor, byte[] data)
        {
            if (!IsOpen)
                throw new InvalidOperationException(string.Format(errorPattern, "PushData", Address, channelPort),
                    new Exception(channelNotOpenMessage));
            try
            {
                var dataTransferCommand = new TransferCommand(channelPort, descriptor,
                    ChannelBehavior.transmitAndClose, data);
                CommandToChannel(dataTransferCommand, stream);
                Disconnect();
            }
            catch (Exception exc)
            {
                Disconnect();
                throw new InvalidOperationException(string.Format(errorPattern, "PushData", Address, channelPort),
                    exc);
            }
        }

        /// <summary>
        /// A server error message is thrown and then wrapped by the catch, so callers see it as the
        /// inner exception. A transmitAndResponse or transmitAndWait reply keeps the connection
        /// open. A transmitAndClose reply returns the data and disconnects, and a close reply
        /// disconnects and returns null. Only one response is read.
        /// </summary>
        public byte[] SendData(string descriptor, byte[] data)
        {
            if (!IsOpen)
                throw new InvalidOperationException(string.Format(errorPattern, "SendData", Address, channelPort),
                    new Exception(channelNotOpenMessage));
            try
            {
                var dataTransferCommand = new TransferCommand(channelPort, descriptor,
                    ChannelBehavior.transmitAndResponse, data);
                CommandToChannel(dataTransferCommand, stream);
                var response = CommandFromChannel<TransferResponseCommand>(stream);
                if (response == null)
                    throw new Exception("Invalid response command");
                if (response.ErrorMessage != null)
                    throw new InvalidOperationException(response.ErrorMessage);
                switch (response.ChannelBehavior)
                {
                    case ChannelBehavior.transmitAndResponse:
                    case ChannelBehavior.transmitAndWait:
                        return response.Data;
                    case ChannelBehavior.transmitAndClose:
                        Disconnect();
                        return response.Data;
                    case ChannelBehavior.close:
                        Disconnect();
                        return null;
                    default:
                        return null;
                }
            }
            catch (Exception exc)
            {
                Disconnect();
                throw new InvalidOperationException(string.Format(errorPattern, "SendData", Address, channelPort),
                    exc);
            }
        }

        /// <summary>
        /// A reply is read only for transmitAndResponse. With transmitAndWait the channel forwards
        /// the item without answering, so the connection stays open for the next item;
        /// transmitAndClose or close disconnects. Example: sending transmitAndWait,
        /// transmitAndWait, transmitAndClose delivers three items, then closes.
        /// </summary>
        public byte[] PushBatchItem(string descriptor, byte[] data, ChannelBehavior behavior)
        {
            if (!IsOpen)
                throw new InvalidOperationException(string.Format(errorPattern, "PushBatchItem", Address, channelPort),
                    new Exception(channelNotOpenMessage));
            try
            {
                var dataTransferCommand = new TransferCommand(channelPort, descriptor, behavior, data);
                CommandToChannel(dataTransferCommand, stream);
                switch (behavior)
                {
                    case ChannelBehavior.transmitAndResponse:
                        var response = CommandFromChannel<TransferResponseCommand>(stream);
                        if (response == null)
                            throw new Exception("Invalid response command");
                        if (response.ErrorMessage != null)
                            throw new InvalidOperationException(response.ErrorMessage);
                        return response.Data;
                    case ChannelBehavior.transmitAndWait:
                        return null;
                    case ChannelBehavior.transmitAndClose:
                    case ChannelBehavior.close:
                        Disconnect();
                        return null;
                    default:
                        return null;
                }
            }
            catch (Exception exc)
            {
                Disconnect();
                throw new InvalidOperationException(string.Format(errorPattern, "PushBatchItem", Address, channelPort),
                    exc);
            }
        }

        /// <summary>
        /// Sends one transmitAndResponse request and collects response payloads. A close response
        /// stops the loop without adding data, while a transmitAndClose response is added and then
        /// stops it. The optional callback gets a zero-based index and the response, and returning
        /// false stops early. Example: wait, wait, transmitAndClose gives three payloads and
        /// indices 0, 1, 2. The connection is always closed afterwards.
        /// </summary>
        public IEnumerable<byte[]> PullBatch(string descriptor, byte[] data,
            Func<int, TransferResponseCommand, bool> dataPullCallback)
        {
            if (!IsOpen)
                throw new InvalidOperationException(string.Format(errorPattern, "PullBatch", Address, channelPort),
                    new Exception(channelNotOpenMessage));
            try
            {
                var list = new List<byte[]>();
                var iteration = 0;
                var dataTransferCommand = new TransferCommand(channelPort, descriptor,
                    ChannelBehavior.transmitAndResponse, data);
                CommandToChannel(dataTransferCommand, stream);
                TransferResponseCommand response;
                do
                {
                    response = CommandFromChannel<TransferResponseCommand>(stream);
                    if (response == null)
                        throw new Exception("Invalid response command");
                    // Unlike SendData, an empty error message is not treated as a failure here.
                    if (!string.IsNullOrEmpty(response.ErrorMessage))
                        throw new Exception(response.ErrorMessage);
                    if (response.ChannelBehavior == ChannelBehavior.close)
                        break;
                    list.Add(response.Data);
                    if (dataPullCallback != null)
                    {
                        if (!dataPullCallback(iteration++, response))
                            break;
                    }
                } while (response.ChannelBehavior != ChannelBehavior.transmitAndClose);

                Disconnect();
                return list;
            }
            catch (Exception exc)
            {
                Disconnect();
                throw new InvalidOperationException(string.Format(errorPattern, "PullBatch", Address, channelPort),
                    exc);
            }
        }

        /// <summary>
        /// Sends a fixed descriptor with commandAction serialized, or null when it is empty.
        /// Channel and reply errors are thrown. The payload is cast with as, so a payload of
        /// another type yields null. transmitAndClose and close replies disconnect, and other
        /// replies leave the connection open.
        /// </summary>
        public StatisticItem GetStatistic(string commandAction)
        {
            if (!IsOpen)
                throw new InvalidOperationException(string.Format(errorPattern, "GetStatistic", Address, channelPort),
                    new Exception(channelNotOpenMessage));
            try
            {
                var data = string.IsNullOrEmpty(commandAction) ? null : ObjectToByteArray(commandAction);
                var dataTransferCommand = new TransferCommand(channelPort, "Get Universal Transport Statistics",
                    ChannelBehavior.transmitAndResponse, data);
                CommandToChannel(dataTransferCommand, stream);
                var response = CommandFromChannel<TransferResponseCommand>(stream);
                if (response.ChannelError != null)
                    throw response.ChannelError;
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                    throw new Exception(response.ErrorMessage);
                var obj = ObjectFromByteArray(response.Data);
                switch (response.ChannelBehavior)
                {
                    case ChannelBehavior.transmitAndClose:
                        Disconnect();
                        return ObjectFromByteArray(response.Data) as StatisticItem;
                    case ChannelBehavior.close:
                        Disconnect();
                        return null;
                    default:
                        return ObjectFromByteArray(response.Data) as StatisticItem;
                }
            }
            catch (Exception exc)
            {
                Disconnect();
                throw new InvalidOperationException(string.Format(errorPattern, "GetStatistic", Address, channelPort),
                    exc);
            }
        }
    }
}
