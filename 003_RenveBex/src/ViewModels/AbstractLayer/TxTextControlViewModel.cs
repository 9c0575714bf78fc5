/*
 * Base view model that holds the text control handed over by LoadedCommand and exposes save, print
 * and dirty-state operations on it. Until the control arrives, every operation reports nothing
 * done: IsDocumentDirty is false, and SaveChanges and Print return false. Subclasses override
 * OnTextControlLoaded to configure the control once it is set.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using SolnoVel;
using CustomElements.Commands;
using CustomTxTextControl;

namespace RenveBex.ViewModels.AbstractLayer
{
    /// <summary>
    /// Base that tracks the text control passed through LoadedCommand; PelterelControl stays null
    /// until it loads.
    /// </summary>
    public abstract class TxTextControlViewModel : AbstractViewModel
    {
        #region Properties

        public IViewModelManager ViewModelManager { get; private set; }

        protected PelterelTextControl PelterelControl;

        /// <summary>
        /// Reads the file handler's dirty flag through the loaded control, short-circuiting to
        /// false while no control is loaded.
        /// </summary>
        public bool IsDocumentDirty => PelterelControl != null && PelterelControl.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty;

        public ModelCommand LoadedCommand { get; } = new ModelCommand();

        #endregion

        public TxTextControlViewModel(IViewModelManager viewModelManager)
        {
            ViewModelManager = viewModelManager;

            LoadedCommand.Executed += LoadedCommand_Executed;
        }

        /// <summary>
        /// Runs the control's saveFile command with closeAfter as its parameter; true means the
        /// command was issued, not that the save succeeded.
        /// </summary>
        public bool SaveChanges(bool closeAfter)
        {
            if (PelterelControl == null) return false;
            PelterelControl.InnerTextControlStandart.CommandSet[TxTextControlActions.saveFile].Execute(closeAfter);
            return true;
        }

        /// <summary>
        /// Queues the print command on this object's dispatcher at Background priority and returns
        /// true at once, before printing runs.
        /// </summary>
        public bool Print()
        {
            if (PelterelControl == null) return false;
            var printTask = new Task(() =>
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    PelterelControl.InnerTextControlStandart.CommandSet[TxTextControlActions.print].Execute(null);
                }));
            });
            printTask.Start();
            return true;
        }

        protected virtual void OnTextControlLoaded()
        {
        }

        #region EventHandlers

        private void LoadedCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Any argument that is not a PelterelTextControl is ignored and OnTextControlLoaded is
            // not called.
            PelterelControl = e.Argument as PelterelTextControl;
            if (PelterelControl == null) return;
            OnTextControlLoaded();
        }

        #endregion
    }
}
