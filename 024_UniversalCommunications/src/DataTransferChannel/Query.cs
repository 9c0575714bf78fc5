using System;
using BaseCommunications.Log.AbstractLayer;

namespace UniversalCommunications.DataTransferChannel
{
    /// <summary>
    /// A query the host hands to a registered client; the channel only passes it through.
    /// </summary>
    [Serializable]
    public class Query
    {
    }

    /// <summary>
    /// Called on the host with the client's result (or error) of the query.
    /// </summary>
    public delegate void SendQueryCallback(string serverId, Query query, byte[] result, Exception error);

    /// <summary>
    /// Called on the client for each query received; returns the result to push back.
    /// </summary>
    public delegate QueryResultCommand ReceivedQueryCallback(QueryResponseCommand responseCommand);

    public interface IDataTransferManager
    {
        HostInfo GetInfo();

        void SendQuery(string serverId, Query query, SendQueryCallback callback);
    }

    public interface IClientHandlersContainer
    {
        void RemoveClientHandler(ClientHandler handler);

        AbstractLog Log { get; }
    }
}
