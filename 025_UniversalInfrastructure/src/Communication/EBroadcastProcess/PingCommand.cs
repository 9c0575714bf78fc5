/*
 * Serializable process command with no fields beyond the base user name, connection string and
 * action, which defaults to none.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class PingCommand : AbstractProcessCommand
    {
        public PingCommand(string userName, string connectionString, Actions action = Actions.none) :
            base(userName, connectionString, action)
        {
        }
    }
}
