namespace RenveBex.Controls.AbstractLayer
{
    using CustomElements.Commands;
    using CustomElements.Validation.Management;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Base for dialogs whose Save command is enabled only while no validation error is recorded in
    /// this instance's own validation group. Dispose must be called to unsubscribe from the static
    /// ValidationManager event.
    /// </summary>
    public abstract class AbstractDialogControl : UserControl, IValidationGroupContainer, IDisposable
    {
        public ModelCommand CloseDialogCommand { get; }

        // <summary>
        // Gets or sets the property that displays the error.
        // </summary>
        public string ErrorInfo
        {
            get => (string)GetValue(ErrorInfoProperty);
            set => SetValue(ErrorInfoProperty, value);
        }

        public static readonly DependencyProperty ErrorInfoProperty =
            DependencyProperty.Register(nameof(ErrorInfo), typeof(string), typeof(AbstractDialogControl), null);

        // <summary>
        // Gets or sets the property that indicates if there were any errors.
        // </summary>
        public bool NoErrors
        {
            get => (bool)GetValue(NoErrorsProperty);
            set => SetValue(NoErrorsProperty, value);
        }

        public static readonly DependencyProperty NoErrorsProperty =
            DependencyProperty.Register(nameof(NoErrors), typeof(bool), typeof(AbstractDialogControl), new PropertyMetadata(true));

        // <summary>
        // Gets or sets the property that indicates the title of the control when dispaying as dialog.
        // </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(AbstractDialogControl));

        // <summary>
        // Gets or sets the property that indicates dialog result.
        // </summary>
        public bool DialogResult
        {
            get => (bool)GetValue(DialogResultProperty);
            set => SetValue(DialogResultProperty, value);
        }

        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register(nameof(DialogResult), typeof(bool), typeof(AbstractDialogControl));

        public string ValidationGroup { get; private set; }

        public bool CloseAfter { get; }

        /// <summary>
        /// Its name and handlers are not wired here. Unlike SaveCommand and DiscardCommand, a
        /// derived class may replace it.
        /// </summary>
        public NamedModelCommand ContinueEditingCommand { get; private set; } = new NamedModelCommand() { Name = "Keep editing" };

        public NamedModelCommand SaveCommand { get; } = new NamedModelCommand() { Name = "Save" };
        public NamedModelCommand DiscardCommand { get; } = new NamedModelCommand() { Name = "Discard" };

        /// <summary>
        /// This counter is shared by all dialog types and never reset. The three-digit format only
        /// pads, so the 1000th instance shows as "[1000]".
        /// </summary>
        private static int instanceNumber = 0;

        protected AbstractDialogControl(ModelCommand closeDialogCommand, bool closeAfter)
        {
            instanceNumber++;
            // The group name keeps validation of two open dialogs of the same type apart, e.g.
            // "SomeDialog [007]" for the seventh instance created.
            ValidationGroup = $"{GetType().Name} [{instanceNumber:000}]";

            // Define the method that turns IsEnabled to False while one validation has an error, and enable when all
            // validations are vaild
            ValidationManager.ValidationChanged += ValidationManager_ValidationChanged;

            // Initializes the Close command
            CloseDialogCommand = closeDialogCommand;
            CloseAfter = closeAfter;

            // These subscriptions are never removed in Dispose. They reference only this
            // instance's own commands.
            SaveCommand.Executed += SaveCommandHandler;
            DiscardCommand.Executed += DiscardCommandHandler;

            // Initialize binding for the Save command.
            BindingOperations.SetBinding(SaveCommand, ModelCommand.IsEnabledProperty, new Binding(nameof(NoErrors)) { Source = this });
        }

        // <summary>
        // Updates the data based on the current global Search and State.
        // </summary>
        // <param name="search">The search information.</param>
        protected async Task Refresh(object search = null)
        {
            // Busy is set before the refresh starts and is always reset to idle afterwards, even
            // when an error is shown.
            State = DialogState.busy;

            var task = OnRefresh(search);

            await task;
            if (task.Result != null)
            {
                // An InvalidOperationException thrown from a method named "Open" is not shown to
                // the user. Every other returned exception is shown.
                if (!(task.Result is InvalidOperationException && task.Result.TargetSite?.Name == "Open"))
                {
                    TextEditorPlus.Common.ShowError(task.Result.Message, "Retrieving Data Error");
                }
            }

            State = DialogState.idle;
        }

        // <summary>
        // Dispose overriden to remove handlers.
        // </summary>
        public void Dispose()
        {
            // Without this, the static event keeps the dialog alive and goes on updating ErrorInfo
            // and NoErrors after it is closed.
            ValidationManager.ValidationChanged -= ValidationManager_ValidationChanged;
        }

        // <summary>
        // Attempts to save the data.
        // </summary>
        // <param name="sender">The sender.</param>
        // <param name="e">The event data.</param>
        protected virtual void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            // Validation is forced first, because fields the user never touched may not have
            // raised ValidationChanged yet.
            ValidationManager.ValidateAll(ValidationGroup);
            if (!NoErrors)
            {
                // No point continuing
                return;
            }
            // The state is captured before switching to busy, so a failed save can restore it and
            // OnSave can tell what it was.
            var currentState = State;

            State = DialogState.busy;

            try
            {
                OnSave(e.Argument, currentState);
                State = DialogState.idle;
            }
            catch (Exception ex)
            {
                // On failure the dialog returns to its prior state rather than idle, and the
                // exception is shown, not rethrown.
                State = currentState;
                TextEditorPlus.Common.ShowError(ex.Message);

                return;
            }

        }

        // <summary>
        // Attempts to discard the data.
        // </summary>
        // <param name="sender">The sender.</param>
        // <param name="e">The event data.</param>
        protected virtual void DiscardCommandHandler(object sender, DoWorkEventArgs e)
        {
            OnDiscard(e.Argument);
        }

        // <summary>
        // Refresh the data asynchronously for the grid in this tab and fires the event that signals the refresh process has finished.
        // <param name="search">The search data.</param>
        // <returns>An exception when there's an error occured while refreshing; otherwise null.</returns>
        // </summary>
        protected virtual async Task<Exception> OnRefresh(object search)
        {
            // The default has no work to do and always returns null. Overrides report failure by
            // returning the exception, not by throwing it.
            Exception exception = null;
            var doWork = new Task(() =>
            {
            });
            doWork.Start();

            await doWork;

            return exception;
        }

        // <summary>
        // When overriden, indicates the action to take when the Save command is executed.
        // </summary>
        // <param name="commandParameter">The command parameter needed to execute the command from the XAML.</param>
        // <param name="currentState">The state the dialog ws in before attemptiong the save.</param>
        protected virtual void OnSave(object commandParameter, DialogState currentState)
        {
        }

        // <summary>
        // When overriden, indicates the action to take when the Discard command is executed.
        // </summary>
        // <param name="commandParameter">The command parameter needed to execute the command from the XAML.</param>
        protected virtual void OnDiscard(object commandParameter)
        {
        }

        // <summary>
        // Handles the validation changed event.
        // </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        protected virtual void ValidationManager_ValidationChanged(object sender, EventArgs e)
        {
            // Check if the control rasing the event is the right one
            var validationBehavior = sender as IValidationBehavior;
            // Only IValidationBehavior senders are handled. Any other sender is ignored.
            if (validationBehavior == null)
            {
                return;
            }

            // Check if the control rasing the validation change is in this scope
            if (ValidationGroup != null && ValidationGroup != validationBehavior.Group)
            {
                return;
            }

            var siblingErrors = ValidationManager.GetSiblingErrors(validationBehavior);
            var messages = ValidationManager.GetAllErrors(ValidationGroup).ToArray();

            // When the sender has become valid, the message falls back to a sibling's error, then
            // to any error in the group, or null if none remain.
            ErrorInfo = validationBehavior.IsValid
                ? (siblingErrors.LastOrDefault() ?? messages.LastOrDefault())
                : validationBehavior.ErrorMessage;

            // NoErrors depends on the whole group, not only on the sender.
            NoErrors = !messages.Any();
        }

        // <summary>
        // Gets or sets the property that indicates the state of the dialog control.
        // </summary>
        public DialogState State
        {
            get => (DialogState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register(nameof(State), typeof(DialogState), typeof(AbstractDialogControl), new PropertyMetadata(DialogState.idle));

        // <summary>
        // The states the dialog can be in.
        // </summary>
        public enum DialogState
        {
            idle,
            busy
        }
    }
}
