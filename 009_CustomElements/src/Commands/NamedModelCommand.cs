using System.Windows;

namespace CustomElements.Commands
{
    /// <summary>
    /// Command with a display name, e.g. new NamedModelCommand { Name = "Save" }.
    /// </summary>
    public class NamedModelCommand : ModelCommand
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(NamedModelCommand));
        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }
    }
}
