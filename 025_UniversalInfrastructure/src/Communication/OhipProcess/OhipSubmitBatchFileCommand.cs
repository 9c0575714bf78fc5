/*
 * Serializable command naming a mailbox and a batch file by id, both fixed at construction, plus
 * the base user name, connection string and action.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class
        OhipSubmitBatchFileCommand : AbstractOhipCommand
    {
        public int IdMailbox { get; }
        public int BatchFileId { get; }

        public OhipSubmitBatchFileCommand(int idMailbox, int batchFileId, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(userName, connectionString, action)
        {
            IdMailbox = idMailbox;
            BatchFileId = batchFileId;
        }
    }
}
