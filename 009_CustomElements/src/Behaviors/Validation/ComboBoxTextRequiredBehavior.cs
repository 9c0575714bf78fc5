/*
 * Accepts the combo box when an item is selected or, failing that, when its typed text is
 * non-empty.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Behaviors.Validation.AbstractLayer;

    public class ComboBoxTextRequiredBehavior : ComboBoxValidationBehavior
    {
        public override void Validate()
        {
            this.IsValid = this.AssociatedObject.SelectedItem != null || !string.IsNullOrEmpty(this.AssociatedObject.Text);
        }
    }
}
