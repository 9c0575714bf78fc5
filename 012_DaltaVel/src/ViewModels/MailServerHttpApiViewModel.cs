/*
 * Loads, edits and saves the HTTP API mail settings kept in the first EM_Settings row. The
 * constructor shows a loading template and starts a refresh. OnRefresh reads the row and copies
 * its fields onto the dispatcher thread, then swaps in the template named by ViewTemplate. OnEdit
 * switches to the edit template. OnSave and OnReset both go through SaveSettings, which writes the
 * row, saves it, validates unless resetting, and returns to the idle read-only template.
 */
using System.Windows;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using System;
using System.Linq;
using System.Threading.Tasks;
using Veldenia.Models;
using UniversalCommunications.Notifications;
using UniversalInfrastructure.Communication.EBroadcastProcess;
using DaltaVel.Resources;

namespace DaltaVel.ViewModels;

public class MailServerHttpApiViewModel : AbstractSettingsViewModel
{
    /// <summary>
    /// ViewTemplate holds one of these two names, and ModelTemplate is looked up from it in
    /// TemplatesResourceDictionary, so ModelTemplate must be reloaded after ViewTemplate changes.
    /// </summary>
    private const string HttpViewTemplate = "MailServerHttpApiViewTemplate";
    private const string HttpEditViewTemplate = "MailServerHttpApiEditViewTemplate";

    public static readonly DependencyProperty ApiKeyProperty =
       DependencyProperty.Register("ApiKey", typeof(string), typeof(MailServerHttpApiViewModel));

    public static readonly DependencyProperty IsSendGridApiUsedProperty =
        DependencyProperty.Register("IsSendGridApiUsed", typeof(bool), typeof(MailServerHttpApiViewModel), new PropertyMetadata(false));

    /// <summary>
    /// Built once when the instance is created, so it keeps the machine name and user name from
    /// that moment; it is passed with every SaveChanges call in SaveSettings.
    /// </summary>
    private readonly NotificationCommand _modifyCommand =
       new(MailServerViewModel.ModifierId, MailServerViewModel.NotificationObjectId,
            Environment.MachineName, CommonData.User.UserName,
            CommonData.AppId, NotificationCommand.Actions.notify);


    public MailServerHttpApiViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
    {
        TemplatesResourceDictionary = "Settings/MailServerHttpApiView.xaml";
        ViewTemplate = HttpViewTemplate;
        ResetCommand.Name = "Reset mail server settings";

        // This stays visible until the dispatcher callback in OnRefresh replaces it with the
        // ViewTemplate.
        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");

        Refresh(null);

        InvolveModificationListener();
    }


    /// <summary>
    /// Gets or sets the SendGrid API key.
    /// </summary>
    /// <value>The API key.</value>
    public string ApiKey
    {
        get => (string)GetValue(ApiKeyProperty);
        set => SetValue(ApiKeyProperty, value);
    }

    public bool IsSendGridApiUsed
    {
        get => (bool)GetValue(IsSendGridApiUsedProperty);
        set => SetValue(IsSendGridApiUsedProperty, value);
    }
    protected override async Task<Exception> OnRefresh(object search)
    {
        Exception exception = null;
        // The query runs on the calling thread before the task starts; a missing row becomes a
        // blank EM_Settings, whose null fields end up as empty strings.
        var settings = DbContext.EM_Settings.FirstOrDefault() ?? new EM_Settings();

        var task = new Task(() =>
        {
            try
            {
                // Dependency properties must be set on the dispatcher thread, so the assignments
                // are queued with BeginInvoke; the captured exception covers only errors raised
                // while queueing, not inside the callback.
                Dispatcher.BeginInvoke(new Action<EM_Settings>(argSettings =>
                {
                    FromName = argSettings.FromName ?? string.Empty;
                    // Use ReplyToForSendGridApi if set, otherwise fall back to ReplyTo
                    ReplyTo = argSettings.ReplyToForSendGridApi ?? argSettings.ReplyTo ?? string.Empty;
                    ApiKey = argSettings.ApiKey ?? string.Empty;

                    ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                }), settings);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
        });
        task.Start();
        await task;

        return exception;
    }

    /// <summary>
    /// Nothing is saved here; trimmed current values go to SendTestEmail. A blank or
    /// whitespace-only ApiKey or TestEmail, e.g. "  ", returns without sending.
    /// </summary>
    protected override void OnSendTestEmail(object dbSettings)
    {
        // Check if ViewModel has required values for HTTP API
        if (string.IsNullOrWhiteSpace(ApiKey) || string.IsNullOrWhiteSpace(TestEmail))
        {
            return;
        }

        // Don't save to database yet - pass settings to base method
        var settingsToValidate = new Settings
        {
            FromName = FromName?.Trim() ?? string.Empty,
            ReplyToForSendGridApi = ReplyTo?.Trim() ?? string.Empty,
            ApiKey = ApiKey?.Trim() ?? string.Empty,
            IntegrationMethod = IntegrationMethodName
        };

        SendTestEmail(TestEmail, settingsToValidate);
    }

    protected override void OnDiscard(object commandParameter)
    {
        // The edited field values are not reread from the database here.
        State = ViewModelState.idle;
        ViewTemplate = HttpViewTemplate;
        TableOfContentViewModelManager?.RefreshLists();
    }

    protected override void OnEdit(object commandParameter)
    {
        // Editing switches to the adding state and the edit template; discarding and saving return to
        // the idle state with the read-only template.
        State = ViewModelState.adding;
        ViewTemplate = HttpEditViewTemplate;
        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
    }

    protected override void OnReset(object argument)
    {
        // Clearing the fields and saving with isReset true stores IntegrationMethod as null and
        // skips validation.
        FromName = string.Empty;
        ReplyTo = string.Empty;
        ApiKey = string.Empty;

        SaveSettings(true);
    }

    protected override void OnSave(object parameter, ViewModelState currentState)
    {
        SaveSettings();
    }

    /// <summary>
    /// Declared async void, so callers such as OnSave return before validation and the state change
    /// finish. The row is fetched, or a new one is added and filled.
    /// </summary>
    private async void SaveSettings(bool isReset = false)
    {
        var dbSettings = DbContext.EM_Settings.FirstOrDefault() ?? DbContext.EM_Settings.Add(new EM_Settings());
        if (dbSettings != null)
        {
            dbSettings.ApiKey = ApiKey?.Trim() ?? string.Empty;
            dbSettings.FromName = FromName?.Trim() ?? string.Empty;
            // Save to both ReplyTo (common field) and ReplyToForSendGridApi (HTTP API specific)
            dbSettings.ReplyToForSendGridApi = ReplyTo?.Trim() ?? string.Empty;
            dbSettings.ReplyTo = ReplyTo?.Trim() ?? string.Empty;
            dbSettings.IntegrationMethod = isReset ? null : IntegrationMethodName;
        }


        try
        {
            // If the save fails, the error is shown and the method returns while still in the
            // editing state and template.
            DbContext.SaveChanges(ModificationListener, _modifyCommand);
        }
        catch (Exception e)
        {
            CommonData.ErrorMessage(e.ExtendedEfMessage(), "Error");
            return;
        }

        // Only validate if not resetting
        if (!isReset)
        {
            await ValidateEmailSettings(IntegrationMethodName);
        }

        // Walks up the owner chain. If any link is not of the expected type, the cast yields null
        // and the flag is left unchanged.
        if ((((TableOfContentViewModelManager as MailServerViewModel)?.TableOfContentViewModelManager as SettingsMenuViewModel)?.HyperlinkMenuViewModelManager as MainViewModel) is MainViewModel mainViewModel)
        {
            mainViewModel.ServiceCommand.IsPostMark = false;
        }

        // Restores the read-only view in the same order as OnDiscard, then reloads ModelTemplate
        // so the view actually changes.
        State = ViewModelState.idle;
        ViewTemplate = HttpViewTemplate;
        TableOfContentViewModelManager?.RefreshLists();

        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
    }
}
