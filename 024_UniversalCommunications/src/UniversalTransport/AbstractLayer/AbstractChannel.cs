namespace UniversalCommunications.UniversalTransport.AbstractLayer
{
    using System;

    /// <summary>
    /// Abstract data channel.
    /// </summary>
    public abstract class AbstractChannel : IDisposable
    {
        /// <summary>
        /// The channel container.
        /// </summary>
        protected readonly IChannelContainer ChannelContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractChannel"/> class.
        /// </summary>
        /// <param name="channelContainer">
        /// The channel container.
        /// </param>
        /// <param name="channelId">
        /// The channel id.
        /// </param>
        internal AbstractChannel(IChannelContainer channelContainer, int channelId)
        {
            this.ChannelContainer = channelContainer;
            this.ChannelId = channelId;
        }

        /// <summary>
        /// Gets a value indicating whether is disposed.
        /// </summary>
        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Gets the channel id.
        /// </summary>
        public int ChannelId { get; }

        /// <summary>
        /// Gets the inactivity span.
        /// </summary>
        public abstract TimeSpan InactivitySpan { get; }

        /// <summary>
        /// Gets the max inactivity span.
        /// </summary>
        public abstract TimeSpan MaxInactivitySpan { get; }

        /// <summary>
        /// Dispose channel instance.
        /// </summary>
        public virtual void Dispose()
        {
            this.IsDisposed = true;
            this.ChannelContainer.RemoveChannel(this);
        }
    }
}
