using BaseCommunications.Commands.AbstractLayer;
using System;

namespace BaseCommunications.Commands
{
    /// <summary>
    /// A reply that carries either the result bytes or the error text that explains why there are none.
    /// </summary>
    [Serializable]
    public class ResultProviderCommand : AbstractDataCommand
    {
        public string Error { get; }

        public ResultProviderCommand(byte[] data, string error) : base(data)
        {
            Error = error;
        }
    }
}
