/*
 * Validates a date box when its text changes, when its selected date changes and when it loses
 * focus. Text and date changes count only while keyboard focus is within the box, unless
 * ValidateOutOfFocus is set; losing focus validates regardless. Validation is attached in
 * OnAttached only for a visible box, and _isAttached keeps the three subscriptions from being
 * added or removed twice.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Controls;
using CustomElements.Resources;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    /// <summary>
    /// Validation for the date box: on typing, picking a date and losing focus.
    /// </summary>
    public abstract class DateBoxValidationBehavior : AbstractValidationBehavior<DateBox>
    {
        /// <summary>
        /// No metadata is given, so the value defaults to false and changes made while focus is
        /// outside the box are skipped.
        /// </summary>
        public static readonly DependencyProperty ValidateOutOfFocusProperty = DependencyProperty.Register(
            "ValidateOutOfFocus",
            typeof(bool),
            typeof(DateBoxValidationBehavior));

        public bool ValidateOutOfFocus
        {
            get { return (bool)GetValue(ValidateOutOfFocusProperty); }
            set { SetValue(ValidateOutOfFocusProperty, value); }
        }

        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("DateBox.xaml", "DateBoxErrorStyle");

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

            AssociatedObject.TextChanged += AssociatedObject_TextChanged;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
            AssociatedObject.SelectedDateChanged += AssociatedObject_SelectedDateChanged;
        }

        protected override void DetachValidation()
        {
            if (!_isAttached) return;

            _isAttached = false;

            base.DetachValidation();

            // When the element is already gone, the base detach still runs but the handlers are
            // left alone.
            if (AssociatedObject != null)
            {
                AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
                AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
                AssociatedObject.SelectedDateChanged -= AssociatedObject_SelectedDateChanged;
            }
        }

        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text set in code while the field is not focused is validated only with
            // ValidateOutOfFocus.
            if (!ValidateOutOfFocus && !AssociatedObject.IsKeyboardFocusWithin) return;

            Validate();
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            // No focus check here: leaving the field always re-checks what it holds.
            Validate();
        }

        private void AssociatedObject_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule as for typed text: a date set while focus is outside the box validates
            // only with ValidateOutOfFocus.
            if (!ValidateOutOfFocus && !AssociatedObject.IsKeyboardFocusWithin) return;

            Validate();
        }
    }
}
