/*
 * Builds a command set that attaches every command except the three permission actions, undo, redo
 * and field insertion, then switches paste off, and both constructors run this step after the base
 * constructor has run.
 */
namespace RenveBex.CommandSets
{
    using System.Collections.Generic;
    using System.Linq;
    using CustomElements.Commands;
    using CustomTxTextControl;
    using TextEditorPlus;

    public class PermissionsTxTextCommandSet : CustomTxTextControl.CommandSets.AbstractLayer.TxTextCommandSet
    {
        public PermissionsTxTextCommandSet()
        {
            InitializeCommands();
        }

        public PermissionsTxTextCommandSet(IDictionary<TxTextControlActions, AttachedModelCommand> commands)
            : base(commands)
        {
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // Skipped actions keep their earlier IsAttached value, because the loop only sets true
            // and paste is the only command set to false.
            var excludedActions = new List<TxTextControlActions>
                                      {
                                          TxTextControlActions.permissions,
                                          TxTextControlActions.linkPermission,
                                          TxTextControlActions.pagePermission,
                                          TxTextControlActions.undo,
                                          TxTextControlActions.redo,
                                          TxTextControlActions.insertFields
                                      };

            // Attach all commands exept undo, redo, paste, document permission, page permission
            foreach (var item in Commands.Where(item => excludedActions.All(action => action != item.Key)))
            {
                // Paste is not in the excluded list, so it is attached here first and then turned
                // off after the loop, which leaves it detached.
                item.Value.IsAttached = true;
            }

            // Exclude paste command
            Commands[TxTextControlActions.paste].IsAttached = false;
        }
    }
}
