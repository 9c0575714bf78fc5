/*
 * Requires each implementer to expose one read-only UserRole string.
 */
namespace Veldenia.Models
{
    public interface IUserRole
    {
        string UserRole { get; }
    }
}
