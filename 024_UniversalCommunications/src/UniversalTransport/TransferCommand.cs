/*
 * Serializable message exchanged on an open channel. The payload travels through the base data
 * command, ChannelId must match the channel's port, and ChannelBehavior tells the receiver whether
 * to forward, reply, wait or close.
 */
using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.UniversalTransport
{
    [Serializable]
    public class TransferCommand : AbstractDataCommand
    {
        public int ChannelId { get; }
        public string Descriptor { get; }
        public ChannelBehavior ChannelBehavior { get; }

        public TransferCommand(int channelId, string descriptor, ChannelBehavior channelBehavior, byte[] data) 
            : base(data)
        {
            ChannelId = channelId;
            Descriptor = descriptor;
            ChannelBehavior = channelBehavior;
        }
    }
}
