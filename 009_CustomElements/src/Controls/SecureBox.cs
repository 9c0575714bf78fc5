/*
 * A text box that shows its value either in the clear or masked, by keeping a TextBox and a
 * PasswordBox from its template in step. OnApplyTemplate finds both parts, copies Text into the
 * password box once, and hooks change events in both directions. ShowText picks the visible part
 * through SetVisibility, which also moves the caret to the end and, if NeedFocus is set, focuses
 * that part. Until a template supplying both parts is applied, toggling ShowText does nothing.
 */
using CustomElements.Commands;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace CustomElements.Controls
{
    public class SecureBox : TextBox
    {
        public static readonly DependencyProperty WatermarkTextProperty = DependencyProperty.Register("WatermarkText", typeof(string), typeof(SecureBox));
        /// <summary>
        /// The change callback reruns SetVisibility to swap the visible part; before the template
        /// is applied the parts are null and the call returns early.
        /// </summary>
        public static readonly DependencyProperty ShowTextProperty = DependencyProperty.Register("ShowText", typeof(bool), typeof(SecureBox), new PropertyMetadata((d, e) => (d as SecureBox)?.SetVisibility()));

        public static readonly DependencyProperty ShowEyeButtonProperty = DependencyProperty.Register("ShowEyeButton", typeof(bool), typeof(SecureBox), new PropertyMetadata(true));
        public static readonly DependencyProperty EyeButtonStyleProperty = DependencyProperty.Register("EyeButtonStyle", typeof(Style), typeof(SecureBox));
        public static readonly DependencyProperty ShowClearButtonProperty = DependencyProperty.Register("ShowClearButton", typeof(bool?), typeof(SecureBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ClearButtonStyleProperty = DependencyProperty.Register("ClearButtonStyle", typeof(Style), typeof(SecureBox));
        /// <summary>
        /// Off by default, so swapping parts does not move keyboard focus unless a caller asks for
        /// it.
        /// </summary>
        public static readonly DependencyProperty NeedFocusProperty = DependencyProperty.Register("NeedFocus", typeof(bool), typeof(SecureBox), new PropertyMetadata(false));

        public ModelCommand ClearCommand { get; } = new ModelCommand();

        static SecureBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SecureBox), new FrameworkPropertyMetadata(typeof(SecureBox)));
        }

        public SecureBox()
        {
            ClearCommand.Executed += (sender, e) =>
            {
                // Only the outer Text is cleared here; the inner text box and password box are not
                // touched directly.
                Text = string.Empty;
            };
        }

        /// <summary>
        /// Template parts cached by OnApplyTemplate; both are null until then, and the other
        /// members check for null before using them.
        /// </summary>
        TextBox _textBox;
        PasswordBox _passwordBox;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must name its parts exactly Part_TextBox and Part_PasswordBox.
            _textBox = GetTemplateChild("Part_TextBox") as TextBox;
            _passwordBox = GetTemplateChild("Part_PasswordBox") as PasswordBox;
            // If either part is missing, no handlers are attached and no syncing happens.
            if (_textBox is null || _passwordBox is null) return;
            SetVisibility();
            // Seeds the password box from Text once; after this, only the two handlers below keep
            // the parts aligned.
            _passwordBox.Password = Text;
            _textBox.TextChanged += (sender, e) =>
            {
                // While the value is hidden, the password box drives the text box. This guard
                // keeps that copy from being echoed back when the values already match.
                if (_passwordBox.Password != _textBox.Text) _passwordBox.Password = _textBox.Text;
            };
            _passwordBox.PasswordChanged += (sender, e) =>
            {
                // Copies into the text box only while the value is masked. For example, typing "a"
                // in the password box sets the text box to "a", and the text box's TextChanged
                // handler then finds the two values equal and stops.
                if (!ShowText) _textBox.Text = _passwordBox.Password;
            };
        }
        /// <summary>
        /// Hides the unused part with Hidden rather than Collapsed, so both parts keep their layout
        /// space and swapping does not change the control's size.
        /// </summary>
        void SetVisibility()
        {
            if (_textBox is null || _passwordBox is null) return;
            if (ShowText)
            {
                _textBox.Visibility = Visibility.Visible;
                _passwordBox.Visibility = Visibility.Hidden;
                // Puts the caret after the last character with nothing selected, for example at
                // index 5 for a five-character value.
                _textBox.Select(_textBox.Text.Length, 0);
                if(NeedFocus) _textBox.Focus();
            }
            else
            {
                _passwordBox.Visibility = Visibility.Visible;
                _textBox.Visibility = Visibility.Hidden;
                PasswordBoxSelect(_passwordBox, _passwordBox.Password.Length, 0);
                if(NeedFocus) _passwordBox.Focus();
            }
        }
        private void PasswordBoxSelect(PasswordBox passwordBox, int start, int length)
        {
            // PasswordBox has no public Select, so a non-public instance method named Select is
            // found by reflection and called with start and length; if no such method exists, the
            // null-conditional call does nothing.
            _passwordBox?.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(passwordBox, new object[] { start, length });
        }
        public string WatermarkText
        {
            get => (string)GetValue(WatermarkTextProperty);
            set => SetValue(WatermarkTextProperty, value);
        }
        public bool ShowText
        {
            get => (bool)GetValue(ShowTextProperty);
            set => SetValue(ShowTextProperty, value);
        }
        public bool ShowEyeButton
        {
            get => (bool)GetValue(ShowEyeButtonProperty);
            set => SetValue(ShowEyeButtonProperty, value);
        }
        public Style EyeButtonStyle
        {
            get => (Style)GetValue(EyeButtonStyleProperty);
            set => SetValue(EyeButtonStyleProperty, value);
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
        public bool NeedFocus
        {
            get => (bool)GetValue(NeedFocusProperty);
            set => SetValue(NeedFocusProperty, value);
        }
      
    }
}
