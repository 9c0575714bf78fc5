using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Client.Base.Models;
using Client.Base.Resources;
using CustomElements.Commands;
using CustomElements.Validation.Management;

namespace Client.Base.Dialogs.AbstractLayer
{
    /// <summary>
    /// Base of the dialog windows: own validation group, Save (enabled while there are no errors)
    /// and Discard commands, and an own database context opened on demand.
    /// </summary>
    public abstract class AbstractDialog : Window, IValidationGroupContainer, IDisposable
    {
        /// <summary>
        /// Nested, so dialogs name it as DialogState or AbstractDialog.DialogState.
        /// </summary>
        public enum DialogState { idle, busy }

        private static int _instanceNumber;
        private UniversalCPRContext _dbContext;

        public static readonly DependencyProperty ErrorInfoProperty = DependencyProperty.Register(nameof(ErrorInfo), typeof(string), typeof(AbstractDialog));
        public static readonly DependencyProperty NoErrorsProperty = DependencyProperty.Register(nameof(NoErrors), typeof(bool), typeof(AbstractDialog), new PropertyMetadata(true));
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(nameof(State), typeof(DialogState), typeof(AbstractDialog), new PropertyMetadata(DialogState.idle));

        protected AbstractDialog()
        {
            _instanceNumber++;
            ValidationGroup = $@"{GetType().Name} [{_instanceNumber:000}]";
            ValidationManager.ValidationChanged += ValidationManager_ValidationChanged;
            SaveCommand.Executed += SaveCommandHandler;
            DiscardCommand.Executed += (s, e) => OnDiscard(e.Argument);
            BindingOperations.SetBinding(SaveCommand, ModelCommand.IsEnabledProperty, new Binding(nameof(NoErrors)) { Source = this });
        }

        public string ValidationGroup { get; }

        public UniversalCPRContext DbContext => _dbContext ?? (_dbContext = new UniversalCPRContext());

        /// <summary>
        /// Disposes the context (a load still running stops at its next Disposing check); the next
        /// use opens a new one.
        /// </summary>
        protected void ResetDbContext()
        {
            _dbContext?.Dispose();
            _dbContext = null;
        }

        /// <summary>
        /// Releases the dialog's database context once the caller is done with the dialog.
        /// </summary>
        public void Dispose() => ResetDbContext();

        public NamedModelCommand SaveCommand { get; } = new NamedModelCommand { Name = "Save" };

        public NamedModelCommand DiscardCommand { get; } = new NamedModelCommand { Name = "Discard" };

        public string ErrorInfo { get => (string)GetValue(ErrorInfoProperty); set => SetValue(ErrorInfoProperty, value); }

        public bool NoErrors { get => (bool)GetValue(NoErrorsProperty); set => SetValue(NoErrorsProperty, value); }

        public DialogState State { get => (DialogState)GetValue(StateProperty); set => SetValue(StateProperty, value); }

        protected override void OnClosed(EventArgs e)
        {
            ValidationManager.ValidationChanged -= ValidationManager_ValidationChanged;
            _dbContext?.Dispose();
            base.OnClosed(e);
        }

        private void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            ValidationManager.ValidateAll(ValidationGroup);
            if (!NoErrors)
                return;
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

        /// <summary>
        /// Busy while OnRefresh loads; an error it returns or throws is shown.
        /// </summary>
        protected async Task Refresh(object search = null)
        {
            State = DialogState.busy;
            try
            {
                var exception = await OnRefresh(search);
                if (exception != null)
                    CommonData.ErrorMessage(exception, "Retrieving Data Error");
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, "Refresh Data Error");
            }
            finally
            {
                State = DialogState.idle;
            }
        }

        protected virtual Task<Exception> OnRefresh(object search) => Task.FromResult<Exception>(null);

        protected virtual void OnSave(object commandParameter, DialogState currentState) { }

        protected virtual void OnDiscard(object commandParameter) => Close();

        private void ValidationManager_ValidationChanged(object sender, EventArgs e)
        {
            if (!(sender is IValidationBehavior behavior) || behavior.Group != ValidationGroup)
                return;
            var allErrors = ValidationManager.GetAllErrors(ValidationGroup).ToArray();
            ErrorInfo = !behavior.IsValid ? behavior.ErrorMessage : allErrors.LastOrDefault();
            NoErrors = !allErrors.Any();
        }
    }
}
