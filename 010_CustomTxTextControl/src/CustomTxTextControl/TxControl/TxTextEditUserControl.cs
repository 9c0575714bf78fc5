using System.Windows.Controls;
using TX_Text_Control_Words.FileHandling;
using TXTextControl.WPF;

namespace CustomTxTextControl.TxControl
{
    /// <summary>
    /// A bare editor for one text value (no menu): the TextControl and its FileHandler. Behaviors bind its
    /// document (SetHtmlTextBehavior) and validate it (TxTextControlRequiredBehavior).
    /// </summary>
    public class TxTextEditUserControl : UserControl
    {
        public TxTextEditUserControl()
        {
            TextEditControlElement = new TextControl();
            FileHandler = new FileHandler(TextEditControlElement);
            Content = TextEditControlElement;
        }

        public TextControl TextEditControlElement { get; }

        public FileHandler FileHandler { get; }

        /// <summary>True once a document was loaded into the editor; reset when it is emptied.</summary>
        public bool IsTextLoaded { get; set; }
    }
}
