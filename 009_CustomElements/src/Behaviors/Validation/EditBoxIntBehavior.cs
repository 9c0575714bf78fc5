/*
 * Requires non-empty text to parse as a 64-bit integer, so "12.5" fails. Empty text leaves IsValid
 * unchanged.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Behaviors.Validation.AbstractLayer;

    public class EditBoxIntBehavior : EditBoxValidationBehavior
    {
        public override void Validate()
        {
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                return;
            }

            IsValid = long.TryParse(this.AssociatedObject.Text, out long _);
        }
    }
}
