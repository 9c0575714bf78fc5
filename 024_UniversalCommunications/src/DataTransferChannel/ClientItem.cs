using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniversalCommunications.DataTransferChannel.AbstractLayer;

namespace UniversalCommunications.DataTransferChannel
{
    public class ClientItem : AbstractDataTransferCommunicator
    {
        readonly object _queryItemsLocker = new object();

        readonly List<QueryItem> queryItems = new List<QueryItem>();

        bool isCleaning = true;

        const int CleanerDelay = 2000;

        /// <summary>
        /// All query infos for this client
        /// </summary>
        public IEnumerable<QueryInfo> QueryInfos
        {
            get
            {
                lock (_queryItemsLocker)
                {
                    return queryItems.Select(item => new QueryInfo(item.QueryId, item.Query, item.Status, item.SentQueryTime)).ToList();
                }
            }
        }

        /// <summary>
        /// Server Id where client is registered
        /// </summary>
        public string ServerId { get; }

        /// <summary>
        /// The Id of client
        /// </summary>
        public uint ClientId { get; }

        public DateTime LastVerificationTime { get; private set; }

        internal ClientItem(string serverId, uint clientId)
        {
            ServerId = serverId;
            ClientId = clientId;
            LastVerificationTime = DateTime.Now;
            _ = StartCleanSentQueries(queryCounter: 0, CleanerDelay);
        }

        /// <summary>
        /// Stop cleaning items of the client
        /// </summary>
        public void StopCleaning()
        {
            isCleaning = false;
        }

        /// <summary>
        /// Give to client the Id of the first (the oldest) pending query
        /// </summary>
        public uint GetPendingQueryId()
        {
            LastVerificationTime = DateTime.Now;
            QueryItem[] queryItemsArray;
            lock (_queryItemsLocker)
            {
                queryItemsArray = queryItems.Where(item => item.Status == QueryItem.Statuses.pending).ToArray();
            }
            return queryItemsArray.Any() ? queryItemsArray.Min(clientItem => clientItem.QueryId) : default;
        }

        /// <summary>
        /// Give to client the first (the oldest) pending query item
        /// </summary>
        public QueryItem GetPendingQueryItem()
        {
            LastVerificationTime = DateTime.Now;
            lock (_queryItemsLocker)
            {
                return queryItems.FirstOrDefault(item => item.Status == QueryItem.Statuses.pending);
            }
        }

        /// <summary>
        /// Get the query item by queryId
        /// </summary>
        public QueryItem GetQueryItem(uint queryId)
        {
            lock (_queryItemsLocker)
            {
                return queryItems.FirstOrDefault(item => item.QueryId == queryId);
            }
        }

        /// <summary>
        /// Add the new query to the query item of the client
        /// </summary>
        public void AddQuery(Query query, SendQueryCallback callback, int sentQueryLifetime)
        {
            lock (_queryItemsLocker)
            {
                var queryId = (uint)(queryItems.Any() ? queryItems.Max(item => item.QueryId) : 0);
                queryId++;
                queryItems.Add(new QueryItem(queryId, query, callback, sentQueryLifetime));
            }
        }

        /// <summary>
        /// Remove the query from the client
        /// </summary>
        public void RemoveQuery(uint queryId)
        {
            lock (_queryItemsLocker)
            {
                queryItems.Remove(queryItems.FirstOrDefault(item => item.QueryId == queryId));
            }
        }

        /// <summary>
        /// Remove overdue sent queries from memory of the DataTransfer Channel
        /// </summary>
        async Task CleanSentQueries(int queryCounter)
        {
            var task = new Task(() =>
            {
                if (!isCleaning)
                {
                    return;
                }

                int currentQueryCounter;
                lock (_queryItemsLocker)
                {
                    currentQueryCounter = queryItems.Count;
                }

                if (queryItems.Count == queryCounter)
                {
                    lock (_queryItemsLocker)
                    {
                        var overdueSentItems = queryItems.Where(item => item.IsOverdue).ToList();
                        foreach (var overdueSentItem in overdueSentItems)
                        {
                            queryItems.Remove(overdueSentItem);
                        }
                    }
                }

                _ = StartCleanSentQueries(currentQueryCounter, CleanerDelay);
            });
            task.Start();
            await task;
        }

        async Task StartCleanSentQueries(int queryCounter, int delay)
        {
            if (!isCleaning)
            {
                return;
            }
            await Task.Delay(delay);
            _ = CleanSentQueries(queryCounter);
        }
    }
}
