/*
 * Serializable base for commands tied to one client's query; ClientHandler sends QueryId 0 when
 * there is no query.
 */
using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.DataTransferChannel.AbstractLayer
{
    [Serializable]
    public abstract class AbstractQueryCommand : AbstractCommand
    {
        public uint ClientId { get; private set; }
        public uint QueryId { get; private set; }

        protected AbstractQueryCommand(uint clientId, uint queryId)
        {
            ClientId = clientId;
            QueryId = queryId;
        }
    }
}
