/*
 * Marks a TextBox valid only when its text is neither null nor empty; whitespace passes.
 */
using CustomElements.Controls;

namespace CustomElements.Behaviors.Validation
{
    public class TextBoxRequiredBehavior : AbstractLayer.TextBoxValidationBehavior
    {
        public override void Validate()
        {
            this.IsValid = !string.IsNullOrEmpty(this.AssociatedObject.Text);
        }
    }
}
