/*
 * Adds to the save, discard and validation handling of AbstractDialog a text control manager fixed
 * at construction.
 */
using CustomTxTextControl;

namespace SolnoVel.Dialogs.AbstractLayer;

public abstract class PelterelTextControlDialog : AbstractDialog
{
    #region Properties and Protected Fields

    public ITextControlManager TextControlManager { get; }

    #endregion

    protected PelterelTextControlDialog(ITextControlManager textControlManager)
    {
        TextControlManager = textControlManager;
    }
}
