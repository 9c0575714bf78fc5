/*
 * Server reply to a listen NotificationCommand. ModificationListener.StartListening uses
 * ListeningPort as the port for later CheckCommand polls and ModificationNumber as the baseline
 * for detecting newer modifications.
 */
using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.Notifications
{
    /// <summary>
    /// Ответ хозяина (сервера) на регистрацию у него подписчика.
    /// </summary>
    [Serializable]
    public class NotificationResponseCommand : AbstractCommand
    {
        public int ListeningPort { get; private set; }
        public uint ModificationNumber { get; private set; }

        internal NotificationResponseCommand(int listeningPort, uint modificationNumber)
        {
            ListeningPort = listeningPort;
            ModificationNumber = modificationNumber;
        }
    }
}
