/*
 * Serializable mailbox command that adds nothing of its own; it forwards mohId, userId, password,
 * user name, connection string and action to OhipAbstractMailboxCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class
        OhipValidateCridentialsCommand : OhipAbstractMailboxCommand
    {
        public OhipValidateCridentialsCommand(string mohId, string userId, string password, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(mohId, userId, password, userName, connectionString, action)
        {
        }
    }
}
