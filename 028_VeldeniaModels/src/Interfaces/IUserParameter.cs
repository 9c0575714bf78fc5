/*
 * Declares an empty interface; implementing it needs no members at all.
 */
namespace Veldenia.Models
{
    public interface IUserParameter
    {
    }
}
