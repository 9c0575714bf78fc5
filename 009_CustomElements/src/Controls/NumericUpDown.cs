/*
 * A spin box for a double Value between Minimum and Maximum, with increase and decrease commands
 * and a template text box bound two-way to Value. OnApplyTemplate must run before the commands
 * act, because they read NumericTextBox. Handlers passed to AddTextChanged are attached to the
 * text box only when a template is applied, so they must be added beforehand. Every text edit
 * clamps Value into range. Empty or unparsable text resets Value to Minimum. Typed characters are
 * filtered by an integer or a decimal pattern.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CustomElements.Commands;

namespace CustomElements.Controls
{
    public class NumericUpDown : ContentControl
    {
        /// <summary>
        /// Matches any character that is not a digit or whitespace; a match makes the input handler
        /// reject the keystroke.
        /// </summary>
        private static readonly Regex IntRegex = new Regex("[^0-9\\s]");

        /// <summary>
        /// Also allows '.', so for decimal input a comma or a minus sign is rejected.
        /// </summary>
        private static readonly Regex DoubleRegex = new Regex("[^0-9.\\s]");

        /// <summary>
        /// Null until a template containing a TextBox named "NumericTextBox" has been applied.
        /// </summary>
        public TextBox NumericTextBox;

        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register(nameof(Increment), typeof(double), typeof(NumericUpDown),
                new PropertyMetadata(1d));

        /// <summary>
        /// With these defaults the range is 1 to 1000.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumericUpDown),
                new PropertyMetadata(1d));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumericUpDown),
                new PropertyMetadata(1000d));

        /// <summary>
        /// No metadata, so Value starts at 0; OnApplyTemplate replaces that with Minimum.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(NumericUpDown), null);

        public static readonly DependencyProperty IsIntProperty =
            DependencyProperty.Register(nameof(IsInt), typeof(bool), typeof(NumericUpDown),
                new PropertyMetadata(false));

        public static readonly DependencyProperty FloatDigitsProperty =
            DependencyProperty.Register(nameof(FloatDigits), typeof(int), typeof(NumericUpDown),
                new PropertyMetadata(2));

        /// <summary>
        /// Each instance gets its own command, with its icon loaded from a relative pack URI.
        /// </summary>
        public IconModelCommand IncreaseCommand { get; private set; } = new IconModelCommand()
        {
            Name = "Increase",
            Icon = new System.Windows.Media.Imaging.BitmapImage(
                new Uri("/Client.Base;component/Resources/Images/Black/angle-up-black.png", UriKind.Relative))
        };

        public IconModelCommand DecreaseCommand { get; private set; } = new IconModelCommand()
        {
            Name = "Decrease",
            Icon = new System.Windows.Media.Imaging.BitmapImage(
                new Uri("/Client.Base;component/Resources/Images/Black/angle-down-black.png", UriKind.Relative))
        };

        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown),
                new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public NumericUpDown()
        {
            IncreaseCommand.Executed += IncreaseCommand_Executed;
            DecreaseCommand.Executed += DecreaseCommand_Executed;
        }

        /// <summary>
        /// Stored handlers are attached to NumericTextBox in OnApplyTemplate, once per template
        /// application.
        /// </summary>
        private readonly List<TextChangedEventHandler> _textChangedMethods = new List<TextChangedEventHandler>();

        public void AddTextChanged(TextChangedEventHandler method)
        {
            // Nothing is attached here; a handler added after the template was applied takes
            // effect only if a template is applied again.
            _textChangedMethods.Add(method);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            NumericTextBox = GetTemplateChild("NumericTextBox") as TextBox;

            if (NumericTextBox == null)
                return;

            foreach (var method in _textChangedMethods)
            {
                NumericTextBox.TextChanged += method;
            }

            // Example: IsInt false with FloatDigits 2 gives "F2", so 3.14159 shows as "3.14";
            // IsInt true gives "F0".
            var format = IsInt ? "F0" : $"F{FloatDigits}";

            // A Value within 0.001 of zero is treated as unset, and Value is set to Minimum
            // instead.
            if (Math.Abs(Value) < 0.001)
                Value = Minimum;
            // Text is set once directly before the binding replaces it as the source of the box's
            // content.
            NumericTextBox.Text = Value.ToString(format);

            var b = new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(NumericUpDown.Value)),
                Mode = BindingMode.TwoWay,
                ConverterCulture = CultureInfo.CurrentCulture
            };
            // Only decimal mode formats through the binding; in integer mode the bound text uses
            // the default double formatting.
            if (!IsInt)
            {
                b.StringFormat = format;
            }

            // MaxLength comes from the digit count of Maximum's integer part. Example: Maximum
            // 1000 gives "1000", length 4, and decimal mode adds 3 for a point and two decimals,
            // giving 7.
            if (Maximum > 0)
            {
                string max = $"{(int)Maximum}";
                NumericTextBox.MaxLength = max.Length;

                if (!IsInt)
                {
                    NumericTextBox.MaxLength += 3;
                }
            }

            NumericTextBox.SetBinding(TextBox.TextProperty, b);
            // The clamping and filtering handlers are attached after the initial text and binding
            // are in place.
            NumericTextBox.TextChanged += NumericTextBox_TextChanged;
            NumericTextBox.PreviewTextInput += NumericTextBoxOnPreviewTextInput;
        }

        private void DecreaseCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                var val = Convert.ToDouble(NumericTextBox.Text);

                // Decreasing is allowed only for values in (Minimum, Maximum]. Example: Minimum 1,
                // Increment 1 and text "5" give 4, while "1" does nothing.
                if (!(val > Minimum && val <= Maximum))
                    return;

                var format = IsInt ? "F0" : $"F{FloatDigits}";

                Value = (val - Increment);
                // Writing Text raises NumericTextBox_TextChanged, which clamps the result.
                // Example: with Increment 2, text "2" gives 0, and that handler then sets Value
                // back to Minimum.
                NumericTextBox.Text = Value.ToString(format);
            }
            catch
            {
                Value = Minimum;
            }
        }

        private void IncreaseCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                var val = Convert.ToDouble(NumericTextBox.Text);

                // Increasing is allowed only for values in [Minimum, Maximum); a result past
                // Maximum is clamped by the TextChanged handler when the text is written.
                if (!(val >= Minimum && val < Maximum))
                    return;

                var format = IsInt ? "F0" : $"F{FloatDigits}";

                Value = (val + Increment);
                NumericTextBox.Text = Value.ToString(format);
            }
            catch
            {
                Value = Minimum;
            }
        }

        private void NumericTextBoxOnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // e.Text holds only the newly typed characters, not the whole box content, so the
            // patterns check each input piece on its own.
            var text = e.Text;

            if (IsInt)
            {
                if (IntRegex.IsMatch(text))
                {
                    // Marking the event handled stops the characters from reaching the text box.
                    e.Handled = true;
                }
            }
            else
            {
                if (DoubleRegex.IsMatch(text))
                {
                    e.Handled = true;
                }
            }
        }

        private void NumericTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text resets Value to Minimum, so clearing the box snaps it back to the lower
            // bound.
            if (!string.IsNullOrEmpty(NumericTextBox.Text))
            {
                try
                {
                    var val = Convert.ToDouble(NumericTextBox.Text);

                    // Out-of-range input is clamped. Example: with the range 1 to 1000, typing
                    // "1500" sets Value to 1000, and the two-way binding then writes that back
                    // into the box.
                    if (val < Minimum)
                    {
                        Value = Minimum;
                    }
                    else if (val > Maximum)
                    {
                        Value = Maximum;
                    }
                    else if (val >= Minimum && val <= Maximum)
                    {
                        Value = val;
                    }
                }
                catch
                {
                    Value = Minimum;
                }
            }
            else
            {
                Value = Minimum;
            }
        }

        public double Increment
        {
            get => (double)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool IsInt
        {
            get => (bool)GetValue(IsIntProperty);
            set => SetValue(IsIntProperty, value);
        }

        public int FloatDigits
        {
            get => (int)GetValue(FloatDigitsProperty);
            set => SetValue(FloatDigitsProperty, value);
        }
    }
}
