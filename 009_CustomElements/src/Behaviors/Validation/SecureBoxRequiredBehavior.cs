/*
 * Marks a SecureBox valid only when its Text is neither null nor empty.
 */
using CustomElements.Controls;

namespace CustomElements.Behaviors.Validation
{
    public class SecureBoxRequiredBehavior : AbstractLayer.SecureBoxValidationBehavior
    {
        public override void Validate()
        {
            this.IsValid = !string.IsNullOrEmpty(this.AssociatedObject.Text);
        }
    }
}
