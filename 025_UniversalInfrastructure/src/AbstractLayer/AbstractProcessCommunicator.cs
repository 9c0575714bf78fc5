/*
 * Sends AbstractProcessCommand objects to other processes, either over a raw TCP stream with
 * BinaryFormatter or through the UniversalTransport client, and holds the port numbers and
 * intervals that hosts and clients share. The send methods do not throw to the caller: each one
 * catches the exception and stores it in the command's ChannelError, so callers must check that
 * property after every call. A single command travels as one serialized object. A batch is pulled
 * back item by item, each item is raised through CommandReceived, and the full set is then
 * returned as a new BatchCommand. Deserialization goes through ChannelBinder, but serialization
 * uses no binder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using BaseCommunications.Commands.AbstractLayer;
using BaseCommunications.TCP.AbstractLayer;

namespace UniversalInfrastructure.AbstractLayer
{
    public abstract class AbstractProcessCommunicator
    {
        public const int HostPort = 48660;
        /// <summary>
        /// 4 * 60 * 1000 = 240000 ms, which is four minutes; it is passed to OpenChannel as the
        /// inactivity limit for every UniversalTransport channel opened here.
        /// </summary>
        private const int MaxInactivityTime = 4 * 60 * 1000;

        public const int UniversalTransportHostPort = 48655;
        /// <summary>
        /// Ports 49001 through 49020, which is 20 ports; the transport channel range below starts
        /// at 49021 and ends at 49148, so the two ranges touch without overlapping.
        /// </summary>
        public static readonly int[] ClientHandlerPorts = Enumerable.Range(49001, 20).ToArray();
        public static readonly int[] UniversalTransportChannelPorts = Enumerable.Range(49021, 128).ToArray();


        public const int NotificationsHostPort = 48661;
        /// <summary>
        /// Ports 48670 through 48989, which is 320 ports; the range starts above all the single
        /// host ports declared in this class.
        /// </summary>
        public static readonly int[] NotificationHandlerPorts = Enumerable.Range(48670, 320).ToArray();

        public const int NotificationsHostCheckInterval = 8000;
        public const int NotificationsIntervalDeviation = 8000;
        public const int NotificationsClientCheckInterval = 2000;

        public const int LockingHostPort = 48662;

        public const int LockerCheckInterval = 5000;
        public const int LockingLifetimeInterval = 10000;

        public const int ReliableNotificationsHostPort = 48663;



        /// <summary>
        /// Connect to a TCP server and transform the input command with default Tcp protocol
        /// Incoming data does not respond
        /// Verify command.ChannelError after transfer to see if the connection succeeded
        /// </summary>
        public static void PushCommandToTcpChannel<T>(T command, string tcpServerMachineName, int port, int timeout = 0)
            where T : AbstractProcessCommand
        {
            // Both error fields are cleared before the attempt so that a reused command does not
            // report an earlier failure.
            command.ChannelError = null;
            command.ExceptionMessage = null;
            try
            {
                using (var tcpClient = new TcpClient())
                {   
                    // A timeout of 0 leaves the TcpClient defaults in place; any other value
                    // applies to both receive and send.
                    if (timeout != 0) {
                        tcpClient.ReceiveTimeout = timeout;
                        tcpClient.SendTimeout = timeout;
                    }

                    tcpClient.Connect(tcpServerMachineName, port);
                    NetworkStream stream = tcpClient.GetStream();
                    // Only writes: nothing is read back, and the connection closes when the using
                    // block ends, so any reply from the host is never read.
                    CommandToChannel(command, stream);
                }
            }
            catch (Exception ex)
            {
                // Connect, timeout and serialization errors all end up here instead of
                // propagating.
                command.ChannelError = ex;
            }
        }
        
        /// <summary>
        /// Connect to a TCP server and transform the input command with default Tcp protocol
        /// Gets back a response from host
        /// Verify command.ChannelError after transfer to see if the connection succeeded
        /// </summary>
        public static T SendCommandToTcpChannel<T>(T command, string tcpServerMachineName, int port, int timeout = 0)
            where T : AbstractProcessCommand
        {
            command.ChannelError = null;
            command.ExceptionMessage = null;
            try
            {
                using (var tcpClient = new TcpClient())
                {   
                    if (timeout != 0) {
                        tcpClient.ReceiveTimeout = timeout;
                        tcpClient.SendTimeout = timeout;
                    }

                    tcpClient.Connect(tcpServerMachineName, port);
                    NetworkStream stream = tcpClient.GetStream();
                    CommandToChannel(command, stream);
                    // Reads one reply object from the same stream. If that object is not a T, the
                    // cast in CommandFromChannel gives null, null is returned, and ChannelError
                    // stays unset.
                    return CommandFromChannel<T>(stream);
                }
            }
            catch (Exception ex)
            {
                command.ChannelError = ex;
                // On failure the caller's own command comes back with ChannelError set, not a
                // reply object.
                return command;
            }
        }


        /// <summary>
        /// Does not manage huge file transport
        /// </summary>
        public static T SendCommandToUniversalTransport<T>(T command, string hostServerMachineName, int port, int timeout = 0)
            where T : AbstractProcessCommand
        {
            // A new client is created for each call. OpenChannel returns an exception instead of
            // throwing, and a non-null result stops the send before any data goes out.
            var client = new UniversalCommunications.UniversalTransport.Client(hostServerMachineName, port);
            var exc = client.OpenChannel(MaxInactivityTime, timeout);
            if (exc != null)
            {
                command.ChannelError = exc;
                return command;
            }

            try
            {
                byte[] data = AbstractCommunicator.ObjectToByteArray(command);
                // The command's full type name is sent with the bytes, in the descriptor form that
                // GetCommandTypeFromDescriptor resolves.
                byte[] response = client.SendData(command.GetType().FullName, data);
                var responseCommand = AbstractCommunicator.ObjectFromByteArray(response) as T;
                
                // Because of the null-conditional, a reply that does not cast to T also passes
                // this test, so null is returned.
                if (responseCommand?.ChannelError == null)
                    return responseCommand;

                // The remote error is copied onto the caller's command, and that command is
                // returned instead of the remote object.
                command.ChannelError = responseCommand.ChannelError;
                return command;
            }
            catch (Exception exception)
            {
                command.ChannelError = exception;
                return command;
            }
        }

        #region Batch processing

        /// <summary>
        /// Raised once for each batch item that PullBatchCallback accepts; the item is passed as
        /// DoWorkEventArgs.Argument.
        /// </summary>
        public event DoWorkEventHandler CommandReceived;


        /// <summary>
        /// Unlike the single-command senders this is an instance method, because the per-item
        /// callback raises this instance's event.
        /// </summary>
        public BatchCommand<T> SendBatchToUniversalTransport<T>(BatchCommand<T> batchCommand, string hostMachineName, int hostPort, int timeout = 0)
            where T : AbstractProcessCommand
        {
            batchCommand.ChannelError = null;
            batchCommand.ExceptionMessage = null;

            var client = new UniversalCommunications.UniversalTransport.Client(hostMachineName, hostPort);
            var exc = client.OpenChannel(MaxInactivityTime, timeout);
            if (exc != null)
            {
                batchCommand.ChannelError = exc;
                return batchCommand;
            }

            try
            {
                // The whole batch is serialized as one payload, and PullBatchCallback is handed
                // each response as it arrives.
                var responses = client.PullBatch(batchCommand.GetType().FullName, AbstractCommunicator.ObjectToByteArray(batchCommand), PullBatchCallback);
                var commands = responses.Select(item => AbstractCommunicator.ObjectFromByteArray(item) as T).ToArray();

                // The first item that carries an error decides the outcome. For replies [ok,
                // error, ok], the second item's error is copied onto the original batch, and the
                // received items are dropped.
                var failure = commands.FirstOrDefault(item => item.ChannelError != null);
                if (failure == null)
                {
                    // On success a new BatchCommand is built from the received items with the
                    // original user name and connection string; its action defaults to none, so
                    // the request's action is not carried over.
                    return new BatchCommand<T>(commands, batchCommand.UserName, batchCommand.ConnectionString);
                }

                batchCommand.ChannelError = failure.ChannelError;
                return batchCommand;
            }
            catch (Exception ex)
            {
                batchCommand.ChannelError = ex;
                return batchCommand;
            }
        }

        /// <summary>
        /// Unwraps one transferred response into a command. A payload that is not an
        /// AbstractProcessCommand throws InvalidOperationException. An item that carries
        /// ChannelError returns false without raising CommandReceived.
        /// </summary>
        private bool PullBatchCallback(int i, UniversalCommunications.UniversalTransport.TransferResponseCommand responseCommand)
        {
            var command = AbstractCommunicator.ObjectFromByteArray(((AbstractDataCommand)responseCommand).Data) as AbstractProcessCommand ?? throw new InvalidOperationException("The response data has an invalid format");
            if (command.ChannelError != null)
                return false;

            RaiseCommandReceived(command);

            return true;
        }

        private void RaiseCommandReceived(AbstractProcessCommand command)
        {
            CommandReceived?.Invoke(this, new DoWorkEventArgs(command));
        }

        #endregion

        #region Command Channel data

        /// <summary>
        /// Retrieves the object type T from channel and returns the command.
        /// Does no validation or comparison on type.
        /// </summary>
        protected static T CommandFromChannel<T>(Stream stream) where T : AbstractProcessCommand
        {
            // The binder decides which type each serialized type name is bound to when incoming
            // objects are read.
            var formatter = new BinaryFormatter { Binder = new ChannelBinder() };

            // No type check is made: an object that is not a T comes back as null, not as an
            // exception.
            return formatter.Deserialize(stream) as T;
        }

        /// <summary>
        /// Sends command of a declared type to the channel.
        /// </summary>
        protected static void CommandToChannel<T>(T command, Stream stream) where T : AbstractProcessCommand
        {
            var formatter = new BinaryFormatter();

            formatter.Serialize(stream, command);
        }
        #endregion

        #region ByteArrays

        /// <summary>
        /// The command type a descriptor names; descriptors are the full type names the clients send.
        /// </summary>
        public static Type GetCommandTypeFromDescriptor(string descriptor)
        {
            // With throwOnError true, an unresolvable name throws instead of returning null. A
            // name with no assembly qualifier resolves only from the calling assembly or mscorlib.
            return Type.GetType(descriptor, true);
        }

        public static T CommandFromByteArray<T>(byte[] data) where T : AbstractProcessCommand
        {
            var formatter = new BinaryFormatter { Binder = new ChannelBinder() };
            // Reads from the start of the array; as with the stream variant, a non-T object gives
            // null.
            var memory = new MemoryStream(data);

            return formatter.Deserialize(memory) as T;
        }

        public static byte[] CommandToByteArray<T>(T command) where T : AbstractProcessCommand
        {
            var formatter = new BinaryFormatter();
            var memory = new MemoryStream();
            formatter.Serialize(memory, command);

            // ToArray copies every written byte whatever the stream's current position.
            return memory.ToArray();
        }

        #endregion
    }
}
