/*
 * Serializable read-only snapshots of the host's state for monitoring. HostInfo carries the host
 * settings and a list of RequestHandlerInfo entries. Each of those names a port and its ClientInfo
 * entries, and each ClientInfo holds query counts worked out from QueryInfo statuses. Every value
 * is set once in a constructor and exposed through private setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalCommunications.DataTransferChannel.AbstractLayer;

namespace UniversalCommunications.DataTransferChannel
{
    /// <summary>
    /// Summary of one client: it keeps only counts of its queries, not the queries themselves.
    /// </summary>
    [Serializable]
    public class ClientInfo
    {
        public string ClientName { get; private set; }
        public uint ClientId { get; private set; }
        public int AllQueryInfos { get; private set; }
        public int PendingQueryInfos { get; private set; }
        public int SentQueryInfos { get; private set; }
        public DateTime LastVerificationTime { get; private set; }

        public ClientInfo(string clientName, uint clientId, IEnumerable<QueryInfo> queryInfos, DateTime lastVerificationTime)
        {
            ClientName = clientName;
            ClientId = clientId;
            // A null queryInfos counts as no queries, so all three counts become 0.
            AllQueryInfos = queryInfos?.Count() ?? 0;
            SentQueryInfos = queryInfos?.Count(item => item.Status == QueryItem.Statuses.sent) ?? 0;
            // Every query that is not sent counts as pending. For example, 5 queries with 2 sent
            // gives 3 pending.
            PendingQueryInfos = AllQueryInfos - SentQueryInfos;
            LastVerificationTime = lastVerificationTime;
        }
    }

    [Serializable]
    public class HostInfo
    {
        public DateTime TimeStamp { get; private set; }
        public int RegisterPort { get; private set; }
        public int RequestPortsCount { get; private set; }
        public int RequestInterval { get; private set; }
        public int IntervalDeviation { get; private set; }
        public int SentQueryLifetime { get; private set; }
        public int ResultPort { get; private set; }
        public IEnumerable<RequestHandlerInfo> RequestHandlerInfos { get; private set; }

        public HostInfo(int registerPort, int requestPortsCount, int requestInterval, int intervalDeviation, int sentQueryLifetime, int resultPort, IEnumerable<RequestHandlerInfo> requestHandlerInfos)
        {
            // The time is taken on construction rather than passed in, so it marks the local time
            // the snapshot was built.
            TimeStamp = DateTime.Now;
            RegisterPort = registerPort;
            RequestPortsCount = requestPortsCount;
            RequestInterval = requestInterval;
            IntervalDeviation = intervalDeviation;
            SentQueryLifetime = sentQueryLifetime;
            ResultPort = resultPort;
            RequestHandlerInfos = requestHandlerInfos;
        }
    }

    [Serializable]
    public class QueryInfo
    {
        public uint QueryId { get; private set; }
        public Query Query { get; private set; }
        public QueryItem.Statuses Status { get; private set; }
        public DateTime? SentQueryTime { get; private set; }

        public ulong ConnectionId { get; private set; }

        public QueryInfo(uint queryId, Query query, QueryItem.Statuses status, DateTime? sendQueryTime)
        {
            QueryId = queryId;
            Query = query;
            Status = status;
            SentQueryTime = sendQueryTime;
        }

    }

    [Serializable]
    public class RequestHandlerInfo
    {
        public int Port { get; private set; }

        public IEnumerable<ClientInfo> ClientInfos { get; private set; }

        public RequestHandlerInfo(int port, IEnumerable<ClientInfo> clientInfos)
        {
            Port = port;
            ClientInfos = clientInfos;
        }
    }
}
