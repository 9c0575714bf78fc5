using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Emoji.Wpf;
using DaltaVel.Resources;
using CustomElements.Behaviors.Validation.AbstractLayer;

namespace DaltaVel.Behaviors.Validation
{   
    /// <summary>
    /// Base class for Emoji RichTextBox validation; runs Validate on text change, key up and lost
    /// focus, and the subclass decides what counts as valid.
    /// </summary>
    public abstract class EmojiRichTextBoxValidationBehavior : AbstractValidationBehavior<global::Emoji.Wpf.RichTextBox>
    {
        /// <summary>
        /// ValidateOutOfFocusProperty
        /// </summary>
        public static readonly DependencyProperty ValidateOutOfFocusProperty =
            DependencyProperty.Register("ValidateOutOfFocus", typeof(bool), typeof(EmojiRichTextBoxValidationBehavior), null);

        /// <summary>
        /// _isAttached
        /// </summary>
        private bool _isAttached;

        /// <summary>
        /// Validation styling is attached only if the box is visible when the behavior attaches.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.TextChanged += AssociatedObject_TextChanged;
            AssociatedObject.KeyUp += AssociatedObjectOnKeyUp;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;

            // A box that is still hidden at this point gets no AttachValidation call from here.
            if (AssociatedObject.IsVisible)
            {
                AttachValidation();
            }
        }

        protected override void OnDetaching()
        {
            // Validation is detached before base.OnDetaching, while AssociatedObject is still set.
            DetachValidation();
            base.OnDetaching();

            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.KeyUp -= AssociatedObjectOnKeyUp;
            AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
        }

        protected override void AttachValidation()
        {
            // The flag makes attach and detach idempotent, so the base never attaches twice or
            // detaches what was never attached.
            if (_isAttached)
            {
                return;
            }

            _isAttached = true;
            base.AttachValidation();
        }

        protected override void DetachValidation()
        {
            if (!_isAttached)
            {
                return;
            }

            _isAttached = false;
            base.DetachValidation();
        }

        /// <summary>
        /// Handles the TextChanged event of the AssociatedObject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Uses OriginalSource, so changes raised from nested elements are ignored.
            var textControl = e.OriginalSource as global::Emoji.Wpf.RichTextBox;

            if (textControl == null)
            {
                return;
            }

            // Unless ValidateOutOfFocus is set, programmatic changes made while the box is
            // unfocused do not validate; LostFocus and KeyUp still do.
            if (ValidateOutOfFocus || textControl.IsFocused)
            {
                Validate();
            }
        }

        /// <summary>
        /// Handles the OnKeyUp event of the AssociatedObjectOnKeyUp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="keyEventArgs">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void AssociatedObjectOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            // Validates on every key release whatever the focus setting, so this also covers keys
            // that do not change the text.
            Validate();
        }

        /// <summary>
        /// Handles the LostFocus event of the AssociatedObject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [validate out of focus].
        /// </summary>
        /// <value><c>true</c> if [validate out of focus]; otherwise, <c>false</c>.</value>
        public bool ValidateOutOfFocus
        {
            get { return (bool)GetValue(ValidateOutOfFocusProperty); }
            set { SetValue(ValidateOutOfFocusProperty, value); }
        }

        /// <summary>
        /// The error style is loaded once per instance, when the behavior is constructed.
        /// </summary>
        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("ValidationStyles/EmojiRichTextBox.xaml", "EmojiRichTextBoxErrorStyle");

    }
}
