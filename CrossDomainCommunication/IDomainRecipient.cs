using System;

namespace CrossDomainCommunication
{
    /// <summary>Receives the values sent into its application domain.</summary>
    public interface IDomainRecipient
    {
        /// <summary>
        /// A value arrived from domain. A reply goes back to domain under the same transportId.
        /// </summary>
        void GetValueFromDomain(AppDomain domain, string valueName, object value, uint transportId);
    }
}
