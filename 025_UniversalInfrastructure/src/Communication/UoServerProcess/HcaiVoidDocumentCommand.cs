/*
 * UoServer HCAI command holding a document's id, type and computer name, all get-only.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiVoidDocumentCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        public string ComputerName { get; }


        public HcaiVoidDocumentCommand(long ocfId, string ocfType, string computerName,
                                          string userName, string connectionString, Actions action = Actions.none)
                                        : base(userName, connectionString, action)
        {
            // Sets IsHcai true and IsNeedHcaiClient false after the base constructor has applied
            // its defaults.
            IsHcai = true;
            IsNeedHcaiClient = false;

            OcfId = ocfId;
            OcfType = ocfType;
            ComputerName = computerName;
        }
    }
}
