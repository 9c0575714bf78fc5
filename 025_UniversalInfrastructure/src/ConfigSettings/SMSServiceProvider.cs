namespace UniversalInfrastructure.ConfigSettings
{
    /// <summary>
    /// The SMS gateways the eBroadcast SMS settings can use.
    /// </summary>
    public enum SMSServiceProvider
    {
        SwiftSmsGateway
    }
}
