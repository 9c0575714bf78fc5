/*
 * Serializable base for commands that can carry an exception raised on their channel.
 */
using System;

namespace UniversalInfrastructure.AbstractLayer
{
    [Serializable]
    public abstract class AbstractCommand
    {
        public Exception ChannelError { get; set; }
    }
}
