// Stand-in for Telerik UI for WPF (FormattingColorPicker): a plain, empty control.
namespace Telerik.Windows.Controls.RichTextBoxUI.ColorPickers
{
    public class FormattingColorPicker : System.Windows.Controls.Control
    {
    }
}
