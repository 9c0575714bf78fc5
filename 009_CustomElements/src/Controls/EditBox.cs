/*
 * A templated text box with watermark text, an optional clear button and a clear command. The
 * static constructor points the default style key at EditBox so its own theme template is used.
 * Each instance wires its ClearCommand to empty the text and then run validation on the box.
 */
using CustomElements.Commands;
using CustomElements.Validation.Management;
using System.Windows;
using System.Windows.Controls;

namespace CustomElements.Controls
{
    public class EditBox : TextBox
    {
        /// <summary>
        /// Looked up on every access; it is null before the template is applied, or when the
        /// template has no part named PART_TextBox.
        /// </summary>
        public TextBox InnerTextBox => GetTemplateChild("PART_TextBox") as TextBox;
        public static readonly DependencyProperty WatermarkTextProperty = DependencyProperty.Register("WatermarkText", typeof(string), typeof(EditBox));
        /// <summary>
        /// A nullable bool that defaults to false; what null means is left to the template.
        /// </summary>
        public static readonly DependencyProperty ShowClearButtonProperty = DependencyProperty.Register("ShowClearButton", typeof(bool?), typeof(EditBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ClearButtonStyleProperty = DependencyProperty.Register("ClearButtonStyle", typeof(Style), typeof(EditBox));
        public EditBox()
        {
            ClearCommand.Executed += (sender, e) =>
            {
                Text = string.Empty;
                // Validation runs after the text is emptied, so rules check the cleared value.
                ValidationManager.ValidateElement(this);
            };
        }

        static EditBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditBox), new FrameworkPropertyMetadata(typeof(EditBox)));
        }
        public ModelCommand ClearCommand { get; } = new ModelCommand();

        public string WatermarkText
        {
            get => (string)GetValue(WatermarkTextProperty);
            set => SetValue(WatermarkTextProperty, value);
        }
        public bool? ShowClearButton
        {
            get => (bool?)GetValue(ShowClearButtonProperty);
            set => SetValue(ShowClearButtonProperty, value);
        }
        public Style ClearButtonStyle
        {
            get => (Style)GetValue(ClearButtonStyleProperty);
            set => SetValue(ClearButtonStyleProperty, value);
        }
    }
}
