/*
 * Reply to a listen request. ReliableModificationListener keeps ListeningPort and sends all later
 * polls to that port instead of the host port.
 */
using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.ReliableNotifications.Commands
{
    [Serializable]
    public class ReliableNotificationResponseCommand : AbstractCommand
    {
        public int ListeningPort { get; private set; }

        internal ReliableNotificationResponseCommand(int listeningPort)
        {
            ListeningPort = listeningPort;
        }
    }
}
