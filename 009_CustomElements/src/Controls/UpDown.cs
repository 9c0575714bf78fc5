/*
 * A range control that inherits Minimum, Maximum and Value handling from RangeBase. It adds
 * styling values for its text alignment and for the horizontal and vertical scale of its buttons.
 * Overriding the default style key makes WPF apply the theme style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CustomElements.Controls
{
    public class UpDown : RangeBase
    {
        public static readonly DependencyProperty TextAlignmentProperty;
        public static readonly DependencyProperty ButtonsScaleXProperty;
        public static readonly DependencyProperty ButtonsScaleYProperty;

        static UpDown()
        {
            TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment)
                , typeof(UpDown), default);
            // These are registered without metadata, so both scales default to 0.0 and
            // TextAlignment defaults to Left until a style or a caller sets them.
            ButtonsScaleXProperty = DependencyProperty.Register("ButtonsScaleX", typeof(double)
                , typeof(UpDown), default);
            ButtonsScaleYProperty = DependencyProperty.Register("ButtonsScaleY", typeof(double)
                , typeof(UpDown), default);
            
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UpDown),
                new FrameworkPropertyMetadata(typeof(UpDown)));
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public double ButtonsScaleX
        {
            get => (double)GetValue(ButtonsScaleXProperty);
            set => SetValue(ButtonsScaleXProperty, value);
        }

        public double ButtonsScaleY
        {
            get => (double)GetValue(ButtonsScaleYProperty);
            set => SetValue(ButtonsScaleYProperty, value);
        }
    }
}
