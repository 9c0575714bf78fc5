/*
 * Extends the WPF date picker with a watermark, a style for its inner buttons, and a public
 * TextChanged event raised from the template's text box. OnApplyTemplate finds the text box part
 * and subscribes to it. Loaded and Unloaded detach and reattach that handler around the control's
 * time in the visual tree. When SynchronizeSelectedDateWithTextChanged is true, each text change
 * is parsed into SelectedDate while the typed text and caret stay where the user left them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;

namespace CustomElements.Controls
{
    public class DateBox : DatePicker
    {
        /// <summary>
        /// Guards the detach, parse and reattach sequence in TextBox_TextChanged as one unit.
        /// </summary>
        private readonly object internalTextBoxLocker = new object();

        /// <summary>
        /// Null until a template with a PART_TextBox part has been applied; every handler checks it
        /// or runs only after it was set.
        /// </summary>
        private DatePickerTextBox internalTextBox;

        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register(nameof(WatermarkText), typeof(string), typeof(DateBox), null);

        /// <summary>
        /// Registered with null metadata, so the default is false and syncing is off.
        /// </summary>
        public static readonly DependencyProperty SynchronizeSelectedDateWithTextChangedProperty =
            DependencyProperty.Register(nameof(SynchronizeSelectedDateWithTextChanged), typeof(bool), typeof(DateBox),
                null);

        /// <summary>
        /// The new style is stored as the implicit Button style in the control's own Resources, so
        /// buttons inside the template that set no explicit style pick it up.
        /// </summary>
        public static readonly DependencyProperty InternalButtonsStyleProperty =
            DependencyProperty.Register(nameof(InternalButtonsStyle), typeof(Style), typeof(DateBox),
                new PropertyMetadata(new PropertyChangedCallback((d, e) =>
                {
                    var box = d as DateBox;

                    if (box == null)
                        return;

                    // The existing entry is removed first because ResourceDictionary.Add throws
                    // when the key already exists.
                    if (box.Resources[typeof(Button)] != null)
                        box.Resources.Remove(typeof(Button));
                    box.Resources.Add(typeof(Button), e.NewValue);
                })));

        public event TextChangedEventHandler TextChanged;

        static DateBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateBox), new FrameworkPropertyMetadata(typeof(DateBox)));
        }

        public DateBox()
        {
            // Detaches the handler on unload. Loaded attaches it again, as does OnApplyTemplate when
            // a template is applied.
            this.Loaded += (sender, e) =>
            {
                if (internalTextBox != null)
                {
                    // Removing before adding keeps the handler from being attached twice when
                    // OnApplyTemplate has already subscribed it.
                    internalTextBox.TextChanged -= TextBox_TextChanged;
                    internalTextBox.TextChanged += TextBox_TextChanged;
                }
            };

            this.Unloaded += (sender, e) =>
            {
                if (internalTextBox != null)
                {
                    internalTextBox.TextChanged -= TextBox_TextChanged;
                }
            };

            // At construction the property is normally still null, so an empty Button style is
            // stored; this runs the callback above and registers it as the implicit button style.
            InternalButtonsStyle = InternalButtonsStyle ?? new Style(typeof(Button));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            internalTextBox = GetTemplateChild("PART_TextBox") as DatePickerTextBox;

            if (internalTextBox != null)
            {
                internalTextBox.TextChanged += TextBox_TextChanged;
            }
        }

        protected virtual void OnTextChanged(TextChangedEventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            OnTextChanged(e);

            if (SynchronizeSelectedDateWithTextChanged)
            {
                lock (internalTextBoxLocker)
                {
                    // Detached because setting SelectedDate makes the picker rewrite the text,
                    // which would otherwise re-enter this handler.
                    internalTextBox.TextChanged -= TextBox_TextChanged;

                    // Text and caret position are saved because the SelectedDate assignment
                    // reformats the box. Example: typing "3/" fails to parse and SelectedDate
                    // becomes null, yet "3/" and the caret are put back so typing can continue.
                    var text = internalTextBox.Text;
                    var index = internalTextBox.SelectionStart;

                    // DateTime.TryParse uses the current culture, so which strings count as a date
                    // depends on it.
                    if (DateTime.TryParse(internalTextBox?.Text, out DateTime date))
                    {
                        SelectedDate = date;
                    }
                    else
                    {
                        SelectedDate = null;
                    }

                    internalTextBox.Text = text;
                    internalTextBox.SelectionStart = index;

                    internalTextBox.TextChanged += TextBox_TextChanged;
                }
            }
        }

        public string WatermarkText
        {
            get => (string)GetValue(WatermarkTextProperty);
            set => SetValue(WatermarkTextProperty, value);
        }

        public bool SynchronizeSelectedDateWithTextChanged
        {
            get => (bool)GetValue(SynchronizeSelectedDateWithTextChangedProperty);
            set => SetValue(SynchronizeSelectedDateWithTextChangedProperty, value);
        }

        public Style InternalButtonsStyle
        {
            get => (Style)GetValue(InternalButtonsStyleProperty);
            set => SetValue(InternalButtonsStyleProperty, value);
        }
    }
}
