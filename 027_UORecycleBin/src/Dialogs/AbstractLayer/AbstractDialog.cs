/*
 * Base window for dialogs that ties together a per-instance validation group, a database context
 * and Save/Discard commands. The constructor names the validation group, subscribes to the static
 * ValidationManager.ValidationChanged event and binds SaveCommand's enabled state to NoErrors. The
 * change handler recomputes NoErrors from every error in the group. Setting SearchObject runs
 * OnSearch, which calls Refresh: the dialog goes busy, swaps in a fresh context, awaits the
 * overridable OnRefresh and reports any exception it returns. Subclasses fill in OnRefresh, OnSave
 * and OnDiscard, and closing the window disposes the dialog, which unsubscribes and disposes the
 * context.
 */
namespace UO_Recycle_Bin.Dialogs.AbstractLayer
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using CustomElements.Commands;
    using CustomElements.Validation.Management;
    using DbContext;
    using Resources;

    /// <summary>
    /// Base class for dialog window
    /// </summary>
    public abstract class AbstractDialog : Window, IValidationGroupContainer, IDisposable
    {
        /// <summary>
        /// Busy while a refresh or save runs, idle otherwise; a new dialog starts idle.
        /// </summary>
        public enum DialogState
        {
            idle,
            busy
        }

        /// <summary>
        /// Shared by all dialog types and only ever incremented, so each new dialog gets a distinct
        /// number in its validation group name.
        /// </summary>
        private static int _instanceNumber;

        public static readonly DependencyProperty ErrorInfoProperty = DependencyProperty.Register("ErrorInfo", typeof(string), typeof(AbstractDialog));

        public static readonly DependencyProperty NoErrorsProperty = DependencyProperty.Register("NoErrors", typeof(bool), typeof(AbstractDialog), new PropertyMetadata(true));

        public static readonly DependencyProperty SearchObjectProperty = DependencyProperty.Register("SearchObject", typeof(object), typeof(AbstractDialog),
            new PropertyMetadata((d, e) => { (d as AbstractDialog)?.OnSearch(e); }));

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(DialogState), typeof(AbstractDialog), new PropertyMetadata(DialogState.idle));

        public string ValidationGroup { get; }

        public UniversalCPRContext DbContext { get; private set; } = new UniversalCPRContext();

        public NamedModelCommand ContinueEditingCommand { get; } = new NamedModelCommand { Name = "Keep editing" };

        public string ErrorInfo { get => (string)GetValue(ErrorInfoProperty); set => SetValue(ErrorInfoProperty, value); }

        /// <summary>
        /// Set automatically by validation manager on <see cref="ValidationManager.ValidationChanged"/>
        /// </summary>
        public bool NoErrors { get => (bool)GetValue(NoErrorsProperty); set => SetValue(NoErrorsProperty, value); }

        public object SearchObject { get => GetValue(SearchObjectProperty); set => SetValue(SearchObjectProperty, value); }

        public NamedModelCommand SaveCommand { get; } = new NamedModelCommand { Name = "Save" };

        public DialogState State
        {
            get => (DialogState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public NamedModelCommand DiscardCommand { get; } = new NamedModelCommand { Name = "Discard" };

        protected AbstractDialog()
        {
            _instanceNumber++;
            // E.g. if the third dialog created in the process is a LoginDialog, its group is
            // "LoginDialog [003]"; the 000 format pads to three digits and simply widens past 999.
            ValidationGroup = $@"{GetType().Name} [{_instanceNumber:000}]";

            ValidationManager.ValidationChanged += ValidationManager_ValidationChanged;
            SaveCommand.Executed += SaveCommandHandler;
            DiscardCommand.Executed += DiscardCommandHandler;
            
            // Save stays disabled while NoErrors is false, that is, while any validation error
            // exists in this dialog's group.
            BindingOperations.SetBinding(SaveCommand, ModelCommand.IsEnabledProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("NoErrors")
            });
        }

        private async Task Refresh(object search = null)
        {
            State = DialogState.busy;

            ResetDbContext();

            var task = OnRefresh(search);
            await task;

            // OnRefresh reports failure by returning the exception rather than throwing it; null
            // means success.
            if (task.Result != null)
            {
                // An InvalidOperationException whose throwing method is named Open is passed over
                // silently; any other exception is shown with up to five inner messages.
                if (!(task.Result is InvalidOperationException && task.Result.TargetSite?.Name == "Open"))
                {
                    CommonData.ErrorMessage(task.Result, "Retrieving Data Error", 5);
                }
            }

            State = DialogState.idle;
        }

        public void Dispose()
        {
            // ValidationChanged is static, so until this runs the manager's event keeps a
            // reference to this dialog and keeps calling its handler.
            ValidationManager.ValidationChanged -= ValidationManager_ValidationChanged;
            DbContext.Dispose();
        }

        protected virtual void ResetDbContext()
        {
            // The old context is handed to DisposeAfterOperation and replaced, so each refresh
            // queries through a new context.
            DbContext.DisposeAfterOperation();
            DbContext = new UniversalCPRContext();
        }

        #region Overrided of Window

        /// <inheritdoc />
        protected override void OnClosed(EventArgs e)
        {
            Dispose();
            base.OnClosed(e);
        }
        #endregion

        protected virtual void SaveCommandHandler(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Every behavior in the group is validated before NoErrors is read; if any error
            // remains, the save is dropped and State is left untouched.
            ValidationManager.ValidateAll(ValidationGroup);

            if (!NoErrors)
            {
                return;
            }

            // The state from before going busy is passed to OnSave and restored if OnSave throws;
            // on success the dialog always ends idle.
            var currentState = State;
            State = DialogState.busy;

            try
            {
                OnSave(e.Argument, currentState);
                State = DialogState.idle;
            }
            catch (Exception ex)
            {
                State = currentState;
                CommonData.ErrorMessage(ex, 5);
            }
        }

        protected virtual void DiscardCommandHandler(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            OnDiscard(e.Argument);
        }

        /// <summary>
        /// The default only awaits an empty task and returns null, so a dialog that does not
        /// override it refreshes without error.
        /// </summary>
        protected virtual async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            var refreshTask = new Task(() => { });
            refreshTask.Start();
            await refreshTask;

            return exception;
        }

        protected virtual void OnSave(object commandParameter, DialogState currentState) { }

        protected virtual void OnDiscard(object commandParameter) { }

        protected virtual void OnSearch(DependencyPropertyChangedEventArgs e)
        {
            SearchObject = e.NewValue;
            Refresh(SearchObject);
        }

        protected virtual void ValidationManager_ValidationChanged(object sender, EventArgs e)
        {
            // Only changes from validation behaviors in this dialog's own group are handled.
            if (!(sender is IValidationBehavior changedValidationBehavior))
            {
                return;
            }

            if (ValidationGroup != null && ValidationGroup != changedValidationBehavior.Group)
            {
                return;
            }

            //Sibling errors like 'EditBox'
            var siblingErrors = ValidationManager.GetSiblingErrors(changedValidationBehavior);

            var allErrors = ValidationManager.GetAllErrors(ValidationGroup).ToArray();

            // If the changed field is invalid, its own error is shown; otherwise the last sibling
            // error is shown, then the last error anywhere in the group, or null when there are
            // none.
            ErrorInfo = !changedValidationBehavior.IsValid
                    ? changedValidationBehavior.ErrorMessage
                    : siblingErrors.LastOrDefault() ?? allErrors.LastOrDefault();

            // True only when the group has no errors at all, which through the constructor's
            // binding enables Save.
            NoErrors = !allErrors.Any();
        }
    }
}
