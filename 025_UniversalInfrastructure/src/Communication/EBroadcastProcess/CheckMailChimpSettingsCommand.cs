/*
 * Serializable process command that adds a settable ApiKey to the base user name, connection
 * string and action. The key is copied from the constructor argument without any check.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class CheckMailChimpSettingsCommand : AbstractProcessCommand
    {
        public string ApiKey { get; set; }

        public CheckMailChimpSettingsCommand(
            string userName,
            string connectionString,
            string apiKey,
            Actions action = Actions.none) : base(userName, connectionString, action)
        {
            ApiKey = apiKey;
        }
    }
}
