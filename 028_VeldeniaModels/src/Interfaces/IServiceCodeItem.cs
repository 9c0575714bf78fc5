/*
 * Declares an interface with no members for implementers to supply.
 */
namespace Veldenia.Models
{
    public interface IServiceCodeItem
    {
    }
}
