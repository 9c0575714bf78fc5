/*
 * Base for every command sent over the channel; carries the last transport error.
 */
using System;

namespace BaseCommunications.Commands.AbstractLayer
{
    [Serializable]
    public abstract class AbstractCommand
    {
        public Exception ChannelError { get; set; }
    }
}
