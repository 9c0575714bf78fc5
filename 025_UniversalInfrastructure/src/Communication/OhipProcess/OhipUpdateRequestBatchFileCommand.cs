/*
 * Serializable command with the same fields as OhipSubmitBatchFileCommand: a mailbox id and a
 * batch file id, fixed at construction, plus the base values.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class
        OhipUpdateRequestBatchFileCommand : AbstractOhipCommand
    {
        public int IdMailbox { get; }
        public int BatchFileId { get; }

        public OhipUpdateRequestBatchFileCommand(int idMailbox, int batchFileId, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(userName, connectionString, action)
        {
            IdMailbox = idMailbox;
            BatchFileId = batchFileId;
        }
    }
}
