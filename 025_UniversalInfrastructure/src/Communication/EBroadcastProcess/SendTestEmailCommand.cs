/*
 * Serializable process command pairing a test address with a Settings object, both fixed at
 * construction.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class SendTestEmailCommand : AbstractProcessCommand
    {
        public string TestEmail { get; }
        /// <summary>
        /// Holds the Settings reference as passed, so changes made to that object after
        /// construction are seen here.
        /// </summary>
        public Settings Settings { get; }

        public SendTestEmailCommand(string testEmail, Settings settings, string userName, string connectionString, Actions action = Actions.none) :
            base(userName, connectionString, action)
        {
            TestEmail = testEmail;
            Settings = settings;
        }
    }
}
