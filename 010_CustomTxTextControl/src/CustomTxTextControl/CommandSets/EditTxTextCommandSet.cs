/*
 * Derives a command set that attaches every command in the inherited Commands dictionary except
 * five user, access, protection, permission and editable-region actions; both constructors run the
 * same setup after the base constructor.
 */
using CustomTxTextControl.CommandSets.AbstractLayer;
using System.Collections.Generic;
using System.Linq;

namespace CustomTxTextControl.CommandSets
{
    public class EditTxTextCommandSet : TxTextCommandSet
    {
        public EditTxTextCommandSet()
        {
            InitializeCommands();
        }

        public EditTxTextCommandSet(IDictionary<TxTextControlActions, CustomElements.Commands.AttachedModelCommand> commands)
            : base(commands)
        {
            InitializeCommands();
        }

        public void InitializeCommands()
        {
            // Excluded commands are not detached here; they keep whatever IsAttached value they
            // already had.
            var excludedActions = new List<TxTextControlActions>{
                TxTextControlActions.userManagement,
                TxTextControlActions.userAccess,
                TxTextControlActions.protectDocument,
                TxTextControlActions.permissions,
                TxTextControlActions.insertEditableRegion,
            };

            // Any key found in the exclusion list is skipped, and an empty Commands dictionary
            // leaves nothing to change.
            Commands
                .Where(item =>
                    excludedActions.All(action => action != item.Key))
                .ToList()
                .ForEach(command =>
                {
                    command.Value.IsAttached = true;
                });
        }
    }
}
