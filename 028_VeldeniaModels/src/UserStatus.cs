namespace Veldenia.Models
{
    /// <summary>
    /// Values of User.Status.
    /// </summary>
    public enum UserStatus
    {
        Valid = 1
    }
}
