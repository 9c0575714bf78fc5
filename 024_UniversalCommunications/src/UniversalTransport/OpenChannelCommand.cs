/*
 * Serializable request a client sends to ask for a new channel, carrying the requested inactivity
 * limit, which defaults to 0.
 */
using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.UniversalTransport
{
    [Serializable]
    public class OpenChannelCommand : AbstractCommand
    {
        public int MaxInactivityTime { get; }

        public OpenChannelCommand(int maxInactivityTime = 0)
        {
            this.MaxInactivityTime = maxInactivityTime;
        }
    }
}
