/*
 * UoServer HCAI command for one document's adjuster response. It is marked IsHcai and keeps the
 * base default of IsNeedHcaiClient true. IsResult is true once Result holds any array, even an
 * empty one, and false while Result is null.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiAdjusterResponseDocCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        public string ComputerName { get; }
        public int OldStatus { get; }
        public int NewStatus { get; set; }

        /// <summary>
        /// The service sent an HCAI answer back for this document.
        /// </summary>
        public bool IsResult => Result != null;


        public HcaiAdjusterResponseDocCommand(long ocfId, string ocfType, int oldStatus, string computerName,
                                              string userName, string connectionString, Actions action = Actions.none)
                                            : base(userName, connectionString, action)
        {
            IsHcai = true;

            OcfId = ocfId;
            OcfType = ocfType;
            OldStatus = oldStatus;
            // NewStatus starts at 0 and stays settable, while OldStatus is fixed here.
            NewStatus = 0;
            ComputerName = computerName;
        }
    }
}
