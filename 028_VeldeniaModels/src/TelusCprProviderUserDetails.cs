/*
 * Holds a provider user name, password and provider identifier, set once through the constructor.
 * The get-only properties cannot change afterward, and the constructor accepts any value,
 * including null.
 */
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class TelusCprProviderUserDetails : AbstractEntity
    {
        public string ProviderUserName { get; }

        public string ProviderPwd { get; }

        public string ProviderId { get; }
        public TelusCprProviderUserDetails(string providerUserName, string providerPwd, string providerId)
        {
            ProviderUserName = providerUserName;
            ProviderPwd = providerPwd;
            ProviderId = providerId;
        }
    }
}
