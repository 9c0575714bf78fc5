/*
 * Three-way filter choice: active only, inactive only, or both.
 */
namespace Hcai.Models
{
    public enum ModeAdjustEnum
    {
        Active,
        Inactive,
        All
    }
}
