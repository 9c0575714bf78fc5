/*
 * Base for WSIB commands, adding a fixed client machine name and two settable error strings to
 * AbstractProcessCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.WsibProcess.AbstractLayer
{
    [Serializable]
    public abstract class AbstractWsibCommand : AbstractProcessCommand
    {
        public string ClientMachineName { get; }
        public string SubmittionErrors { get; set; }
        /// <summary>
        /// A single string here, not a list of ErrorOrWarning as on the e-claim base.
        /// </summary>
        public string ErrorsOrWarnings { get; set; }


        protected AbstractWsibCommand(string clientMachineName, string userName, string connectionString, Actions action = Actions.none) 
            : base(userName, connectionString, action)
        {
            ClientMachineName = clientMachineName;
        }
    }
}
