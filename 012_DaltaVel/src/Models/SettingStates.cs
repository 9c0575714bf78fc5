namespace DaltaVel.Models
{
    /// <summary>
    /// EM_SettingsMailChimp.Status: Active once a valid API key is stored.
    /// </summary>
    public enum SettingStates : byte
    {
        Passive = 0,
        Active = 1
    }
}
