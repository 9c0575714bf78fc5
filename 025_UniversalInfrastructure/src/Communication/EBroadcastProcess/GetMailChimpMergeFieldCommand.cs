/*
 * Serializable process command holding an ApiKey, a ListId and a WithAdding flag, all set from the
 * constructor, plus a Result byte array.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class GetMailChimpMergeFieldCommand : AbstractProcessCommand
    {
        public string ApiKey { get; set; }
        public string ListId { get; set; }
        public bool WithAdding { get; set; }

        /// <summary>
        /// Result is not a constructor parameter and stays null until something assigns it.
        /// </summary>
        public byte[] Result { get; set; }

        public GetMailChimpMergeFieldCommand(
            string userName,
            string connectionString,
            string apiKey,
            string listId,
            bool withAdding,
            Actions action = Actions.none) : base(userName, connectionString, action)
        {
            ApiKey = apiKey;
            ListId = listId;
            WithAdding = withAdding;
        }
    }
}
