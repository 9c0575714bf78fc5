namespace Veldenia.Models
{
    /// <summary>
    /// EXRC_Settings.physiotecApiType values; a new settings row takes 0.
    /// </summary>
    public enum PhysiotecApiTypeEnum
    {
        HEP_API_Type = 0
    }
}
