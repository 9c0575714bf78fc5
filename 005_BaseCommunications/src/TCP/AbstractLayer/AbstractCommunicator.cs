/*
 * Shared base for TCP communicators. Its static helpers open a new TcpClient for each call, write
 * one binary-serialized command, and for the send variants read one reply from the same stream.
 * Transport failures are not thrown; they are stored in the command's ChannelError, and the send
 * methods return either the sent command or default. The Serialize region holds the
 * BinaryFormatter helpers these methods use, plus byte-array conversions with a null marker; reads
 * set a ChannelBinder and writes do not.
 */
using BaseCommunications.Commands.AbstractLayer;
using BaseCommunications.Log.AbstractLayer;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;

namespace BaseCommunications.TCP.AbstractLayer
{
    public abstract class AbstractCommunicator
    {
        private AbstractLog _log;
        /// <summary>
        /// Assigning a log disposes the one held before, so an instance handed in here should not
        /// be used elsewhere after it is replaced.
        /// </summary>
        public AbstractLog Log
        {
            get
            {
                return _log;
            }
            set
            {
                _log?.Dispose();
                _log = value;
            }
        }

        public const string LogName = "UO Communications";
        /// <summary>
        /// ObjectFromByteArray returns null when the deserialized value is a string equal to this
        /// marker.
        /// </summary>
        private const string NullToken = ">~~<";

        /// <summary>
        /// Joins the messages of the exception and each inner exception, outermost first, one per
        /// line; an outer "A" wrapping "B" gives "A", a newline, then "B".
        /// </summary>
        public static string CreateErrorMessage(Exception ex)
        {
            if (ex.InnerException != null)
                return ex.Message + Environment.NewLine + CreateErrorMessage(ex.InnerException);
            else
                return ex.Message;
        }

        /// <summary>
        /// Signals the handle, closes it when asked, and returns any exception instead of throwing;
        /// a non-EventWaitHandle argument yields an InvalidCastException, and null yields a
        /// NullReferenceException from Set.
        /// </summary>
        protected static Exception SetWaitHandle(object waitObject, bool closeAfterSet = false)
        {
            try
            {
                var wait = ((EventWaitHandle)waitObject);
                wait.Set();
                if (closeAfterSet)
                    wait.Close();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Looks only at active TCP listeners on this machine, on any local address; outgoing
        /// connections that use the port are not counted.
        /// </summary>
        protected static bool PortIsBusy(int port)
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndPoints = properties.GetActiveTcpListeners();
            return ipEndPoints.Any(item => item.Port == port);
        }

        #region TCP Channel

        /// <summary>
        /// Command push proccess
        /// Send only
        /// Do not wait until the data will be read
        /// </summary>
        protected static void PushCommandToTcpChannel<T>(T command, string hostName, int port, int timeout = 0)
            where T : AbstractCommand
        {
            // Clearing first makes ChannelError describe only this call once it returns; every
            // channel method below does the same.
            command.ChannelError = null;

            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // A timeout of 0 keeps the client defaults; otherwise the value, in
                    // milliseconds, applies to reads and writes but not to Connect.
                    if (timeout != 0)
                    {
                        client.ReceiveTimeout = timeout;
                        client.SendTimeout = timeout;
                    }

                    client.Connect(hostName, port);
                    // Disposing the stream and client ends the connection right after the write,
                    // without waiting for the peer to read.
                    using (NetworkStream channelStream = client.GetStream())
                    {
                        CommandToChannel(command, channelStream);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from name resolution and connect through serialization, is recorded
                // on the command rather than thrown.
                command.ChannelError = ex;
            }
        }

        /// <summary>
        /// Async form of the push; the connect and the buffered write are awaited.
        /// </summary>
        protected static async Task PushCommandToTcpChannelAsync<T>(T command, string hostName, int port, int timeout = 0)
            where T : AbstractCommand
        {
            command.ChannelError = null;

            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    if (timeout != 0)
                    {
                        tcpClient.ReceiveTimeout = timeout;
                        tcpClient.SendTimeout = timeout;
                    }

                    await tcpClient.ConnectAsync(hostName, port);
                    using (NetworkStream channelStream = tcpClient.GetStream())
                    {
                        await CommandToChannelAsync(command, channelStream);
                    }
                }
            }
            catch (Exception ex)
            {
                command.ChannelError = ex;
            }
        }

        /// <summary>
        /// One Command for forward and for backward
        /// </summary>
        protected static T SendCommandToTcpChannel<T>(T command, string hostName, int port, int timeout = 0)
            where T : AbstractCommand
        {
            command.ChannelError = null;

            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (timeout != 0)
                    {
                        client.ReceiveTimeout = timeout;
                        client.SendTimeout = timeout;
                    }

                    client.Connect(hostName, port);
                    using (NetworkStream channelStream = client.GetStream())
                    {
                        // The reply is read from the same connection after the write; when a
                        // timeout is set, ReceiveTimeout bounds that read.
                        CommandToChannel(command, channelStream);
                        // The reply is cast with "as", so a reply of another command type comes
                        // back as null without an error.
                        return CommandFromChannel<T>(channelStream);                        
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the sent command itself is returned with ChannelError set, so a
                // caller checks ChannelError to tell failure from a reply.
                command.ChannelError = ex;
                return command;
            }
        }

        /// <summary>
        /// The write is awaited, but the reply is read with the synchronous CommandFromChannel, so
        /// the thread waits during that read.
        /// </summary>
        public static async Task<T> SendCommandToTcpChannelAsync<T>(T command, string hostName, int port, int timeout = 0)
            where T : AbstractCommand
        {
            command.ChannelError = null;

            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    if (timeout != 0)
                    {
                        tcpClient.ReceiveTimeout = timeout;
                        tcpClient.SendTimeout = timeout;
                    }

                    await tcpClient.ConnectAsync(hostName, port);
                    using (NetworkStream channelStream = tcpClient.GetStream())
                    {
                        await CommandToChannelAsync(command, channelStream);                        
                        return CommandFromChannel<T>(channelStream);                        
                    }
                }
            }
            catch (Exception ex)
            {
                command.ChannelError = ex;
                return command;
            }
        }

        /// <summary>
        /// Different commands for forward and backward
        /// </summary>
        protected static TBackward SendCommandToTcpChannel<TForward, TBackward>(TForward command, string hostName, int port, int timeout = 0)
            where TForward : AbstractCommand
            where TBackward : AbstractCommand
        {
            command.ChannelError = null;

            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (timeout != 0)
                    {
                        client.ReceiveTimeout = timeout;
                        client.SendTimeout = timeout;
                    }

                    client.Connect(hostName, port);
                    using (NetworkStream channelStream = client.GetStream())
                    {
                        CommandToChannel(command, channelStream);
                        // A reply that is not a TBackward comes back as null.
                        return CommandFromChannel<TBackward>(channelStream);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is stored on the forward command and default is returned, so the
                // caller needs the forward command to learn what failed.
                command.ChannelError = ex;
                return default(TBackward);
            }
        }

        /// <summary>
        /// Async form of the two-type send; as above, only the connect and the write are awaited.
        /// </summary>
        public static async Task<TBackward> SendCommandToTcpChannelAsync<TForward, TBackward>(TForward command, string hostName, int port, int timeout = 0)
            where TForward : AbstractCommand
            where TBackward : AbstractCommand
        {
            command.ChannelError = null;

            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    if (timeout != 0)
                    {
                        tcpClient.ReceiveTimeout = timeout;
                        tcpClient.SendTimeout = timeout;
                    }

                    await tcpClient.ConnectAsync(hostName, port);
                    using (NetworkStream channelStream = tcpClient.GetStream())
                    {
                        await CommandToChannelAsync(command, channelStream);
                        return CommandFromChannel<TBackward>(channelStream);
                    }
                }
            }
            catch (Exception ex)
            {
                command.ChannelError = ex;
                return default(TBackward);
            }
        }

        #endregion        

        #region Serialize

        public static object ObjectFromChannel(Stream stream)
        {
            // The formatter uses a ChannelBinder as its binder when reading; the matching writers
            // set none.
            BinaryFormatter formatter = new BinaryFormatter { Binder = new ChannelBinder() };
            return formatter.Deserialize(stream);
        }

        public static void ObjectToChannel(object obj, Stream stream)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, obj);
        }

        public static T CommandFromChannel<T>(Stream stream)
            where T : AbstractCommand
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new ChannelBinder() };
            // Returns null when the object read is not a T.
            return formatter.Deserialize(stream) as T;
        }

        public static void CommandToChannel<T>(T command, Stream stream)
            where T : AbstractCommand
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, command);
        }

        /// <summary>
        /// Serializes into memory first, then writes the whole buffer with one awaited WriteAsync,
        /// because BinaryFormatter itself writes synchronously.
        /// </summary>
        public static async Task CommandToChannelAsync<T>(T command, Stream stream)
            where T : AbstractCommand
        {
            BinaryFormatter formatter = new BinaryFormatter();

            byte[] buffer;
            using (MemoryStream ms = new MemoryStream())
            {
                formatter.Serialize(ms, command);
                buffer = ms.ToArray();
            }

            await stream.WriteAsync(buffer, 0, buffer.Length);
        }
        
        /// <summary>
        /// Same as ObjectToChannel with the arguments in the other order.
        /// </summary>
        public static void Serialize(Stream stream, object graph)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, graph);
        }

        /// <summary>
        /// Buffered async form of Serialize, built the same way as CommandToChannelAsync.
        /// </summary>
        public static async Task SerializeAsync(Stream stream, object graph)
        {
            BinaryFormatter formatter = new BinaryFormatter();

            byte[] buffer;
            using (MemoryStream ms = new MemoryStream())
            {
                formatter.Serialize(ms, graph);
                buffer = ms.ToArray();
            }

            await stream.WriteAsync(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Null input returns null without serializing; otherwise returns the object's binary form.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
                return null;

            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, obj ?? NullToken);
                return stream.ToArray();
            }
        }
        
        public static object ObjectFromByteArray(byte[] data)
        {
            if (data == null)
                return null;

            // Null input returns null above; deserialization here uses the ChannelBinder.
            BinaryFormatter formatter = new BinaryFormatter { Binder = new ChannelBinder() };
            using (MemoryStream stream = new MemoryStream(data))
            {
                var obj = formatter.Deserialize(stream);
                // A string equal to NullToken reads back as null, including a real string that has
                // exactly that text.
                return obj is string && (string)obj == NullToken
                    ? null
                    : obj;
            }
        }
        
        #endregion

        /// <summary>
        /// Only a SocketException with ConnectionRefused is replaced, by a plain Exception whose
        /// message asks the user to start the service on the server computer. The replacement
        /// carries no inner exception, and every other exception is returned unchanged.
        /// </summary>
        public static Exception ErrorConvert(Exception ex)
        {
            if (!(ex is SocketException))
                return ex;

            var socketEx = (SocketException)ex;

            if (socketEx.SocketErrorCode == SocketError.ConnectionRefused)
                return new Exception("Looks like the UO Service is stopped on your server (main) computer. Please start UO Service and try again.");
            else
                return ex;
        }
    }
}
