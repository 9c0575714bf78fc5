/*
 * Base for UoServer commands, adding HCAI flags, a success flag and a byte result to
 * AbstractProcessCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class AbstractUoServerCommand : AbstractProcessCommand
    {
        public bool IsHcai { get; protected set; }
        public bool IsNeedHcaiClient { get; set; }
        public bool IsSuccess { get; set; }
        public byte[] Result { get; set; }

        protected AbstractUoServerCommand(string userName, string connectionString, Actions action = Actions.none) 
        : base(userName, connectionString, action)
        {
            // Defaults are IsHcai false and IsNeedHcaiClient true. Subclass constructors run after
            // this and overwrite either flag.
            IsHcai = false;
            IsNeedHcaiClient = true;
        }
    }
}
