/*
 * UoServer HCAI command carrying a document's lock state. Its flags match HcaiChangeStatusCommand:
 * IsHcai true and IsNeedHcaiClient false.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiLockStatusCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        /// <summary>
        /// Timestamp and HcaiNumber are not constructor arguments. They start as default(DateTime)
        /// and null and stay settable, unlike the get-only fields.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public string HcaiNumber { get; set ; }
        public bool LockStatus { get; }
        public string ComputerName { get; }
        

        public HcaiLockStatusCommand(long ocfId, string ocfType, bool lockStatus, string computerName,
                                       string userName, string connectionString, Actions action = Actions.none)
                                    : base(userName, connectionString, action)
        {
            IsHcai = true;
            IsNeedHcaiClient = false;

            OcfId = ocfId;
            OcfType = ocfType;
            ComputerName = computerName;
            LockStatus = lockStatus;
        }
    }
}
