/*
 * Serializable reply to an open request. Client.OpenChannel uses its ChannelId as the port it then
 * connects to.
 */
using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.UniversalTransport
{
    [Serializable]
    public class OpenChannelResponseCommand : AbstractCommand
    {
        public int ChannelId { get; }


        internal OpenChannelResponseCommand(int channelId)
        {
            ChannelId = channelId;
        }
    }
}
