/*
 * Names the two choices, Height and Width, that ChangingPropetry can hold.
 */
namespace CustomElements.Behaviors
{
    public enum ChangingPropetry
    {
        Height,
        Width
    }
}
