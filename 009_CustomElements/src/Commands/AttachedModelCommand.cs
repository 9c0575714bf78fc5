/*
 * Extends the named command with a three-state IsAttached flag whose change callback drives
 * Visibility, which has no public setter: null collapses the command, and true or false shows it.
 */
using System.Windows;

namespace CustomElements.Commands
{
    public class AttachedModelCommand : NamedModelCommand
    {
        /// <summary>
        /// Only null versus non-null counts here, so false and true both give Visible.
        /// </summary>
        public static readonly DependencyProperty IsAttachedProperty = DependencyProperty.Register("IsAttached", typeof(bool?), typeof(AttachedModelCommand), new PropertyMetadata((d, e) =>
        {
            (d as AttachedModelCommand).SetValue(VisibilityProperty, (e.NewValue as bool?) is null ? Visibility.Collapsed : Visibility.Visible);
        }));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(AttachedModelCommand), new PropertyMetadata(Visibility.Collapsed));

        public bool? IsAttached
        {
            get => (bool?)GetValue(IsAttachedProperty);
            set => SetValue(IsAttachedProperty, value);
        }

        public Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
        }
    }
}
