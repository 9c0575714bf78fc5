/*
 * Serializable process command carrying query fields in (IsBroadcast, Offset, Count, Recipient,
 * Subject) and two settable outputs, TotalCount and Result.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class GetPostMarkLogCommand : AbstractProcessCommand
    {
        public bool IsBroadcast { get; set; }
        /// <summary>
        /// Offset and Count are stored as given; nothing here checks that they are non-negative.
        /// </summary>
        public int Offset { get; set; }
        public int Count { get; set; }
        public string Recipient { get; set; }
        public string Subject { get; set; }

        /// <summary>
        /// The constructor sets neither output, so TotalCount starts at 0 and Result at null.
        /// </summary>
        public int TotalCount { get; set; }
        public byte[] Result { get; set; }

        public GetPostMarkLogCommand(
            string userName,
            string connectionString,
            bool isBroadcast,
            int offset,
            int count,
            string recipient,
            string subject,
            Actions action = Actions.none) :
            base(userName, connectionString, action)
        {
            IsBroadcast = isBroadcast;
            Offset = offset;
            Count = count;
            Recipient = recipient;
            Subject = subject;
        }
    }
}
