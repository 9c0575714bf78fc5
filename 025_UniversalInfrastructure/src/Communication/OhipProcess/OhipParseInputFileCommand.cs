/*
 * Serializable command identifying one input file by FileId, fixed at construction, with the same
 * shape as OhipGetInputFileCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class
        OhipParseInputFileCommand : AbstractOhipCommand
    {
        public int FileId { get; }

        public OhipParseInputFileCommand(int fileId, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(userName, connectionString, action)
        {
            FileId = fileId;
        }
    }
}
