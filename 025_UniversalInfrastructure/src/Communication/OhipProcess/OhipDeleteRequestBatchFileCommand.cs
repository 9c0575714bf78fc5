/*
 * OHIP command naming a mailbox and a batch file to delete. It derives from AbstractOhipCommand
 * directly, so it carries no credentials of its own.
 */
using System;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class OhipDeleteRequestBatchFileCommand: AbstractOhipCommand
    {
        public int IdMailbox { get; }
        public int BatchFileId { get; }

        public OhipDeleteRequestBatchFileCommand(int idMailbox, int batchFileId,
                                                 string userName, string connectionString, AbstractLayer.AbstractProcessCommand.Actions action = AbstractLayer.AbstractProcessCommand.Actions.none)
                                                : base(userName, connectionString, action)
        {
            // Both ids are get-only and are set only here.
            IdMailbox = idMailbox;
            BatchFileId = batchFileId;
        }
    }
}
