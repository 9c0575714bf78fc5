/*
 * UoServer HCAI command that carries a new status, lock state, timestamp and HCAI number for one
 * document. Every field is get-only and set once by the constructor.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiChangeStatusCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        public DateTime Timestamp { get; }
        public int NewStatus { get; }
        public string HcaiNumber { get; }
        public bool LockStatus { get; }
        public string ComputerName { get; }


        /// <summary>
        /// Argument order differs from property order: newStatus and lockStatus come before
        /// timestamp and hcaiNumber.
        /// </summary>
        public HcaiChangeStatusCommand(long ocfId, string ocfType, int newStatus, bool lockStatus,
                                       DateTime timestamp, string hcaiNumber, string computerName,
                                       string userName, string connectionString, Actions action = Actions.none)
                                    : base(userName, connectionString, action)
        {
            // Both flags are set here, IsHcai true and IsNeedHcaiClient false, overriding the base
            // defaults.
            IsHcai = true;
            IsNeedHcaiClient = false;

            OcfId = ocfId;
            OcfType = ocfType;
            NewStatus = newStatus;
            Timestamp = timestamp;
            HcaiNumber = hcaiNumber;
            ComputerName = computerName;
            LockStatus = lockStatus;
        }
    }
}
