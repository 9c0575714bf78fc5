namespace Veldenia.Models.Enums
{
    /// <summary>
    /// Schedule_Book.status values that the code tests by name.
    /// </summary>
    public enum AptStatus
    {
        Canceled = 2
    }
}
