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

namespace SolnoVel.Dialogs.AbstractLayer;

/// <summary>
/// Abstract layer for all windows that have a save function
/// </summary>
public abstract class AbstractDialog : Window, IValidationGroupContainer, IDisposable
{
    #region Notifying Properties and Protected Fields

    public static readonly DependencyProperty ErrorInfoProperty =
        DependencyProperty.Register("ErrorInfo", typeof(string), typeof(AbstractDialog), null);

    public string ErrorInfo
    {
        get => (string)GetValue(ErrorInfoProperty);
        set => SetValue(ErrorInfoProperty, value);
    }

    public static readonly DependencyProperty NoErrorsProperty =
        DependencyProperty.Register("NoErrors", typeof(bool), typeof(AbstractDialog), new PropertyMetadata(true));

    public bool NoErrors
    {
        get => (bool)GetValue(NoErrorsProperty);
        set => SetValue(NoErrorsProperty, value);
    }

    public static readonly DependencyProperty StateProperty =
        DependencyProperty.Register("State", typeof(DialogState), typeof(AbstractDialog), new PropertyMetadata(DialogState.idle));

    public DialogState State
    {
        get => (DialogState)GetValue(StateProperty);
        set => SetValue(StateProperty, value);
    }

    #endregion

    public enum DialogState
    {
        idle,
        busy
    }

    private static int _instanceNumber = 0;

    public string ValidationGroup { get; private set; }

    public NamedModelCommand ContinueEditingCommand { get; private set; } = new NamedModelCommand { Name = "Keep editing" };
    public NamedModelCommand SaveCommand { get; private set; } = new NamedModelCommand { Name = "Save" };
    public NamedModelCommand DiscardCommand { get; private set; } = new NamedModelCommand { Name = "Discard" };

    /// <summary>
    /// Initializes an instance.
    /// </summary>
    protected AbstractDialog()
    {
        // remove icon
        this.HideIconTrue();

        // set the validation group property
        _instanceNumber++;
        // Each instance gets its own group, for example "LoginDialog [003]", so validation of one
        // dialog never affects another.
        ValidationGroup = string.Format("{0} [{1:000}]", GetType().Name, _instanceNumber);

        // subscribe to validation changed
        ValidationManager.ValidationChanged += ValidationManager_ValidationChanged;

        // subscribe to commands
        SaveCommand.Executed += SaveCommandHandler;
        // ContinueEditingCommand gets no handler here.
        DiscardCommand.Executed += DiscardCommandHandler;

        // bind the save commands' enablity to the valid property
        BindingOperations.SetBinding(SaveCommand, ModelCommand.IsEnabledProperty, new Binding("NoErrors") { Source = this });
    }

    protected async Task Refresh(object? search = null)
    {
        State = DialogState.busy;
        var result = OnRefresh(search);
        await result;
        if (result.Result != null)
        {
            // An InvalidOperationException raised by a method named Open is not shown; every other
            // returned exception is.
            if (!(result.Result is InvalidOperationException) || result.Result.TargetSite?.Name != "Open") // skip invalid operation error from opening db
            {
                Common.ShowError(result.Result.Message, "Retrieving Data Error");
            }
        }

        // State returns to idle only when OnRefresh completes; an exception thrown from it leaves
        // the dialog busy.
        State = DialogState.idle;
    }

    /// <summary>
    /// Releases all resources used by this WPF User Control.
    /// </summary>
    public void Dispose()
    {
        // unsubscribe from value changed
        ValidationManager.ValidationChanged -= ValidationManager_ValidationChanged;
    }

    /// <summary>
    /// The OnClosed override.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        // release resources
        Dispose();

        // call base methode
        base.OnClosed(e);
    }

    #region Protected methods

    /// <summary>
    /// This handler is automatically invoked when the save command is executed. It will start the validation
    /// and calls the abstract OnSave methode.
    /// </summary>
    /// <param name="sender">The sender of this command.</param>
    /// <param name="e">The event arguments.</param>
    protected virtual void SaveCommandHandler(object? sender, DoWorkEventArgs e)
    {
        // Validation runs first so that NoErrors is current before it is checked.
        ValidationManager.ValidateAll(ValidationGroup);
        if (!NoErrors)
            return;

        // The state before saving is kept so a failed save can restore it.
        var currentState = State;
        State = DialogState.busy;
        try
        {
            OnSave(e.Argument, currentState);
            State = DialogState.idle;
        }
        catch (Exception exception)
        {
            // Exceptions from OnSave are shown here instead of propagating to the command.
            State = currentState;
            Common.ShowError(exception.Message);
        }
    }

    /// <summary>
    /// This handler is automatically invoked when the discard command is executed. It calls the abstract
    /// OnDiscard methode and passes the event argument.
    /// </summary>
    /// <param name="sender">The sender of this command</param>
    /// <param name="e">The event arguments.</param>
    protected virtual void DiscardCommandHandler(object? sender, DoWorkEventArgs e)
    {
        OnDiscard(e.Argument);
    }

    /// <summary>
    /// Das Neuladen wird an den Layer in den abgeleiteten Fenstertyp weiter gegeben.
    /// </summary>
    protected virtual async Task<Exception?> OnRefresh(object? search)
    {
        // Derived classes return the exception instead of throwing, so Refresh can decide whether
        // to show it.
        Exception? exception = null;
        Task currentTask = new Task(() =>
        {

        });
        currentTask.Start();
        await currentTask;

        return exception;
    }

    /// <summary>
    /// This is a virtual methode that should be overriden and that handles the save command.
    /// </summary>
    /// <param name="commandParameter">Eventuel parameter of the command.</param>
    /// <param name="currentState">Current state of the dialog.</param>
    protected virtual void OnSave(object commandParameter, DialogState currentState)
    {
        // will be overriden
    }

    /// <summary>
    /// This is a virtual methode that should be overriden and that handles the discard command.
    /// </summary>
    /// <param name="commandParameter">Eventuel parameter of the command.</param>
    protected virtual void OnDiscard(object commandParameter)
    {
        // will be overriden
    }

    protected virtual void ValidationManager_ValidationChanged(object? sender, EventArgs e)
    {
        // Only changes raised by validation behaviors are handled.
        if (sender is not IValidationBehavior validationBehavior)
            return;

        // Changes from other dialogs' groups are ignored because the event is static and shared.
        if (ValidationGroup != null && ValidationGroup != validationBehavior.Group)
            return;

        // get sibling and group errors
        var errors = ValidationManager.GetSiblingErrors(validationBehavior);
        var groupErrors = ValidationManager.GetAllErrors(ValidationGroup).ToArray();

        // if bound object is not valid show error of this missing input
        // if not display sibling errors
        // if no sibling errors show group errors
        // if no group errors show no error
        ErrorInfo = !validationBehavior.IsValid
            ? validationBehavior.ErrorMessage
            : errors.LastOrDefault() ?? groupErrors.LastOrDefault();
        // Save stays disabled while any error remains in this group, through the binding set up in
        // the constructor.
        NoErrors = !groupErrors.Any();
    }

    #endregion
}
