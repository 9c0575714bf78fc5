/*
 * Extends the WPF combo box with properties for the control template to read, and with a clear
 * command. The constructor wires two behaviours. The clear command empties the selection and the
 * text. Losing focus with nothing selected drops any typed text, unless ClearTextOnNotSelected is
 * false. InnerTextBox and InnerPopup look up named template parts on every read, so they return
 * null until a template providing those parts has been applied.
 */
using System.Windows;
using CustomElements.Commands;

namespace CustomElements.Controls
{
    public class ComboBox : System.Windows.Controls.ComboBox
    {
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register(nameof(WatermarkText), typeof(string), typeof(ComboBox), null);

        /// <summary>
        /// Nullable so a template can tell an unset value apart, but the registered default is
        /// false, so the clear button is off until a caller turns it on.
        /// </summary>
        public static readonly DependencyProperty ShowClearButtonProperty =
            DependencyProperty.Register(nameof(ShowClearButton), typeof(bool?), typeof(ComboBox),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so unmatched typed text is discarded on focus loss unless a caller
        /// opts out.
        /// </summary>
        public static readonly DependencyProperty ClearTextOnNotSelectedProperty =
            DependencyProperty.Register(nameof(ClearTextOnNotSelected), typeof(bool), typeof(ComboBox),
                new PropertyMetadata(true));

        public static readonly DependencyProperty SearchTextPathProperty =
            DependencyProperty.Register(nameof(SearchTextPath), typeof(string), typeof(ComboBox), null);

        public static readonly DependencyProperty ClearButtonStyleProperty =
            DependencyProperty.Register(nameof(ClearButtonStyle), typeof(Style), typeof(ComboBox), null);

        public static readonly DependencyProperty DropdownButtonStyleProperty =
            DependencyProperty.Register(nameof(DropdownButtonStyle), typeof(Style), typeof(ComboBox), null);

        public static readonly DependencyProperty ManageCommandProperty =
            DependencyProperty.Register(nameof(ManageCommand), typeof(NamedModelCommand), typeof(ComboBox), null);

        /// <summary>
        /// The `as` cast yields null rather than throwing when the template has no text box of that
        /// name.
        /// </summary>
        public System.Windows.Controls.TextBox InnerTextBox => GetTemplateChild("PART_EditableTextBox") as
            System.Windows.Controls.TextBox;

        public System.Windows.Controls.Primitives.Popup InnerPopup => GetTemplateChild("PART_Popup") as
            System.Windows.Controls.Primitives.Popup;

        static ComboBox()
        {
            // Makes WPF look up this type's own default style instead of the base combo box style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBox), new FrameworkPropertyMetadata(typeof(ComboBox)));
        }

        /// <summary>
        /// One command per instance; the setter is private, so the constructor's Executed handler
        /// stays attached for the control's lifetime.
        /// </summary>
        public ModelCommand ClearCommand { get; private set; } = new ModelCommand();

        public ComboBox()
        {
            ClearCommand.Executed += (sender, e) =>
            {
                // Both SelectedItem and SelectedValue are cleared before Text, so the combo box
                // does not restore the text of a still-selected item.
                SelectedItem = null;
                SelectedValue = null;
                Text = null;
            };
            this.LostFocus += (sender, e) =>
            {
                // LostFocus is a routed event and bubbles, so this also runs when an inner element
                // such as the editable text box loses focus. Example: typing "abc" that matches no
                // item leaves SelectedItem null, so the text is wiped.
                if (ClearTextOnNotSelected && SelectedItem == null && SelectedValue == null)
                    Text = null;
            };
        }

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

        public bool ClearTextOnNotSelected
        {
            get => (bool)GetValue(ClearTextOnNotSelectedProperty);
            set => SetValue(ClearTextOnNotSelectedProperty, value);
        }

        public string SearchTextPath
        {
            get => (string)GetValue(SearchTextPathProperty);
            set => SetValue(SearchTextPathProperty, value);
        }

        public Style ClearButtonStyle
        {
            get => (Style)GetValue(ClearButtonStyleProperty);
            set => SetValue(ClearButtonStyleProperty, value);
        }

        public Style DropdownButtonStyle
        {
            get => (Style)GetValue(DropdownButtonStyleProperty);
            set => SetValue(DropdownButtonStyleProperty, value);
        }

        public NamedModelCommand ManageCommand
        {
            get => (NamedModelCommand)GetValue(ManageCommandProperty);
            set => SetValue(ManageCommandProperty, value);
        }
    }
}
