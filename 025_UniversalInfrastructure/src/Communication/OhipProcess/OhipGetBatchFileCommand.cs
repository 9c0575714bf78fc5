/*
 * Serializable command naming one batch file by BatchFileId, fixed at construction, plus the base
 * user name, connection string and action.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class OhipGetBatchFileCommand : AbstractOhipCommand
    {
        public int BatchFileId { get; }

        public OhipGetBatchFileCommand(int batchFileId, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(userName, connectionString, action)
        {
            BatchFileId = batchFileId;
        }
    }
}
