/*
 * Base for OHIP commands, adding outcome flags and a byte result to AbstractProcessCommand.
 */
using System;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class AbstractOhipCommand : AbstractLayer.AbstractProcessCommand
    {
        public bool IsSuccess { get; set; }
        public bool IsInvalidCredentials { get; set; }
        public bool IsAuthenticationFailed { get; set; }
        public bool IsExpiredCredentials { get; set; }
        /// <summary>
        /// Starts as an empty array, not null, so its Length can be read before any result is set.
        /// </summary>
        public byte[] Result { get; set; } = Array.Empty<byte>();

        protected AbstractOhipCommand(string userName, string connectionString, Actions action = Actions.none)
            : base(userName, connectionString, action)
        {
        }
    }
}
