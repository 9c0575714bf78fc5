/*
 * Tracks one query queued for a client: its id, payload and result callback, whether it is pending
 * or sent, and when it was sent so its expiry can be judged.
 */
using System;

namespace UniversalCommunications.DataTransferChannel
{
    public class QueryItem
    {
        public enum Statuses
        {
            pending,
            sent
        }
        private readonly int _sentQueryLifetime;
        public UInt32 QueryId { get; }
        public Query Query { get; }
        public SendQueryCallback SendQueryCallback { get; }
        public Statuses Status { get; private set; }
        public DateTime? SentQueryTime { get; private set; }

        /// <summary>
        /// False until the item is marked sent. After that it becomes true once the local time
        /// passes SentQueryTime plus the lifetime, for example after t + 5 s for a query sent at t
        /// with 5000 ms.
        /// </summary>
        public bool IsOverdue
        {
            get
            {
                if (SentQueryTime.HasValue == false) return false;
                return DateTime.Now > SentQueryTime.Value.AddMilliseconds(_sentQueryLifetime);
            }
        }

        internal QueryItem(uint queryId, Query query, SendQueryCallback sendQueryCallback, int sentQueryLifetime)
        {
            QueryId = queryId;
            Query = query;
            SendQueryCallback = sendQueryCallback;
            _sentQueryLifetime = sentQueryLifetime;
            Status = Statuses.pending;
        }

        public void SetStatus(Statuses status)
        {
            Status = status;
            // Only a change to sent stamps the time. Setting sent again restamps it, and going
            // back to pending keeps the old stamp.
            if (status == Statuses.sent)
            {
                SentQueryTime = DateTime.Now;
            }
        }
    }
}
