using BaseCommunications.Commands.AbstractLayer;
using System;
using UniversalCommunications.DataTransferChannel.AbstractLayer;

namespace UniversalCommunications.DataTransferChannel
{
    /// <summary>
    /// use for the request queries
    /// </summary>
    [Serializable]
    public class QueryCommand : AbstractQueryCommand
    {
        public QueryCommand(UInt32 clientId, UInt32 queryId)
            : base(clientId, queryId)
        {
        }
    }

    /// <summary>
    /// Client sends this command for registration
    /// </summary>
    [Serializable]
    public class RegisterCommand : AbstractCommand
    {
        /// <summary>
        /// Create the register message
        /// </summary>
        /// <param name="clientName">must be unique</param>
        /// <param name="doUnregister">true - for unregister; false - for register</param>
        public RegisterCommand(string clientName, bool doUnregister = false)
        {
            if (string.IsNullOrEmpty(clientName))
                throw new Exception("\"Client Name\" must be assigned");

            ClientName = clientName;
            DoUnregister = doUnregister;
        }

        public string ClientName { get; private set; }
        
        /// <summary>
        /// true - for unregister; false - for register
        /// </summary>
        public bool DoUnregister { get; private set; }
    }

    /// <summary>
    /// After client's request it send back the commands for query.
    /// </summary>
    [Serializable]
    public class QueryResponseCommand : AbstractQueryCommand
    {
        public Query Query { get; private set; }
        public bool ReturnResult { get; private set; }
        public Exception Error { get; private set; }
        
        public QueryResponseCommand(UInt32 clientId, UInt32 queryId, Query query, bool returnResult, Exception error = null)
            : base(clientId, queryId)
        {
            Query = query;
            ReturnResult = returnResult;
            Error = error;
        }
    }

    /// <summary>
    /// After client performed the querys, it send result to the host.
    /// </summary>
    [Serializable]
    public class QueryResultCommand : AbstractQueryCommand
    {
        public Query Query { get; private set; }
        public byte[] Result { get; private set; }
        public Exception Error { get; private set; }

        public QueryResultCommand(uint clientId, uint queryId, Query query, byte[] result, Exception error = null)
        :base(clientId, queryId)
        {
            Query = query;
            Result = result;
            Error = error;
        }
    }

    /// <summary>
    /// Host sends this response for the client's register request
    /// </summary>
    [Serializable]
    class RegisterResponseCommand : AbstractCommand
    {
        public int RequestPort { get; private set; }
        public int RequestInterval { get; private set; }
        public int ResultPort { get; private set; }
        public UInt32 ClientId { get; private set; }

        internal RegisterResponseCommand(int requestPort, int requestInterval, int resultPort, uint clientId)
        {
            RequestPort = requestPort;
            
            if (requestInterval <= 0) 
                throw new Exception("\"requestInterval\" must be > 0");
            
            RequestInterval = requestInterval;
            ResultPort = resultPort;
            ClientId = clientId;
        }
    }
}
