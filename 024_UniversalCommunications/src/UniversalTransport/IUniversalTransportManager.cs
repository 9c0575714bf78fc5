/*
 * Manager contract of the universal transport: it reports total and used transport port counts,
 * adds or removes DataDistributorItem entries by item or by descriptor, and raises
 * ChannelDisposed.
 */
namespace UniversalCommunications.UniversalTransport
{
    public interface IUniversalTransportManager
    {
        int TransportPorts { get; }

        int UsedTransportPorts { get; }

        bool AddDistributorItem(DataDistributorItem distributorItem);

        bool RemoveDistributorItem(DataDistributorItem distributorItem);

        bool RemoveDistributorItem(string descriptor);

        event ChannelDisposedEventHandler ChannelDisposed;
    }
}
