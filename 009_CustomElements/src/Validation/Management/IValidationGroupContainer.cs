/*
 * Lets an ancestor element supply the validation group that behaviors adopt.
 */
namespace CustomElements.Validation.Management
{
    public interface IValidationGroupContainer
    {
        string ValidationGroup { get; }
    }
}
