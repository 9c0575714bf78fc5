/*
 * UoServer HCAI command for submitting one document, identified by id, type and computer name.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiSubmitCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        public string ComputerName { get; }
        /// <summary>
        /// Not a constructor argument; it starts false and is settable, unlike the get-only
        /// document fields.
        /// </summary>
        public bool IsRejectedSABS { get; set; }


        public HcaiSubmitCommand(long ocfId, string ocfType, string computerName, string userName, string connectionString, 
                                 Actions action = Actions.none)
                                : base(userName, connectionString, action)
        {
            // IsNeedHcaiClient stays at the base default true.
            IsHcai = true;

            OcfId = ocfId;
            OcfType = ocfType;
            ComputerName = computerName;
        }
    }
}
