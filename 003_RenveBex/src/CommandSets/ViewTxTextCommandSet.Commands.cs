/*
 * Holds the command setup of this partial command set: which menus and bars it shows and which
 * text control actions it attaches.
 */
namespace RenveBex.CommandSets
{
    using System.Windows;
    using CustomTxTextControl;

    public partial class ViewTxTextCommandSet
    {
        /// <summary>
        /// Read-only profile: the editing menus and the button bar are hidden and only the viewing commands
        /// are attached.
        /// </summary>
        private void InitializeCommands()
        {
            EditMenuVisibility = Visibility.Collapsed;
            InsertMenuVisibility = Visibility.Collapsed;
            ProofingMenuVisibility = Visibility.Collapsed;
            FormatMenuVisibility = Visibility.Collapsed;
            TableMenuVisibility = Visibility.Collapsed;
            SelectObjectsToggleButtonVisibility = Visibility.Collapsed;
            // Only visibility changes here; the matching properties must already exist on the
            // command set.
            ButtonBarVisibility = Visibility.Collapsed;

            // These seven actions cover opening, printing, the toolbar, status bar and both
            // rulers, and zoom; no editing action is among them.
            SetAttachedCommands(true, new[]
            {
                TxTextControlActions.openFile,
                TxTextControlActions.print,
                TxTextControlActions.toolbar,
                TxTextControlActions.statusBar,
                TxTextControlActions.horizontalRuler,
                TxTextControlActions.verticalRuler,
                TxTextControlActions.zoom,
            });
        }
    }
}
