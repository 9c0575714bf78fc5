/*
 * Builds a command set in which every command from the base set is marked attached except undo,
 * redo, print, field insertion and hyperlink insertion, and both constructors run this same step
 * after the base constructor has run.
 */
namespace RenveBex.CommandSets
{
    using System.Collections.Generic;
    using System.Linq;
    using CustomElements.Commands;
    using CustomTxTextControl;
    using TextEditorPlus;

    public class EditTxTextCommandSet : CustomTxTextControl.CommandSets.AbstractLayer.TxTextCommandSet
    {
        public EditTxTextCommandSet()
        {
            InitializeCommands();
        }

        public EditTxTextCommandSet(IDictionary<TxTextControlActions, AttachedModelCommand> commands)
            : base(commands)
        {
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // Actions in this list are skipped by the loop, so they keep whatever IsAttached value
            // they already had rather than being set to false.
            var excludedActions = new List<TxTextControlActions>
                                          {
                                              TxTextControlActions.undo,
                                              TxTextControlActions.redo,
                                              TxTextControlActions.print,
                                              TxTextControlActions.insertFields,
                                              TxTextControlActions.insertHyperlink
                                          };

            // Attach all commands exept undo, redo, print, data field and link
            foreach (var item in Commands.Where(item => excludedActions.All(action => action != item.Key)))
            {
                item.Value.IsAttached = true;
            }
        }
    }
}
