namespace UniversalCommunications.Email
{
    /// <summary>
    /// How the mail of the eBroadcast module is sent; EM_Settings.IntegrationMethod stores the name.
    /// </summary>
    public enum SettingsIntegrationType
    {
        SMTP,
        PostMark,
        ElasticEmail,
        SendGrid,
        MailGun,
        UOVM_API,
        Office365,
        Microsoft_Graph_API,
        PowerShell
    }
}
