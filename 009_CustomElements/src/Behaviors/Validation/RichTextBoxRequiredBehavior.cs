/*
 * Marks a RichTextBox valid when its whole document contains at least one character that is not
 * whitespace; a document holding only spaces or line breaks fails.
 */
using CustomElements.Controls;
using System.Windows.Documents;

namespace CustomElements.Behaviors.Validation
{
    public class RichTextBoxRequiredBehavior : AbstractLayer.RichTextBoxValidationBehavior
    {
        public override void Validate()
        {
            string s = new TextRange(AssociatedObject.Document.ContentStart, AssociatedObject.Document.ContentEnd).Text;
            this.IsValid = !string.IsNullOrWhiteSpace(s) && !string.IsNullOrEmpty(s);
        }
    }
}
