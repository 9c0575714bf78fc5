/*
 * Derives a command set with no exclusions: setup marks every command in the inherited Commands
 * dictionary as attached, whichever constructor is used.
 */
using CustomTxTextControl.CommandSets.AbstractLayer;
using System.Collections.Generic;

namespace CustomTxTextControl.CommandSets
{
    public class PermissionsTxTextCommandSet : TxTextCommandSet
    {
        public PermissionsTxTextCommandSet()
        {
            InitializeCommands();
        }

        public PermissionsTxTextCommandSet(IDictionary<TxTextControlActions, CustomElements.Commands.AttachedModelCommand> commands)
            : base(commands)
        {
            InitializeCommands();
        }

        public void InitializeCommands()
        {
            // Entries are only flagged true, never removed, and an empty dictionary makes this
            // loop do nothing.
            foreach (var command in Commands)
            {
                command.Value.IsAttached = true;
            }
        }
    }
}
