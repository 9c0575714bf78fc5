/*
 * HCAI command with no fields beyond user and connection string. IsHcai is set true, and
 * IsNeedHcaiClient keeps the base default true.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiGetFacilitiesCommand : AbstractUoServerCommand
    { 
        public HcaiGetFacilitiesCommand(string userName, string connectionString, Actions action = Actions.none)
                            : base(userName, connectionString, action)
        {
            IsHcai = true;
        }
    }
}
