/*
 * Validates a TextBox while the user types and when it loses focus, on top of the base validation
 * behaviour. OnAttached wires validation only when the box is already visible, and the _isAttached
 * flag makes AttachValidation and DetachValidation do nothing on a repeated call, so the handlers
 * are never added twice. Typing validates only while the box has keyboard focus unless
 * ValidateOutOfFocus is set, so text changed by code while the box is unfocused is not validated
 * on that change.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Resources;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    /// <summary>
    /// Validation for a plain text box: on typing and losing focus.
    /// </summary>
    public abstract class TextBoxValidationBehavior : AbstractValidationBehavior<TextBox>
    {
        public static readonly DependencyProperty ValidateOutOfFocusProperty = DependencyProperty.Register(
            "ValidateOutOfFocus",
            typeof(bool),
            typeof(TextBoxValidationBehavior));

        public bool ValidateOutOfFocus
        {
            get { return (bool)GetValue(ValidateOutOfFocusProperty); }
            set { SetValue(ValidateOutOfFocusProperty, value); }
        }

        /// <summary>
        /// Loaded from the TextBox.xaml validation dictionary when the behaviour is constructed; it
        /// is null when the key is missing there.
        /// </summary>
        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("TextBox.xaml", "TextBoxErrorStyle");

        private bool _isAttached;

        protected override void OnAttached()
        {
            base.OnAttached();

            // When the box is not visible yet, nothing is wired here; attaching then depends on a
            // later call to AttachValidation.
            if (AssociatedObject.IsVisible)
            {
                AttachValidation();
            }
        }

        protected override void AttachValidation()
        {
            // Without this guard a second call would subscribe the handlers again and run Validate
            // twice per event.
            if (_isAttached) return;

            _isAttached = true;

            base.AttachValidation();

            AssociatedObject.TextChanged += AssociatedObject_TextChanged;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        protected override void DetachValidation()
        {
            if (!_isAttached) return;

            _isAttached = false;

            base.DetachValidation();

            // AssociatedObject may already be null on detach; unsubscribing is then skipped, while
            // the flag and the base detach still run.
            if (AssociatedObject != null)
            {
                AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
                AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            }
        }

        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Example: with ValidateOutOfFocus false and focus elsewhere, a bound value change
            // returns here without validating, while typing in the focused box validates.
            if (!ValidateOutOfFocus && !AssociatedObject.IsKeyboardFocusWithin) return;

            Validate();
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            Validate();
        }
    }
}
