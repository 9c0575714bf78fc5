/*
 * Marks the commands in the inherited Commands set as attached, except five actions (closing one
 * or all files, showing paragraph marks or hidden text, pasting a table), whose IsAttached flag is
 * left as it was.
 */
using System.Collections.Generic;
using System.Linq;
using CustomElements.Commands;
using CustomTxTextControl;
using CustomTxTextControl.CommandSets.AbstractLayer;

namespace SolnoVel.CommandSets;

public class EditTxTextCommandSet : TxTextCommandSet
{
    public EditTxTextCommandSet()
    {
        InitializeCommands();
    }

    public EditTxTextCommandSet(IDictionary<TxTextControlActions, AttachedModelCommand> commands) : base(commands)
    {
        InitializeCommands();
    }

    private void InitializeCommands()
    {
        var excludedActions = new List<TxTextControlActions> { TxTextControlActions.fileClose, TxTextControlActions.fileCloseAll, TxTextControlActions.setShowParagraphMarks, TxTextControlActions.setShowHiddenText, TxTextControlActions.tablePaste };

        // A command passes this filter only when its key differs from every excluded action, so an
        // empty Commands set changes nothing.
        foreach (var command in Commands.Where(item => excludedActions.All(action => action != item.Key)))
        {
            // set attached property
            command.Value.IsAttached = true;
        }
    }
}
