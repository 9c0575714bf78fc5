/*
 * Base window for editable dialogs that ties each one to its own validation group, to Save,
 * Discard and Keep editing commands, and to an idle/busy state. Each instance builds a distinct
 * group name and listens to the static ValidationManager.ValidationChanged event, which keeps
 * ErrorInfo and NoErrors in step with that group's errors. Save is enabled only while NoErrors is
 * true. Derived dialogs override OnRefresh, OnSave and OnDiscard, and Refresh and the command
 * handlers wrap them with state changes and error display. Closing the window removes the static
 * event handler through Dispose.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using CustomElements.Commands;
using CustomElements.Extensions;
using CustomElements.Validation.Management;
using TextEditorPlus;

namespace RenveBex.Dialogs.AbstractLayer
{
    public abstract class AbstractDialog : Window, IValidationGroupContainer, IDisposable
    {
        public static readonly DependencyProperty ErrorInfoProperty = DependencyProperty.Register(
            "ErrorInfo", typeof(string), typeof(AbstractDialog), null);

        public static readonly DependencyProperty NoErrorsProperty = DependencyProperty.Register(
            "NoErrors", typeof(bool), typeof(AbstractDialog), new PropertyMetadata(true));

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State", typeof(DialogState), typeof(AbstractDialog), new PropertyMetadata(DialogState.idle));

        /// <summary>
        ///     Disambiguator of <see cref="AbstractDialog" /> instance
        /// </summary>
        private static int _instanceNumber;

        protected AbstractDialog()
        {
            this.HideIconTrue();
            _instanceNumber++;
            // _instanceNumber is shared by every dialog and is only ever incremented, so names
            // stay distinct within the process. The "000" format pads to three digits: the seventh
            // dialog gives "DuplicateDialog [007]", and 1234 prints in full.
            this.ValidationGroup = $"{this.GetType().Name} [{_instanceNumber:000}]";
            // The static event holds a reference to this dialog until Dispose removes the handler,
            // which OnClosed does.
            ValidationManager.ValidationChanged += this.ValidationManager_ValidationChanged;
            // The command properties are already created by their initializers when this body
            // runs, so these subscriptions and the binding below find them.
            this.SaveCommand.Executed += this.SaveCommandHandler;
            this.DiscardCommand.Executed += this.DiscardCommandHandler;

            // Binding IsEnabled to NoErrors disables Save while the group holds any error.
            BindingOperations.SetBinding(this.SaveCommand, ModelCommand.IsEnabledProperty,
                new Binding("NoErrors") {Source = this});
        }

        public NamedModelCommand ContinueEditingCommand { get; private set; } = new NamedModelCommand {Name = "Keep editing"};

        public NamedModelCommand SaveCommand { get; private set; } = new NamedModelCommand {Name = "Save"};

        public NamedModelCommand DiscardCommand { get; private set; } = new NamedModelCommand {Name = "Discard"};

        /// <summary>
        /// Dialog ValidationGroup for window instance identification
        /// </summary>
        public string ValidationGroup { get; private set; }

        public string ErrorInfo
        {
            get => (string) this.GetValue(ErrorInfoProperty);
            set => this.SetValue(ErrorInfoProperty, value);
        }

        public bool NoErrors
        {
            get => (bool) this.GetValue(NoErrorsProperty);
            set => this.SetValue(NoErrorsProperty, value);
        }

        public DialogState State
        {
            get => (DialogState) this.GetValue(StateProperty);
            set => this.SetValue(StateProperty, value);
        }

        /// <summary>
        /// Marks the dialog busy while the derived OnRefresh runs, then shows any exception it
        /// returned in an error box. An InvalidOperationException thrown directly by a method named
        /// Open is not shown. State is set back to idle after the check.
        /// </summary>
        protected async Task Refresh(object search = null)
        {
            this.State = DialogState.busy;

            var result = this.OnRefresh(search);
            await result;

            if (result.Result != null)
            {
                // Case suppresion and selecting selected case view attempt
                if (!(result.Result is InvalidOperationException && result.Result.TargetSite?.Name == "Open"))
                    Common.ShowError(result.Result.Message, "Retrieving Data Error");
            }

            this.State = DialogState.idle;
        }


        public void Dispose()
        {
            ValidationManager.ValidationChanged -= this.ValidationManager_ValidationChanged;
        }

        protected override void OnClosed(EventArgs e)
        {
            this.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Validates the whole group first and stops while NoErrors is false. OnSave receives the
        /// state from before busy. Success always ends in idle, while an exception restores that
        /// earlier state and shows its message.
        /// </summary>
        protected virtual void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            ValidationManager.ValidateAll(this.ValidationGroup);
            if (!this.NoErrors)
                return;
            var state = this.State;
            this.State = DialogState.busy;
            try
            {
                this.OnSave(e.Argument, state);
                this.State = DialogState.idle;
            }
            catch (Exception exception)
            {
                this.State = state;
                Common.ShowError(exception.Message);
            }
        }

        protected virtual void DiscardCommandHandler(object sender, DoWorkEventArgs e)
        {
            this.OnDiscard(e.Argument);
        }

        /// <summary>
        /// The default runs an empty task and returns null, meaning no error. Overrides return a
        /// caught exception instead of throwing it, so that Refresh can show it.
        /// </summary>
        protected virtual async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            var task = new Task(() => { });
            task.Start();
            await task;
            return exception;
        }

        protected virtual void OnSave(object commandParameter, DialogState currentState)
        {
        }

        protected virtual void OnDiscard(object commandParameter)
        {
        }

        /// <summary>
        /// Ignores senders that are not validation behaviors and behaviors that belong to another
        /// group. If the changed behavior is valid, ErrorInfo shows its last sibling error, else
        /// the group's last error, else null. If it is invalid, ErrorInfo shows its own message.
        /// Example: a field turns valid with no sibling errors while the group holds "A" and "B",
        /// so ErrorInfo becomes "B" and NoErrors becomes false.
        /// </summary>
        protected virtual void ValidationManager_ValidationChanged(object sender, EventArgs e)
        {
            var behavior = sender as IValidationBehavior;
            if (behavior == null)
                return;

            if (this.ValidationGroup != null && this.ValidationGroup != behavior.Group)
                return;

            var siblingErrors = ValidationManager.GetSiblingErrors(behavior);
            var errors = ValidationManager.GetAllErrors(this.ValidationGroup).ToArray();
            this.ErrorInfo = behavior.IsValid ? siblingErrors.LastOrDefault() ?? errors.LastOrDefault() : behavior.ErrorMessage;
            this.NoErrors = !errors.Any();
        }

        /// <summary>
        /// busy is set while Refresh and Save run, idle otherwise.
        /// </summary>
        public enum DialogState
        {
            idle,
            busy
        }
    }
}
