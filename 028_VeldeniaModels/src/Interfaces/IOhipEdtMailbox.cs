/*
 * Declares an empty interface; implementers need supply no members.
 */
namespace Veldenia.Models
{
    public interface IOhipEdtMailbox
    {
    }
}
