// Stand-in for Emoji.Wpf (RichTextBox): a plain WPF rich text box whose plain text is the bindable Text.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Emoji.Wpf
{
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(RichTextBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((RichTextBox)o).ToDocument()));

        private bool _updating;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private TextRange Range => new TextRange(Document.ContentStart, Document.ContentEnd);

        private void ToDocument()
        {
            if (_updating) return;
            _updating = true;
            Range.Text = Text ?? string.Empty;
            _updating = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!_updating)
            {
                _updating = true;
                // A FlowDocument always ends its text with a paragraph break.
                Text = Range.Text.TrimEnd('\r', '\n');
                _updating = false;
            }
            base.OnTextChanged(e);
        }
    }
}
