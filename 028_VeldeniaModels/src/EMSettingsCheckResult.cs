namespace Veldenia.Models
{
    /// <summary>
    /// The values EM_Settings.CheckMailServerSettings returns.
    /// </summary>
    public enum EMSettingsCheckResult
    {
        NotConfigured = 0,
        SettingsCorrect = 1,
        FailedToSet = 2
    }
}
