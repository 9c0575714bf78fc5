/*
 * Validates a numeric up-down whenever the text of its inner NumericTextBox changes. If that box
 * exists at attach time, the handler is subscribed to it directly and removed again on detach.
 * Otherwise it is handed to the control through AddTextChanged, after which _handlerAdded stays
 * true and later attaches and detaches neither subscribe nor unsubscribe. In that case the handler
 * cannot be removed here, so it checks _isAttached itself and ignores changes while detached.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Controls;
using CustomElements.Resources;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    /// <summary>
    /// Validation for the numeric up-down: when the text of its box changes.
    /// </summary>
    public abstract class NumericUpDownValidationBehavior : AbstractValidationBehavior<NumericUpDown>
    {
        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("NumericUpDown.xaml", "NumericUpDownErrorStyle");

        private bool _isAttached;

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject.IsVisible)
            {
                AttachValidation();
            }
        }

        protected override void AttachValidation()
        {
            if (_isAttached) return;

            _isAttached = true;

            base.AttachValidation();

            // Before the template is applied the control hooks the handler to each text box it
            // gets itself; that handler stays, so it checks _isAttached.
            if (_handlerAdded) return;

            // A direct subscription is used while the template has already produced the inner box.
            if (AssociatedObject.NumericTextBox != null)
            {
                AssociatedObject.NumericTextBox.TextChanged += NumericTextBox_TextChanged;
            }
            else
            {
                _handlerAdded = true;
                AssociatedObject.AddTextChanged(NumericTextBox_TextChanged);
            }
        }

        protected override void DetachValidation()
        {
            if (!_isAttached) return;

            _isAttached = false;

            base.DetachValidation();

            // Only a direct subscription is removed; one handed over through AddTextChanged stays
            // on the control.
            if (!_handlerAdded && AssociatedObject?.NumericTextBox != null)
            {
                AssociatedObject.NumericTextBox.TextChanged -= NumericTextBox_TextChanged;
            }
        }

        /// <summary>
        /// Set once and never cleared, so the hand-over through AddTextChanged happens at most once
        /// per behavior.
        /// </summary>
        private bool _handlerAdded;

        private void NumericTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Guards the handed-over subscription, which keeps firing after detach.
            if (!_isAttached) return;

            Validate();
        }
    }
}
