using System;

namespace CrossDomainCommunication
{
    /// <summary>
    /// One value on its way to another application domain: pass SendValue to AppDomain.DoCallBack of the target
    /// domain. The transport is serialized into that domain and hands the value to its DomainProxy.DomainRecipient,
    /// naming the domain it was created in as the source. The value must be serializable.
    /// </summary>
    [Serializable]
    public class CrossDomainTransport
    {
        private readonly AppDomain sourceDomain;
        private readonly string valueName;
        private readonly object value;
        private readonly uint transportId;

        public CrossDomainTransport(string valueName, object value, uint transportId)
        {
            // AppDomain is a MarshalByRefObject: the target domain gets a proxy to this domain.
            this.sourceDomain = AppDomain.CurrentDomain;
            this.valueName = valueName;
            this.value = value;
            this.transportId = transportId;
        }

        /// <summary>Runs in the target domain; without a recipient there the value is dropped.</summary>
        public void SendValue()
        {
            DomainProxy.DomainRecipient?.GetValueFromDomain(sourceDomain, valueName, value, transportId);
        }
    }
}
