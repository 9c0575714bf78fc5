/*
 * Adds an icon and a show-or-hide flag to the labeled command, both as plain dependency properties
 * with no change callbacks.
 */
using System.Windows;

namespace CustomElements.Commands
{
    public class IconModelCommand : LabeledModelCommand
    {
        /// <summary>
        /// Typed as object, so it can hold any content a view can present; it has no metadata
        /// default and starts null.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(IconModelCommand));
        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>Whether a view shows the command's control at all (bound to its Visibility).</summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(IconModelCommand), new PropertyMetadata(true));
        /// <summary>
        /// Defaults to true, so a command shows unless a caller turns it off.
        /// </summary>
        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }
    }
}
