/*
 * Marks a DateBox valid only when its text is neither null nor empty; whitespace still counts.
 */
using CustomElements.Controls;

namespace CustomElements.Behaviors.Validation
{
    public class DateBoxRequiredBehavior : AbstractLayer.DateBoxValidationBehavior
    {
        public override void Validate()
        {
            this.IsValid = !string.IsNullOrEmpty(this.AssociatedObject.Text);
        }
    }
}
