/*
 * Marks a ListBox valid only when it holds at least one item.
 */
namespace CustomElements.Behaviors.Validation
{
    public class ListBoxRequiredBehavior : AbstractLayer.ListBoxValidationBehavior
    {
        public override void Validate()
        {
            this.IsValid = AssociatedObject.Items.Count > 0;
        }
    }
}
