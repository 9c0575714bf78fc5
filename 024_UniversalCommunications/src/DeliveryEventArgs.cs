/*
 * Event data that carries a descriptor string, a 64-bit connection id and a byte payload, all
 * fixed in the constructor.
 */
using System;

namespace UniversalCommunications
{
    public class DeliveryEventArgs : EventArgs
    {
        public string Descriptor { get; }
        public ulong ConnectionId { get; }
        public byte[] Data { get; }

        public DeliveryEventArgs(string descriptor, ulong connectionId, byte[] data)
        {
            Descriptor = descriptor;
            ConnectionId = connectionId;
            Data = data;
        }
    }
}
