using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.LongOperationChannel
{
    /// <summary>
    /// Data of a long operation: the client sends it to the host's base port to start the operation,
    /// and the host sends the operation's results on the connection port (Descriptor repeats the
    /// client's one).
    /// </summary>
    [Serializable]
    public class DeliveryCommand : AbstractDataCommand
    {
        public string Descriptor { get; }

        public DeliveryCommand(string descriptor, byte[] data)
            : base(data)
        {
            Descriptor = descriptor;
        }
    }

    /// <summary>
    /// The host's answer to a DeliveryCommand: the port on which the client connects to receive
    /// the results of the operation.
    /// </summary>
    [Serializable]
    public class DeliveryResponseCommand : AbstractCommand
    {
        public ulong ConnectionId { get; }
        public int Port { get; }

        internal DeliveryResponseCommand(ulong connectionId, int port)
        {
            ConnectionId = connectionId;
            Port = port;
        }
    }
}
