/*
 * Declares why user input is being requested: an unknown reason at 0, or a PDF user password.
 */
namespace TX_Text_Control_Words.FileHandling
{
    #region Configuration

    public enum UserInputRequestReason
    {
        Unknown,
        PdfUserPassword
    }

    #endregion
}
