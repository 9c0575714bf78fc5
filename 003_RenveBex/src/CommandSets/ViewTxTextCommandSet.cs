/*
 * Provides a command set whose two constructors, the default one and one that passes a command
 * dictionary to the base, both call InitializeCommands after the base constructor runs.
 */
namespace RenveBex.CommandSets
{
    using CustomElements.Commands;
    using System.Collections.Generic;

    public partial class ViewTxTextCommandSet : CustomTxTextControl.CommandSets.AbstractLayer.TxTextCommandSet
    {
        public ViewTxTextCommandSet()
        {
            InitializeCommands();
        }

        public ViewTxTextCommandSet(IDictionary<CustomTxTextControl.TxTextControlActions, AttachedModelCommand> commands)
            : base(commands)
        {
            InitializeCommands();
        }
    }
}
