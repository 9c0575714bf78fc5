/*
 * Event data holding the id of a disposed channel; only this assembly can create it.
 */
using System;

namespace UniversalCommunications.UniversalTransport
{
    public class ChannelDisposedEventArgs : EventArgs
    {
        public int ChannelId { get; }
        
        internal ChannelDisposedEventArgs(int channelId)
        {
            ChannelId = channelId;
        }
    }
}
