/*
 * Requires an EditBox's text to have exactly FixLength characters, while empty text counts as
 * valid.
 */
using CustomElements.Controls;
using System.Windows;

namespace CustomElements.Behaviors.Validation
{
    public class EditBoxLengthBehavior : AbstractLayer.EditBoxValidationBehavior
    {
        public static readonly DependencyProperty FixLengthProperty =
            DependencyProperty.Register(nameof(FixLength), typeof(int), typeof(EditBoxLengthBehavior), null);

        public int FixLength
        {
            get => (int)GetValue(FixLengthProperty);
            set => SetValue(FixLengthProperty, value);
        }

        public override void Validate()
        {
            // Null text is folded to empty, so it passes too. Example: FixLength 5 accepts "12345"
            // and rejects "1234" and "123456".
            string initial = this.AssociatedObject.Text ?? string.Empty;
            this.IsValid = string.IsNullOrEmpty(initial) || initial.Length == this.FixLength;
        }
    }
}
