/*
 * HCAI command with no fields of its own. Its constructor sets IsHcai true and leaves
 * IsNeedHcaiClient at the base default true.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiGetInsurersCommand : AbstractUoServerCommand
    { 
        public HcaiGetInsurersCommand(string userName, string connectionString, Actions action = Actions.none)
                            : base(userName, connectionString, action)
        {
            IsHcai = true;
        }
    }
}
