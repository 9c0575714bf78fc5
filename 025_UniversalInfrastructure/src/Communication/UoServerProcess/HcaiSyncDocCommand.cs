/*
 * UoServer HCAI command for syncing one document. OldStatus is fixed at construction, while
 * NewStatus and IsChanged are settable. IsFault is true when ExceptionMessage holds any text and
 * false when it is null or empty.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiSyncDocCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        public string ComputerName { get; }
        public int OldStatus { get; }
        /// <summary>
        /// NewStatus is not set by the constructor, so it starts at 0, and IsChanged starts false.
        /// </summary>
        public int NewStatus { get; set; }
        public bool IsChanged { get; set; }

        /// <summary>
        /// The service failed on this document with an exception of its own.
        /// </summary>
        public bool IsFault => !string.IsNullOrEmpty(ExceptionMessage);


        public HcaiSyncDocCommand(long ocfId, string ocfType, int oldStatus, string computerName,
                                              string userName, string connectionString, Actions action = Actions.none)
                                            : base(userName, connectionString, action)
        {
            // IsNeedHcaiClient keeps the base default true.
            IsHcai = true;

            OcfId = ocfId;
            OcfType = ocfType;
            OldStatus = oldStatus;
            ComputerName = computerName;
        }
    }
}
