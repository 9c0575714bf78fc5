/*
 * Carries one client's pending messages back to a poll. The handler sends null for an unknown
 * client id, and the listener treats that as a lost connection.
 */
using System;
using System.Collections.Generic;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.ReliableNotifications.Commands
{
    /// <summary>
    /// Сервер делает ответ на попытку проверки. 
    /// </summary>
    [Serializable]
    public class CheckReliableResponseCommand : AbstractCommand
    {
        public List<CommandInfo> NewCommands { get; }

        public CheckReliableResponseCommand(List<CommandInfo> newCommands)
        {
            NewCommands = newCommands;
        }
    }
}
