/*
 * Serializable command naming one input file by FileId, fixed at construction, alongside the base
 * user name, connection string and action.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class
        OhipGetInputFileCommand : AbstractOhipCommand
    {
        public int FileId { get; }

        public OhipGetInputFileCommand(int fileId, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(userName, connectionString, action)
        {
            FileId = fileId;
        }
    }
}
