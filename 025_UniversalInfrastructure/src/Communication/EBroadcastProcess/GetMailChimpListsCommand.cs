/*
 * Serializable process command carrying an ApiKey in and a Result byte array out.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class GetMailChimpListsCommand : AbstractProcessCommand
    {
        public string ApiKey { get; set; }
        /// <summary>
        /// The constructor leaves Result null; it is a settable slot for returned data.
        /// </summary>
        public byte[] Result { get; set; }

        public GetMailChimpListsCommand(
            string userName,
            string connectionString,
            string apiKey,
            Actions action = Actions.none) : base(userName, connectionString, action)
        {
            ApiKey = apiKey;
        }
    }
}
