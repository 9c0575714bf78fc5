/*
 * Base for serializable commands sent between processes: it carries a user name, a connection
 * string and a requested action, and has a settable exception message the receiving side can fill
 * in. The parameterless constructor sets both strings to empty and the action to none.
 */
using System;

namespace UniversalInfrastructure.AbstractLayer
{
    [Serializable]
    public abstract class AbstractProcessCommand : AbstractCommand
    {
        public enum Actions
        {
            none,
            stopWaiting,
            Submit,
            HcaiOverwriteReply,
            SendTestSms
        }


        public string UserName { get; }
        public string ConnectionString { get; }
        public string ExceptionMessage { get; set; }
        public Actions Action { get; }



        protected AbstractProcessCommand(string userName, string connectionString, Actions action = Actions.none)
        {
            UserName = userName;
            ConnectionString = connectionString;
            Action = action;
        }

        protected AbstractProcessCommand()
        {
            UserName = string.Empty;
            ConnectionString = string.Empty;
            Action = Actions.none;
        }
    }
}
