namespace DaltaVel.Behaviors.Validation
{
    /// <summary>
    /// Class EmojiRichTextBoxRequiredBehavior
    /// </summary>
    public class EmojiRichTextBoxRequiredBehavior : EmojiRichTextBoxValidationBehavior
    {
        /// <summary>
        /// Validates this instance.
        /// </summary>
        public override void Validate()
        {
            // Whitespace-only text counts as filled here, unlike the HTML and Telerik variants.
            base.IsValid = !string.IsNullOrEmpty(base.AssociatedObject.Text);
        }
    }
}
