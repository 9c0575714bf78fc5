/*
 * Serializable process command that carries only the base user name, connection string and action
 * (default none), with no fields of its own.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class CheckEmailSettingsCommand : AbstractProcessCommand
    {
        public CheckEmailSettingsCommand(string userName, string connectionString, Actions action = Actions.none) :
            base(userName, connectionString, action)
        {
        }
    }
}
