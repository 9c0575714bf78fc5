namespace UniversalCommunications.UniversalTransport
{
    using System;

    /// <summary>
    /// The data distributor item.
    /// </summary>
    public class DataDistributorItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataDistributorItem"/> class.
        /// </summary>
        /// <param name="descriptor">
        /// The descriptor.
        /// </param>
        /// <param name="commandHandler">
        /// The command handler.
        /// </param>
        public DataDistributorItem(string descriptor, Func<TransferCommand, TransferResponseCommand> commandHandler)
        {
            this.Descriptor = descriptor;
            this.CommandHandler = commandHandler;
        }

        /// <summary>
        /// Gets the descriptor.
        /// </summary>
        public string Descriptor { get; }

        /// <summary>
        /// Gets the command handler.
        /// </summary>
        public Func<TransferCommand, TransferResponseCommand> CommandHandler { get; }

        /// <summary>
        /// Gets the call counter.
        /// </summary>
        public ulong CallCounter { get; private set; }

        /// <summary>
        /// Gets the success counter.
        /// </summary>
        public ulong SuccessCounter { get; private set; }

        /// <summary>
        /// The increase call counter.
        /// </summary>
        internal void IncreaseCallCounter()
        {
            ++this.CallCounter;
        }

        /// <summary>
        /// The increase success counter.
        /// </summary>
        internal void IncreaseSuccessCounter()
        {
            ++this.SuccessCounter;
        }

        /// <summary>
        /// The reset statistic.
        /// </summary>
        internal void ResetStatistic()
        {
            this.CallCounter = 0;
            this.SuccessCounter = 0;
        }
    }
}
