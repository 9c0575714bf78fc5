/*
 * Marks every command in the inherited Commands set as attached, with no exclusions, from either
 * constructor.
 */
using System.Collections.Generic;
using CustomElements.Commands;
using CustomTxTextControl;
using CustomTxTextControl.CommandSets.AbstractLayer;

namespace SolnoVel.CommandSets;

public class PermissionsTxTextCommandSet : TxTextCommandSet
{
    public PermissionsTxTextCommandSet()
    {
        InitializeCommands();
    }

    public PermissionsTxTextCommandSet(IDictionary<TxTextControlActions, AttachedModelCommand> commands) : base(commands)
    {
        InitializeCommands();
    }

    private void InitializeCommands()
    {
        // Only each command's IsAttached flag changes; the set itself is neither filtered nor
        // altered.
        foreach (var command in Commands)
        {
            // set attached property
            command.Value.IsAttached = true;
        }
    }
}
