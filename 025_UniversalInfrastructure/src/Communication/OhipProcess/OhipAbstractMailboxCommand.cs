/*
 * Base for OHIP mailbox commands, adding a MOH id, user id and password to AbstractOhipCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public abstract class OhipAbstractMailboxCommand : AbstractOhipCommand
    {
        public string MohId { get; }
        public string UserId { get; }
        public string Password { get; }

        protected OhipAbstractMailboxCommand(string mohId, string userId, string password,
                                             string userName, string connectionString, Actions action = Actions.none)
            : base(userName, connectionString, action)
        {
            // The three credentials are set only here and their properties are get-only, so a
            // command keeps them for its lifetime.
            MohId = mohId;
            UserId = userId;
            Password = password;
        }
    }
}
