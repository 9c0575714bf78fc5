/*
 * Marks the combo box valid only while it has a selected item.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Behaviors.Validation.AbstractLayer;

    public class ComboBoxRequiredBehavior : ComboBoxValidationBehavior
    {
        public override void Validate()
        {
            IsValid = this.AssociatedObject.SelectedItem != null;
        }
    }
}
