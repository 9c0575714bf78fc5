/*
 * Extends the validation behavior contract with a name and an AbstractValidationSet.
 */
using CustomElements.Behaviors.Validation.AbstractLayer;

namespace CustomElements.Validation.Management
{
    public interface IValidationMember : IValidationBehavior
    {
        string Name { get; set; }
        AbstractValidationSet ValidationSet { get; set; }
    }
}
