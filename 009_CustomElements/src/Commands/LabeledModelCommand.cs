/*
 * Adds a Label to the named command as a dependency property typed object, so it can hold text or
 * other content; it stays null until set.
 */
using System.Windows;

namespace CustomElements.Commands
{
    public class LabeledModelCommand : NamedModelCommand
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(LabeledModelCommand));
        public object Label
        {
            get => GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }
}
