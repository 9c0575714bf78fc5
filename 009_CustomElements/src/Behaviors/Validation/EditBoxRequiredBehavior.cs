/*
 * Marks the edit box valid only when its text is neither null nor empty.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Behaviors.Validation.AbstractLayer;

    public class EditBoxRequiredBehavior : EditBoxValidationBehavior
    {
        public override void Validate()
        {
            IsValid = !string.IsNullOrEmpty(this.AssociatedObject.Text);
        }
    }
}
