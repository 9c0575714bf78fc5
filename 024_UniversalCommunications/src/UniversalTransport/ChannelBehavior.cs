namespace UniversalCommunications.UniversalTransport
{
    /// <summary>
    /// What the channel does with a transfer command and after it.
    /// </summary>
    public enum ChannelBehavior
    {
        /// <summary>Hand the data on, then close the channel.</summary>
        transmitAndClose,

        /// <summary>Close the channel.</summary>
        close,

        /// <summary>Hand the data on, answer and keep the channel open.</summary>
        transmitAndResponse,

        /// <summary>Hand the data on and keep the channel open; more items follow.</summary>
        transmitAndWait
    }

    public delegate void ChannelDisposedEventHandler(object sender, ChannelDisposedEventArgs e);
}
