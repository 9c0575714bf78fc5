using System;
using System.Runtime.Serialization;

namespace UniversalCommunications.Errors
{
    /// <summary>
    /// An error of the data transfer channel that is sent to the other side.
    /// </summary>
    [Serializable]
    public class ClientException : Exception
    {
        public ClientException(string message)
            : base(message)
        {
        }

        protected ClientException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
