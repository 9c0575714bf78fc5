/*
 * Serializable mailbox command that forwards mohId, userId and password to its base and adds a
 * mailbox id.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class OhipMailboxListFilesCommand : OhipAbstractMailboxCommand
    {
        public int IdMailbox { get; }

        /// <summary>
        /// The mailboxId argument is stored as IdMailbox.
        /// </summary>
        public OhipMailboxListFilesCommand(string mohId, string userId, string password, int mailboxId, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(mohId, userId, password, userName, connectionString, action)
        {
            IdMailbox = mailboxId;
        }
    }
}
