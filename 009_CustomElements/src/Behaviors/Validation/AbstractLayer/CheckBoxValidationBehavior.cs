/*
 * Validates a check box each time its IsChecked state changes, through the Checked, Unchecked and
 * Indeterminate events. Validation is attached in OnAttached only when the box is visible. The
 * _isAttached flag keeps repeated AttachValidation calls from subscribing the handler twice and
 * repeated DetachValidation calls from running the base detach twice.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Resources;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    /// <summary>
    /// Validation for the check box: when it is checked or unchecked.
    /// </summary>
    public abstract class CheckBoxValidationBehavior : AbstractValidationBehavior<CheckBox>
    {
        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("CheckBox.xaml", "CheckBoxErrorStyle");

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

            AssociatedObject.Checked += AssociatedObject_IsCheckedChanged;
            AssociatedObject.Unchecked += AssociatedObject_IsCheckedChanged;
            // Needed for three-state boxes: moving to null raises neither Checked nor Unchecked.
            AssociatedObject.Indeterminate += AssociatedObject_IsCheckedChanged;
        }

        protected override void DetachValidation()
        {
            if (!_isAttached) return;

            _isAttached = false;

            base.DetachValidation();

            // Without an element, only the base detach runs and there are no handlers to remove
            // from it.
            if (AssociatedObject != null)
            {
                AssociatedObject.Checked -= AssociatedObject_IsCheckedChanged;
                AssociatedObject.Unchecked -= AssociatedObject_IsCheckedChanged;
                AssociatedObject.Indeterminate -= AssociatedObject_IsCheckedChanged;
            }
        }

        private void AssociatedObject_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            Validate();
        }
    }
}
