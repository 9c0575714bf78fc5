/*
 * Derives a view-only command set: setup collapses the edit, insert, proofing, format and table
 * menus, the select-objects toggle and the button bar, then attaches a short list of viewing
 * actions such as opening, printing, rulers and zoom.
 */
using CustomTxTextControl.CommandSets.AbstractLayer;
using System.Collections.Generic;
using System.Windows;

namespace CustomTxTextControl.CommandSets
{
    public class ViewTxTextCommandSet : TxTextCommandSet
    {
        public ViewTxTextCommandSet()
        {
            InitializeCommands();
        }

        public ViewTxTextCommandSet(IDictionary<TxTextControlActions, CustomElements.Commands.AttachedModelCommand> commands)
            : base(commands)
        {
            InitializeCommands();
        }

        public void InitializeCommands()
        {
            // Visibility.Collapsed hides each element and also frees its layout space, unlike
            // Visibility.Hidden.
            EditMenuVisibility = Visibility.Collapsed;
            InsertMenuVisibility = Visibility.Collapsed;
            ProofingMenuVisibility = Visibility.Collapsed;
            FormatMenuVisibility = Visibility.Collapsed;
            TableMenuVisibility = Visibility.Collapsed;
            SelectObjectsToggleButtonVisibility = Visibility.Collapsed;
            ButtonBarVisibility = Visibility.Collapsed;

            // Only the seven listed actions are passed with isAttached true; how other commands
            // are treated is left to the base SetAttachedCommands.
            SetAttachedCommands(
                isAttached: true,
                actions: new TxTextControlActions[] {
                    TxTextControlActions.openFile,
                    TxTextControlActions.print,
                    TxTextControlActions.toolbar,
                    TxTextControlActions.statusBar,
                    TxTextControlActions.horizontalRuler,
                    TxTextControlActions.verticalRuler,
                    TxTextControlActions.zoom,
                }
            );
        }
    }
}
