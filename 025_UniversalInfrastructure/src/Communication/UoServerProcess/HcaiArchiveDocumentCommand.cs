/*
 * UoServer HCAI command that carries one document's id, type, computer name and an Archive flag,
 * all get-only.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiArchiveDocumentCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        public bool Archive { get; }
        public string ComputerName { get; }


        public HcaiArchiveDocumentCommand(long ocfId, string ocfType, bool archive, string computerName,
                                          string userName, string connectionString, Actions action = Actions.none)
                                        : base(userName, connectionString, action)
        {
            // IsNeedHcaiClient goes from the base default true to false. This runs after the base
            // constructor, so the override sticks.
            IsHcai = true;
            IsNeedHcaiClient = false;

            OcfId = ocfId;
            OcfType = ocfType;
            Archive = archive;
            ComputerName = computerName;
        }
    }
}
