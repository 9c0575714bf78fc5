/*
 * Declares the icon, button-set and result values that describe a message-box dialog and its
 * answer, each numbered from zero in declaration order.
 */
namespace CustomTxTextControl.TxControl.FileHandling
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Question,
        Exclamation,
        Information,
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }

    public enum DialogResult
    {
        OK,
        Cancel,
        Yes,
        No,
    }
}
