/*
 * Marks the attached editor invalid when its text is null, empty or only whitespace, and sets the
 * result on the inherited IsValid. Validation runs whenever the control loses focus. It also runs
 * on every editor change, but only while the text control has focus, unless ValidateOutOfFocus is
 * true.
 */
using System.Windows;
using CustomElements.Behaviors.Validation.AbstractLayer;
using CustomTxTextControl.TxControl;
using TXTextControl.WPF;

namespace CustomTxTextControl.Behaviors.Validation
{
    public class TxTextControlRequiredBehavior : AbstractValidationBehavior<TxTextEditUserControl>
    {
        protected override Style ElementErrorStyle { get; set; }

        #region DependencyProperty

        public bool ValidateOutOfFocus
        {
            get { return (bool)GetValue(ValidateOutOfFocusProperty); }
            set { SetValue(ValidateOutOfFocusProperty, value); }
        }
        public static readonly DependencyProperty ValidateOutOfFocusProperty =
            DependencyProperty.Register(nameof(ValidateOutOfFocus), typeof(bool), typeof(TxTextControlRequiredBehavior));

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.TextEditControlElement.Changed +=this.TextEditControlOnChanged;
            this.AssociatedObject.LostFocus += this.AssociatedObject_LostFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject == null) return;
            AssociatedObject.TextEditControlElement.Changed -= this.TextEditControlOnChanged;
            AssociatedObject.LostFocus -= this.AssociatedObject_LostFocus;
        }

        private void TextEditControlOnChanged(object sender, System.EventArgs e)
        {
            if (!(sender is TextControl textControl)) return;
            // When ValidateOutOfFocus is false, changes made while the text control lacks focus
            // leave IsValid as it was until the next focus loss.
            if (!this.ValidateOutOfFocus && textControl.IsFocused == false) return;
            this.Validate();
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e) => this.Validate();

        public override void Validate()
        {
            var value = this.AssociatedObject?.TextEditControlElement.Text;
            // Text of only spaces counts as empty and is invalid, and so does a missing
            // AssociatedObject, which yields a null value.
            this.IsValid = !string.IsNullOrWhiteSpace(value) && !string.IsNullOrEmpty(value);
        }
    }
}
