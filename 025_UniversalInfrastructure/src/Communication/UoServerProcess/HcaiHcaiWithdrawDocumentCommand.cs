/*
 * UoServer HCAI command holding the id, type, HCAI number and computer name of one document, all
 * get-only and set by the constructor.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiHcaiWithdrawDocumentCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        public string HcaiNumber { get; }
        public string ComputerName { get; }


        public HcaiHcaiWithdrawDocumentCommand(long ocfId, string ocfType, string hcaiNumber, string computerName,
                                          string userName, string connectionString, Actions action = Actions.none)
                                        : base(userName, connectionString, action)
        {
            // Same flag pair as the archive, void, status and lock commands: IsHcai true and
            // IsNeedHcaiClient false.
            IsHcai = true;
            IsNeedHcaiClient = false;

            OcfId = ocfId;
            OcfType = ocfType;
            HcaiNumber = hcaiNumber;
            ComputerName = computerName;
        }
    }
}
