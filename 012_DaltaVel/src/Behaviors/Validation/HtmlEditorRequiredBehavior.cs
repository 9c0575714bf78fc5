using System;
using System.Windows;
using CustomElements.Behaviors.Validation.AbstractLayer;
using DaltaVel.Resources;
using SpiceLogic.WpfHtmlEditor;

namespace DaltaVel.Behaviors.Validation
{
    /// <summary>
    /// Class HtmlEditorRequiredBehavior
    /// </summary>
    internal class HtmlEditorRequiredBehavior : AbstractValidationBehavior<WpfHtmlEditor>
    {
        /// <summary>
        /// ValidateOutOfFocusProperty
        /// </summary>
        public static readonly DependencyProperty ValidateOutOfFocusProperty =
            DependencyProperty.Register(nameof(ValidateOutOfFocus), typeof(bool), typeof(HtmlEditorRequiredBehavior), null);

        /// <summary>
        /// _isAttached
        /// </summary>
        private bool _isAttached;

        /// <summary>
        /// Requires a non-whitespace BodyHtml in a WpfHtmlEditor; validates on HTML change and on
        /// lost focus.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.HtmlChanged += TextEditControlOnChanged;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;

            // Styling is attached only if the editor is already visible at attach time.
            if (AssociatedObject.IsVisible)
            {
                AttachValidation();
            }
        }

        protected override void OnDetaching()
        {
            // Detach runs before base.OnDetaching so that AssociatedObject is still available to
            // it.
            DetachValidation();
            base.OnDetaching();

            if (AssociatedObject == null)
            {
                return;
            }
            AssociatedObject.HtmlChanged -= TextEditControlOnChanged;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
        }

        protected override void AttachValidation()
        {
            // The guard stops a double attach or double detach from reaching the base class.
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
        /// Handles the TextChanged event of the TextEditControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TextEditControlOnChanged(object sender, EventArgs e)
        {
            var param = sender as WpfHtmlEditor;

            if (param == null)
            {
                return;
            }

            // Changes made while the editor is unfocused validate only when ValidateOutOfFocus is
            // true.
            if (ValidateOutOfFocus || param.IsFocused)
            {
                Validate();
            }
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
        /// Validates this instance.
        /// </summary>
        public override void Validate()
        {
            // Checks the raw HTML, so markup with no visible text, such as empty tags, still
            // passes.
            base.IsValid = !string.IsNullOrWhiteSpace(base.AssociatedObject.BodyHtml);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [validate out of focus].
        /// </summary>
        /// <value><c>true</c> if [validate out of focus]; otherwise, <c>false</c>.</value>
        public bool ValidateOutOfFocus
        {
            get => (bool)GetValue(ValidateOutOfFocusProperty);
            set => SetValue(ValidateOutOfFocusProperty, value);
        }

        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("Templates/Validation/HtmlEditUserControl.xaml", "WpfHtmlEditorErrorStyle");
    }
}
