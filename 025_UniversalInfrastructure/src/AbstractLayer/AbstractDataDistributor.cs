/*
 * Registers two alternative sets of distributor items with a transport manager and keeps one batch
 * manager per channel. Start removes the unalive items and adds the alive ones, and Stop does the
 * reverse, so a derived class must fill both arrays before calling either. GetCommandBatchManager
 * creates a channel's manager from that channel's first packet, and the ChannelDisposed handler
 * discards it; both touch the shared list only under batchManagersLocker. UnAliveCommonHandler
 * replies to a request with StoppedErrorMessage as its channel error.
 */
using BaseCommunications.Commands.AbstractLayer;
using BaseCommunications.TCP.AbstractLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalCommunications.UniversalTransport;
using UniversalInfrastructure.Communication.OhipProcess;

namespace UniversalInfrastructure.AbstractLayer
{
    public abstract class AbstractDataDistributor
    {
        protected const string NotValidBatch = "Batch Command is not valid";

        private IUniversalTransportManager TransportManager { get; }
        protected string StoppedErrorMessage { get; }
        /// <summary>
        /// A null array here makes Start or Stop throw NullReferenceException.
        /// </summary>
        protected DataDistributorItem[] AliveDataDistributorItems { get; set; }
        protected DataDistributorItem[] UnaliveDataDistributorItems { get; set; }

        protected readonly List<BatchCommandManager> batchManagers = new List<BatchCommandManager>();
        protected readonly object batchManagersLocker = new object();

        protected AbstractDataDistributor(IUniversalTransportManager transportManager, string stoppedErrorMessage)
        {
            TransportManager = transportManager;
            StoppedErrorMessage = stoppedErrorMessage;
            TransportManager.ChannelDisposed += TransportManager_ChannelDisposed;
        }

        public Exception Start()
        {
            // Removing before adding swaps one item set for the other. The first descriptor that
            // AddDistributorItem rejects ends the loop and is returned as an exception, so any
            // later alive items stay unregistered.
            foreach (var item in UnaliveDataDistributorItems) TransportManager.RemoveDistributorItem(item);

            foreach (var item in AliveDataDistributorItems)
                if (!TransportManager.AddDistributorItem(item))
                    return new InvalidOperationException($"Alive descriptor {item.Descriptor} already exist");

            return null;
        }

        public Exception Stop()
        {
            foreach (var item in AliveDataDistributorItems) TransportManager.RemoveDistributorItem(item);

            foreach (var item in UnaliveDataDistributorItems)
                if (!TransportManager.AddDistributorItem(item))
                    return new InvalidOperationException($"Unalive descriptor {item.Descriptor} already exist");

            return null;
        }

        private void TransportManager_ChannelDisposed(object sender, ChannelDisposedEventArgs e)
        {
            lock (batchManagersLocker)
            {
                // Removing only the first match is enough, since each channel id has at most one
                // manager.
                var managerForRemove = batchManagers.FirstOrDefault(item => item.ChannelId == e.ChannelId);
                if (managerForRemove != null) batchManagers.Remove(managerForRemove);
            }
        }

        protected TransferResponseCommand UnAliveCommonHandler(TransferCommand command)
        {
            // Any AbstractProcessCommand subtype is accepted, so the stop error is written into
            // the caller's own command and sent back before the channel closes.
            var commonOhipCommand = AbstractProcessCommunicator.CommandFromByteArray<AbstractProcessCommand>(command.Data);
            commonOhipCommand.ChannelError = new Exception(StoppedErrorMessage);
            var response = new TransferResponseCommand(
                command.ChannelId,
                command.Descriptor,
                ChannelBehavior.transmitAndClose,
                AbstractCommunicator.ObjectToByteArray(commonOhipCommand));
            return response;
        }

        protected BatchCommandManager GetCommandBatchManager<T>(TransferCommand command, out bool isFirst)
            where T : AbstractProcessCommand
        {
            isFirst = false;

            lock (batchManagersLocker)
            {
                var batchCommandManager = batchManagers.FirstOrDefault(item => item.ChannelId == command.ChannelId);

                if (batchCommandManager != null)
                    return batchCommandManager;

                // Reached only when the channel has no manager yet; data that is not a
                // BatchCommand<T> gives null with isFirst false. Once a manager exists, later
                // packets on that channel get it back and their data is not read.
                var batchCommands = AbstractCommunicator.ObjectFromByteArray(command.Data) as BatchCommand<T>;
                if (batchCommands == null)
                    return null;

                // OfType drops null entries, so the manager can hold fewer commands than the
                // batch.
                batchCommandManager = new BatchCommandManager(command.ChannelId,
                    batchCommands.Commands.OfType<AbstractProcessCommand>().ToArray());
                batchManagers.Add(batchCommandManager);
                isFirst = true;
                return batchCommandManager;
            }
        }
    }
}
