using System.Windows;
using System.Windows.Input;

namespace RenveBex.Controls
{
    /// <summary>
    /// Runs a command with the element as argument once the element is loaded; the editor view passes
    /// the PelterelTextControl to its view model's LoadedCommand this way.
    /// </summary>
    public static class LoadedCommandBehavior
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
            "Command", typeof(ICommand), typeof(LoadedCommandBehavior), new PropertyMetadata(OnCommandChanged));

        public static ICommand GetCommand(DependencyObject element) => (ICommand)element.GetValue(CommandProperty);

        public static void SetCommand(DependencyObject element, ICommand value) => element.SetValue(CommandProperty, value);

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element && e.OldValue == null)
                element.Loaded += (sender, args) => GetCommand(element)?.Execute(element);
        }
    }
}
