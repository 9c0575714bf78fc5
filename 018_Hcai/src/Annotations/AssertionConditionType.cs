/*
 * Lists the four conditions an assertion may check, numbered zero to three.
 */
namespace Hcai.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,

        IS_FALSE = 1,

        IS_NULL = 2,

        IS_NOT_NULL = 3
    }
}
