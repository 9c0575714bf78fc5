namespace UniversalCommunications.UniversalTransport
{
    using System;

    /// <summary>
    /// The unreliable port.
    /// </summary>
    public class UnreliablePort
    {
        /// <summary>
        /// The failure time.
        /// </summary>
        private readonly DateTime FailureTime = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnreliablePort"/> class.
        /// </summary>
        /// <param name="port">
        /// The port.
        /// </param>
        /// <param name="blockingTime">
        /// The blocking Time.
        /// </param>
        public UnreliablePort(int port, int blockingTime)
        {
            this.Port = port;
            this.BlockingTime = blockingTime;
        }

        /// <summary>
        /// Gets the port.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// Gets the blocking time.
        /// </summary>
        public int BlockingTime { get; }

        /// <summary>
        /// Gets a value indicating whether is overdue.
        /// </summary>
        public bool IsOverdue => (DateTime.Now - this.FailureTime).TotalMilliseconds > this.BlockingTime;
    }
}
