/*
 * UoServer command with no fields, whose constructor clears both HCAI flags.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiTestCommand : AbstractUoServerCommand
    {
        public HcaiTestCommand(string userName, string connectionString, Actions action = Actions.none)
                               : base(userName, connectionString, action)
        {
            // IsHcai false repeats the base default; IsNeedHcaiClient changes from true to false.
            IsHcai = false;
            IsNeedHcaiClient = false;
        }
    }
}
