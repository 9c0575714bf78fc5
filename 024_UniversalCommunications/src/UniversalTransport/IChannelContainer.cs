/*
 * Owner-side contract used with AbstractChannel: a shared log, removal of a channel, registration
 * of an UnreliablePort, and forwarding a TransferCommand for a TransferResponseCommand.
 */
using BaseCommunications.Log.AbstractLayer;
using UniversalCommunications.UniversalTransport.AbstractLayer;

namespace UniversalCommunications.UniversalTransport
{
    public interface IChannelContainer
    {
        AbstractLog Log { get; }

        void RemoveChannel(AbstractChannel channel);

        void RegisterUnreliablePort(UnreliablePort unreliablePort);

        TransferResponseCommand TransmitData(TransferCommand transferCommand);
    }
}
