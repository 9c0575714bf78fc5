namespace UniversalCommunications.UniversalTransport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using BaseCommunications.Log.AbstractLayer;
    using BaseCommunications.TCP.AbstractLayer;
    using UniversalCommunications.UniversalTransport.AbstractLayer;

    /// <summary>
    /// Universal Transport Server.
    /// </summary>
    public class Host : AbstractCommunicator, IUniversalTransportManager, IChannelContainer
    {
        /// <summary>
        /// Get statistics descriptor.
        /// </summary>
        public const string StatisticsDescriptor = "Get Universal Transport Statistics";

        /// <summary>
        /// The repeat command action.
        /// </summary>
        public const string RepeatCommandAction = "Repeat";

        /// <summary>
        /// The reset command action.
        /// </summary>
        public const string ResetCommandAction = "Reset";

        /// <summary>
        /// Channel disposed event handler.
        /// </summary>
        public event ChannelDisposedEventHandler ChannelDisposed;
        
        /// <summary>
        /// The error prefix.
        /// </summary>
        private readonly string errorPrefix;

        /// <summary>
        /// The transport ports.
        /// </summary>
        private readonly int[] transportPorts;

        /// <summary>
        /// The transport listener.
        /// </summary>
        private TcpListener transportListener;

        /// <summary>
        /// The listening flag.
        /// </summary>
        private bool isListening;

        /// <summary>
        /// The channels container.
        /// </summary>
        private readonly HashSet<AbstractChannel> channels = new System.Collections.Generic.HashSet<AbstractChannel>();
        
        /// <summary>
        /// The data distributor.
        /// </summary>
        private readonly HashSet<DataDistributorItem> dataDistributor = new System.Collections.Generic.HashSet<DataDistributorItem>();
        
        /// <summary>
        /// The unreliable ports container.
        /// </summary>
        private readonly HashSet<UnreliablePort> unreliablePorts = new System.Collections.Generic.HashSet<UnreliablePort>();

        /// <summary>
        /// The channels container locker.
        /// </summary>
        private readonly object channelsContainerLocker = new object();

        /// <summary>
        /// The data distributor locker.
        /// </summary>
        private readonly object dataDistributorLocker = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Host"/> class.
        /// </summary>
        /// <param name="port">
        /// The port.
        /// </param>
        /// <param name="transportPorts">
        /// The transport ports.
        /// </param>
        /// <param name="portsBusyCheck">Asynchronous port's busy checking operation flag.</param>
        public Host(int port, int[] transportPorts, bool portsBusyCheck = true)
        {
            this.Port = port;
            this.transportPorts = transportPorts;
            this.PortsBusyCheck = portsBusyCheck;
            lock (this.dataDistributorLocker)
            {
                this.dataDistributor.Add(new DataDistributorItem(StatisticsDescriptor, this.GetStatisticsHandler));
            }

            this.errorPrefix = $"Universal Transport Port={this.Port}:{Environment.NewLine}";
        }
        
        /// <summary>
        /// Gets the number of transport ports.
        /// </summary>
        int IUniversalTransportManager.TransportPorts => this.transportPorts.Length;
        
        /// <summary>
        /// Gets the number of used transports ports.
        /// </summary>
        int IUniversalTransportManager.UsedTransportPorts
        {
            get
            {
                lock (this.channelsContainerLocker)
                {
                    return this.channels.OfType<Channel>().Count();
                }
            }
        }

        /// <summary>
        /// Gets the ports busy check flag.
        /// </summary>
        public bool PortsBusyCheck { get; }

        /// <summary>
        /// Gets the listening port.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// Gets the log.
        /// </summary>
        AbstractLog IChannelContainer.Log => this.Log;
        
        /// <summary>
        /// Start listening data packages.
        /// </summary>
        public void Start()
        {
            if (this.isListening) return;
            this.isListening = true;

            var listenerTask = this.PortsBusyCheck ? this.StartAsyncTcpListenerWithPortsBusyCheck() : this.StartAsyncTcpListener();
            listenerTask.ContinueWith(
                t =>
                {
                    var e = t.Exception;
                    if (!this.isListening) return;
                    this.transportListener?.Stop();
                    this.Log?.WriteToLog(e, this.errorPrefix);
                },
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Stop listening data packages.
        /// </summary>
        public void Stop()
        {
            if (!this.isListening) return;
            this.isListening = false;

            this.transportListener.Stop();
            List<AbstractChannel> openChannels;
            lock (this.channelsContainerLocker)
            {
                openChannels = this.channels.ToList();
            }

            // Disposing removes the channel under channelsContainerLocker, so it runs outside the lock.
            openChannels.AsParallel().ForAll(item => item.Dispose());
        }

        /// <summary>
        /// Remove channel from channels container.
        /// </summary>
        /// <param name="channel">
        /// The channel.
        /// </param>
        void IChannelContainer.RemoveChannel(AbstractChannel channel)
        {
            ChannelDisposed?.Invoke(this, new ChannelDisposedEventArgs(channel.ChannelId));

            lock (this.channelsContainerLocker)
            {
                this.channels.Remove(channel);
            }
        }

        /// <summary>
        /// Register unreliable port.
        /// </summary>
        /// <param name="unreliablePort">
        /// The unreliable Port.
        /// </param>
        void IChannelContainer.RegisterUnreliablePort(UnreliablePort unreliablePort)
        {
            lock (this.channelsContainerLocker)
            {
                this.unreliablePorts.RemoveWhere(item => item.IsOverdue);
                this.unreliablePorts.Add(unreliablePort);
            }
        }

        /// <summary>
        /// Start async listener.
        /// </summary>
        private async Task StartAsyncTcpListener()
        {
            this.transportListener = new TcpListener(IPAddress.Any, this.Port);
            this.transportListener.Start();

            while (this.isListening)
            {
                var client = await this.transportListener.AcceptTcpClientAsync();
                var task = new Task(
                    clientObj =>
                    {
                        try
                        {
                            using (var c = (TcpClient)clientObj)
                            using (var stream = c.GetStream())
                            {
                                var openChannelCommand = CommandFromChannel<OpenChannelCommand>(stream);

                                OpenChannelResponseCommand openChannelResponseCommand;
                                lock (this.channelsContainerLocker)
                                {
                                    var port = this.GetNextPort(null);
                                    if (port == 0)
                                    {
                                        var exception = new Exception("No free ports found for the new channel");
                                        openChannelResponseCommand = new OpenChannelResponseCommand(0) { ChannelError = exception };
                                        CommandToChannel(openChannelResponseCommand, stream);
                                        
                                        throw exception;
                                    }

                                    var newChannel = new Channel(port, openChannelCommand.MaxInactivityTime, this);
                                    this.channels.Add(newChannel);
                                    openChannelResponseCommand = new OpenChannelResponseCommand(port);
                                }

                                CommandToChannel(openChannelResponseCommand, stream);
                            }
                        }
                        catch (Exception e)
                        {
                            this.Log?.WriteToLog(e, this.errorPrefix);
                        }
                    }, 
                    client);
                task.Start();
            }
        }

        /// <summary>
        /// Start async listener witch port's busy checking.
        /// </summary>
        private async Task StartAsyncTcpListenerWithPortsBusyCheck()
        {
            this.transportListener = new TcpListener(IPAddress.Any, this.Port);
            this.transportListener.Start();

            while (this.isListening)
            {
                var client = await this.transportListener.AcceptTcpClientAsync();
                var task = new Task(
                    clientObj =>
                    {
                        try
                        {
                            using (var c = (TcpClient)clientObj)
                            using (var stream = c.GetStream())
                            {
                                var exceptPorts = new List<int>();
                                
                                var openChannelCommand = CommandFromChannel<OpenChannelCommand>(stream);

                                OpenChannelResponseCommand openChannelResponseCommand;
                                lock (this.channelsContainerLocker)
                                {
                                    int port;
                                    while (true)
                                    {
                                        port = this.GetNextPort(exceptPorts);
                                        if (port == 0)
                                        {
                                            var exception = new Exception("No free ports found for the new channel");
                                            openChannelResponseCommand = new OpenChannelResponseCommand(0) { ChannelError = exception };
                                            CommandToChannel(openChannelResponseCommand, stream);
                                        
                                            throw exception;
                                        }

                                        if (!PortIsBusy(port)) break;
                                        exceptPorts.Add(port);
                                        Task.Run(() => this.Log?.WriteToLog(new Exception($"Port {port} is busy"), this.errorPrefix));
                                    }
                                    
                                    var newChannel = new Channel(port, openChannelCommand.MaxInactivityTime, this);
                                    this.channels.Add(newChannel);
                                    openChannelResponseCommand = new OpenChannelResponseCommand(port);
                                }

                                CommandToChannel(openChannelResponseCommand, stream);
                            }
                        }
                        catch (System.Exception e)
                        {
                            this.Log?.WriteToLog(e, this.errorPrefix);
                        }
                    }, 
                    client);
                task.Start();
            }
        }

        /// <summary>
        /// Get next communication port.
        /// </summary>
        /// <param name="exceptPorts">
        /// Except ports collection.
        /// </param>
        /// <returns>
        /// The port.
        /// </returns>
        private int GetNextPort(IEnumerable<int> exceptPorts)
        {
            var busyPort = this.channels.OfType<Channel>().Select(item => item.Port);
            var unreliablePorts = this.unreliablePorts.Select(item => item.Port);
            var freePorts = this.transportPorts.Except(unreliablePorts);

            return exceptPorts != null ? 
                freePorts.Except(busyPort).Except(exceptPorts).FirstOrDefault() :
                freePorts.Except(busyPort).FirstOrDefault();
        }
        
        /// <summary>
        /// Transmit data.
        /// </summary>
        /// <param name="transferCommand">
        /// The transfer command.
        /// </param>
        /// <returns>
        /// Transfer response command.
        /// </returns>
        TransferResponseCommand IChannelContainer.TransmitData(TransferCommand transferCommand)
        {
            DataDistributorItem distributorItem;
            lock (this.dataDistributorLocker)
            {
                distributorItem = this.dataDistributor.FirstOrDefault(item => item.Descriptor == transferCommand.Descriptor);
            }
            
            if (distributorItem == null)
            {
                var exception = new Exception($"Descriptor \"{transferCommand.Descriptor}\" is not found");
                this.Log?.WriteToLog(exception, this.errorPrefix);

                switch (transferCommand.ChannelBehavior)
                {
                    case ChannelBehavior.transmitAndResponse:
                        return new TransferResponseCommand(
                            transferCommand.ChannelId,
                            transferCommand.Descriptor,
                            ChannelBehavior.close,
                            null,
                            exception.Message);
                    default: return null;
                }
            }

            distributorItem.IncreaseCallCounter();
            var response = distributorItem.CommandHandler(transferCommand);
            distributorItem.IncreaseSuccessCounter();
            
            return response;
        }

        /// <summary>
        /// Reset the statistics counters.
        /// </summary>
        /// <param name="descriptor">
        /// The distributor item descriptor.
        /// </param>
        /// <returns>
        /// Executable result description.
        /// </returns>
        private bool ResetStatistic(string descriptor)
        {
            
            lock (this.dataDistributorLocker)
            {
                if (string.IsNullOrEmpty(descriptor))
                {
                    foreach (var item in this.dataDistributor)
                    {
                        item?.ResetStatistic();
                    }

                    return true;
                }

                var distributorItem = this.dataDistributor.FirstOrDefault(item => item.Descriptor == descriptor);
                if (distributorItem == null) return false;

                distributorItem.ResetStatistic();
            }

            return true;
        }

        /// <summary>
        /// Add distributor item.
        /// </summary>
        /// <param name="distributorItem">
        /// The distributor item.
        /// </param>
        /// <returns>
        /// The execution result.
        /// </returns>
        bool IUniversalTransportManager.AddDistributorItem(DataDistributorItem distributorItem)
        {
            lock (this.dataDistributorLocker)
            {
                if (this.dataDistributor.Any(item => item.Descriptor == distributorItem.Descriptor)) return false;
                this.dataDistributor.Add(distributorItem);
            }

            return true;
        }

        /// <summary>
        /// Remove distributor item.
        /// </summary>
        /// <param name="distributorItem">
        /// The distributor item.
        /// </param>
        /// <returns>
        /// The execution result.
        /// </returns>
        bool IUniversalTransportManager.RemoveDistributorItem(DataDistributorItem distributorItem)
        {
            lock (this.dataDistributorLocker)
            {
                return this.dataDistributor.Remove(distributorItem);
            }
        }

        /// <summary>
        /// Remove distributor item.
        /// </summary>
        /// <param name="descriptor">
        /// The descriptor.
        /// </param>
        /// <returns>
        /// The execution result.
        /// </returns>
        bool IUniversalTransportManager.RemoveDistributorItem(string descriptor)
        {
            lock (this.dataDistributorLocker)
            {
                var distributorItem = this.dataDistributor.FirstOrDefault(item => item.Descriptor == descriptor);
                if (distributorItem == null) return false;

                return this.dataDistributor.Remove(distributorItem);
            }
        }

        /// <summary>
        /// The get statistics handler.
        /// </summary>
        /// <param name="command">
        /// The command.
        /// </param>
        /// <returns>
        /// The transfer response command.
        /// </returns>
        private TransferResponseCommand GetStatisticsHandler(TransferCommand command)
        {
            var behavior = ChannelBehavior.transmitAndClose;
            if (command.Data != null)
                switch (ObjectFromByteArray(command.Data) as string)
                {
                    case RepeatCommandAction:
                        behavior = ChannelBehavior.transmitAndResponse;
                        break;
                    case ResetCommandAction:
                        this.ResetStatistic(null);
                        break;
                }
            
            StatisticItem statisticItem;
            lock (this.dataDistributorLocker)
            {
                lock (this.channelsContainerLocker)
                {
                    statisticItem = new StatisticItem(
                        this.transportPorts.Length - this.channels.OfType<Channel>().Count(),
                        this.channels.Select(item => new ChannelStatistic(item.ChannelId, item.InactivitySpan, item.MaxInactivitySpan)).ToArray(),
                        this.dataDistributor.Select(item => new DescriptorStatistic(item.Descriptor, item.CallCounter, item.SuccessCounter)).ToArray());
                }
            }

            return new TransferResponseCommand(
                command.ChannelId,
                command.Descriptor,
                behavior,
                ObjectToByteArray(statisticItem),
                null);
        }
    }

    /// <summary>
    /// The statistic item.
    /// </summary>
    [Serializable]
    public class StatisticItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatisticItem"/> class.
        /// </summary>
        /// <param name="numberFreePorts">
        /// The number free ports.
        /// </param>
        /// <param name="channelStatistics">
        /// The channel statistics.
        /// </param>
        /// <param name="descriptorStatistics">
        /// The descriptor statistics.
        /// </param>
        public StatisticItem(int numberFreePorts, ChannelStatistic[] channelStatistics, DescriptorStatistic[] descriptorStatistics)
        {
            this.NumberFreePorts = numberFreePorts;
            this.ChannelStatistics = channelStatistics;
            this.DescriptorStatistics = descriptorStatistics;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; } = DateTime.Now;

        /// <summary>
        /// Gets the number free ports.
        /// </summary>
        public int NumberFreePorts { get; }

        /// <summary>
        /// Gets the channel statistics.
        /// </summary>
        public ChannelStatistic[] ChannelStatistics { get; }

        /// <summary>
        /// Gets the collection of descriptor statistic.
        /// </summary>
        public DescriptorStatistic[] DescriptorStatistics { get; }

        /// <summary>
        /// Gets the channel list.
        /// </summary>
        public string ChannelList => string.Join(
            ", ", 
            this.ChannelStatistics.Select(item => $"{item.ChannelId}"));

        /// <summary>
        /// Gets the channel list with counters.
        /// </summary>
        public string ChannelListWithCounters => string.Join(
            ", ",
            this.ChannelStatistics.Select(item => $"{item.ChannelId} ({item.InactivitySpan.TotalSeconds:#0.000}, {item.MaxInactivitySpan.TotalSeconds})"));

        /// <summary>
        /// Gets the descriptor list.
        /// </summary>
        public string DescriptorList => string.Join(
            ", ",
            this.DescriptorStatistics.Where(item => item.Descriptor != Host.StatisticsDescriptor).Select(item => item.Descriptor ?? ""));
        
        /// <summary>
        /// Gets the full descriptor list.
        /// </summary>
        public string FullDescriptorList => string.Join(
            ", ",
            this.DescriptorStatistics.Select(item => item.Descriptor ?? ""));

        /// <summary>
        /// Gets the descriptor list with counters.
        /// </summary>
        public string DescriptorListWithCounters => string.Join(
            ", ",
            this.DescriptorStatistics.Where(item => item.Descriptor != Host.StatisticsDescriptor).Select(item => $"{item.Descriptor} ({item.CallCounter}-{item.SuccessCounter})"));

        /// <summary>
        /// Gets the descriptor list with counters.
        /// </summary>
        public string FullDescriptorListWithCounters => string.Join(
            ", ",
            this.DescriptorStatistics.Select(item => $"{item.Descriptor} ({item.CallCounter}-{item.SuccessCounter})"));
    }

    /// <summary>
    /// The channel statistic.
    /// </summary>
    [Serializable]
    public class ChannelStatistic
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelStatistic"/> class.
        /// </summary>
        /// <param name="channelId">
        /// The channel id.
        /// </param>
        /// <param name="inactivitySpan">
        /// The inactivity span.
        /// </param>
        /// <param name="maxInactivitySpan">
        /// The max Inactivity Span.
        /// </param>
        public ChannelStatistic(int channelId, TimeSpan inactivitySpan, TimeSpan maxInactivitySpan)
        {
            this.ChannelId = channelId;
            this.InactivitySpan = inactivitySpan;
            this.MaxInactivitySpan = maxInactivitySpan;
        }

        /// <summary>
        /// Gets the channel id.
        /// </summary>
        public int ChannelId { get; }

        /// <summary>
        /// Gets the inactivity span.
        /// </summary>
        public TimeSpan InactivitySpan { get; }

        /// <summary>
        /// Gets the max inactivity span.
        /// </summary>
        public TimeSpan MaxInactivitySpan { get; }
    }

    /// <summary>
    /// The descriptor statistic.
    /// </summary>
    [Serializable]
    public class DescriptorStatistic
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DescriptorStatistic"/> class.
        /// </summary>
        /// <param name="descriptor">
        /// The Descriptor.
        /// </param>
        /// <param name="callCounter">
        /// The call Counter.
        /// </param>
        /// <param name="successCounter">
        /// The success Counter.
        /// </param>
        public DescriptorStatistic(string descriptor, ulong callCounter, ulong successCounter)
        {
            this.Descriptor = descriptor;
            this.CallCounter = callCounter;
            this.SuccessCounter = successCounter;
        }

        /// <summary>
        /// Gets the descriptor.
        /// </summary>
        public string Descriptor { get; }

        /// <summary>
        /// Gets the call counter.
        /// </summary>
        public ulong CallCounter { get; }

        /// <summary>
        /// Gets the success counter.
        /// </summary>
        public ulong SuccessCounter { get; }
    }
}
