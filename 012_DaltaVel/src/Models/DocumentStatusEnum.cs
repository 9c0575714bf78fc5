/*
 * Stored as a byte; only the states 0 and 1 are defined.
 */
namespace DaltaVel.Models
{
    /// <summary>
    /// EM_Template.Status.
    /// </summary>
    public enum DocumentStatusEnum : byte
    {
        Inactive = 0,
        Active = 1
    }
}
