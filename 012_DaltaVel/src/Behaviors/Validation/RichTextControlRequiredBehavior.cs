using System;
using System.Windows;
using CustomElements.Behaviors.Validation.AbstractLayer;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Txt;
using DaltaVel.Controls;
using DaltaVel.Resources;

namespace DaltaVel.Behaviors.Validation
{
    /// <summary>
    /// Class RichTextControlRequiredBehavior
    /// </summary>
    public class RichTextControlRequiredBehavior : AbstractValidationBehavior<RichTextControl>
    {
        /// <summary>
        /// ValidateOutOfFocusProperty
        /// </summary>
        public static readonly DependencyProperty ValidateOutOfFocusProperty =
            DependencyProperty.Register("ValidateOutOfFocus", typeof(bool), typeof(RichTextControlRequiredBehavior), null);
     

        /// <summary>
        /// Subscribes to the inner RadRichTextBox, so AssociatedObject must have its XAML
        /// initialised by now; unlike the other behaviors there is no visibility-gated
        /// AttachValidation.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.RadRichTextBox.DocumentContentChanged += TextEditControlOnChanged;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject == null)
            {
                return;
            }
            // AssociatedObject is cleared by base.OnDetaching, so this null check may return early
            // and leave these handlers attached.
            AssociatedObject.RadRichTextBox.DocumentContentChanged -= TextEditControlOnChanged;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
        }

        /// <summary>
        /// Handles the TextChanged event of the TextEditControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TextEditControlOnChanged(object sender, EventArgs e)
        {
            var param = sender as RadRichTextBox;

            if (param == null)
            {
                return;
            }

            // A change made while the editor is unfocused does not validate unless
            // ValidateOutOfFocus is true.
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
            // Exports the document to plain text, so formatting-only content with no characters
            // counts as empty.
            var doc = new TxtFormatProvider().Export(AssociatedObject.RadRichTextBox.Document);
            // IsNullOrWhiteSpace already covers the empty case, so the second test never changes
            // the result.
            base.IsValid = !string.IsNullOrWhiteSpace(doc) && !string.IsNullOrEmpty(doc);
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

        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("Templates/Validation/TxTextEditUserControl.xaml", "RichTextBoxErrorStyle");
    }
}
