/*
 * Reply form of TransferCommand with an optional ErrorMessage. The channel sends one with close
 * behavior and the message when a command names the wrong channel.
 */
using System;

namespace UniversalCommunications.UniversalTransport
{
    [Serializable]
    public class TransferResponseCommand : TransferCommand
    {
        public string ErrorMessage { get; }

        public TransferResponseCommand(int channelId, string descriptor, ChannelBehavior channelBehavior, byte[] data,
            string errorMessage = null)
            : base(channelId, descriptor, channelBehavior, data)
        {
            ErrorMessage = errorMessage;
        }
    }
}
