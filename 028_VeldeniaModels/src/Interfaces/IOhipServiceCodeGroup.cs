/*
 * Requires each implementer to supply read-only GroupName and SubgroupName strings.
 */
namespace Veldenia.Models
{
    public interface IOhipServiceCodeGroup
    {
        string GroupName { get; }
        string SubgroupName { get; }
    }
}
