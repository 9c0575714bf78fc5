/*
 * UoServer command carrying a message and a computer name, both settable after construction.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiSendMessage2ClientsCommand : AbstractUoServerCommand
    {
        public string ComputerName { get; set; }
        public string Message { get; set; }


        public HcaiSendMessage2ClientsCommand(string computerName, string message,
                                              string userName, string connectionString, Actions action = Actions.none)
                                   : base(userName, connectionString, action)
        {
            // IsHcai false repeats the base default, so only IsNeedHcaiClient changes, from true
            // to false. Besides HcaiTestCommand, this is the only command here with both flags
            // off.
            IsHcai = false;
            IsNeedHcaiClient = false;

            ComputerName = computerName;
            Message = message;
        }
    }
}
