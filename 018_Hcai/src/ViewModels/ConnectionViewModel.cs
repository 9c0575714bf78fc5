/*
 * Shows and edits the HCAI account settings kept on the first Business_Center row: id, login,
 * password and cheque-payable-to text. Refresh copies those columns into dependency properties on
 * the UI dispatcher and picks either the view template or the empty template. Save writes the
 * entered credentials, asks the HCAI server for facilities, and on failure writes the previous
 * credentials back; on success it takes the cheque text from the first facility. Reset clears all
 * four values and saves without contacting the server. Every database save passes the same
 * modification listener and notify command that the constructor registers under one static
 * modifier id.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Pelterel.HcaiPms.Client.Models;
using Client.Base.Resources;
using ResourceHelper = Hcai.Resources.ResourceHelper;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using Hcai.Resources;
using Veldenia.Models;
using UniversalCommunications.Notifications;
using Environment = System.Environment;
using CommonData = Hcai.Resources.CommonData;

namespace Hcai.ViewModels
{
    public class ConnectionViewModel : TableOfContentsViewModel, 
        ITableOfContentViewModelManager, 
        IHyperlinkMenuViewModelManager
    {
        #region Overrides of AbstractLayer.TableOfContentsViewModel

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        public NamedModelCommand ResetCommand { get; set; } = new NamedModelCommand {Name = "Reset HCAI account settings"};

        /// <summary>
        /// Generated once per type load, so all instances in the process share it; it is used both
        /// in the notify command and when starting the modification listener.
        /// </summary>
        private static string ModifierId { get; } = Guid.NewGuid().ToString();

        private static string NotificationObjectId { get; } = CommonData.AppId + "-ConnectionSettings";
        /// <summary>
        /// Built per instance from the machine and current user name, and reused for every
        /// SaveChanges call in SaveSettings.
        /// </summary>
        private readonly NotificationCommand _modifyCommand = new NotificationCommand(ModifierId, NotificationObjectId, Environment.MachineName,
            CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);


        public ConnectionViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "HcaiSettings/ConnectionView.xaml";
            ViewTemplate = "ConnectionViewTemplate";
            EditTemplate = "ConnectionEditTemplate";
            ConfirmationItemName = "Settings";
            DiscardCommand.Name = "Cancel";

            ResetCommand.Executed += ResetCommand_Executed;
            // Loads the current settings before the modification listener is started with the same
            // modifier and object ids as the notify command.
            Refresh();
            InvolveModificationListener();
            StartModificationListener(ModifierId, NotificationObjectId);
        }

        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            // Only switches the state and template; the base edit behaviour is not invoked.
            OnEdit(e.Argument);
        }

        protected virtual void ResetCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Nothing is cleared unless the user confirms.
            if (CommonData.Confirm("You are about to clear and initialize HCAI account settings." + Environment.NewLine + "Are you sure that you want to reset?",
                    "Reset HCAI account settings"))
            {
                OnReset(e.Argument);
            }
        }

        /// <summary>
        /// Fields are cleared and saved only when a Business_Center row exists; SaveSettings(true)
        /// also writes the emptied cheque text and skips the server check. RefreshLists runs in
        /// either case and reloads whatever the database holds.
        /// </summary>
        private async void OnReset(object argument)
        {
            var bc = DbContext.Business_Center.FirstOrDefault();
            if (bc != null)
            {
                // reset data
                HcaiId = string.Empty;
                HcaiLogin = string.Empty;
                HcaiPassword = string.Empty;
                ChequePayableTo = string.Empty;
                await SaveSettings(true);
            }
            RefreshLists();
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Edited values are not restored here; RefreshLists reloads them from the
            // Business_Center row, overwriting unsaved input.
            State = ViewModelState.idle;
            RefreshLists();
        }
        protected override void OnEdit(object commandParameter) {
            State = ViewModelState.editing;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, EditTemplate);
        }


        #region Overrides of SelectableItemsCollectionViewModel<OrganizationViewDataModel>

        protected override async void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {
            // validate all
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
            if (!NoErrors)
            {
                // have some errors
                return;
            }

            // Kept so a failed check or an exception returns the view to the state it had before
            // the busy indicator.
            var currentState = State;
            State = ViewModelState.busy;
            try
            {
                // A false result means the server check failed and the old credentials were
                // already written back, so the edit state stays open.
                if (!await SaveSettings(false))
                {
                    State = currentState;
                    return;
                }

                // The lock is released only after a successful save.
                Locker?.Unlock();
                State = ViewModelState.idle;
                RefreshLists();
            }
            catch (Exception warning)
            {
                State = currentState;
                CommonData.ErrorMessage(warning);
            }
        }

        private string GetViewTemplate()
        {
            // For example, an id and login with an empty password gives the empty template, since
            // IsEmpty needs all three filled.
            return IsEmpty ? "ConnectionViewEmptyTemplate" : ViewTemplate;
        }

        protected override async Task<Exception> OnRefresh(object search = null)
        {
            Exception exception = null;
            // Read on the calling thread before the task starts, so the task only carries the
            // entity to the dispatcher.
            var bc = DbContext.Business_Center.FirstOrDefault();
            var task = new Task(() =>
            {
                // updating views, mast be run from main thread 
                try
                {
                    // BeginInvoke only queues the update; the task finishes once it is queued, so
                    // the catch sees queuing errors, not errors inside the delegate. A null row
                    // sets every field to null.
                    Dispatcher.BeginInvoke(new Action<Business_Center>(set =>
                    {
                        HcaiId = set?.HCAIID;
                        HcaiLogin = set?.HCAILogin;
                        HcaiPassword = set?.HCAIPassword;
                        ChequePayableTo = set?.HCAICheckPayableTo;
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, GetViewTemplate());
                    }), bc);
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
        /// Check authinticity and presence of HCAI account and return facility information
        /// </summary>
        /// <returns>Requested facility or null</returns>
        private async Task<FacilityLineModel> CheckHcaiAccount()
        {
            // Found only when the manager is a HyperlinkMenuViewModel whose own manager implements
            // IWaitable; otherwise no wait indicator is shown.
            IWaitable waitableDataSource = (TableOfContentViewModelManager as HyperlinkMenuViewModel)?
                .HyperlinkMenuViewModelManager as IWaitable;
            waitableDataSource?.WaitBegin();
            FacilityLineModel result = null;
            var errorMessage = string.Empty;
            var task = new Task(() =>
            {
                try
                {
                    // Runs on a worker thread; result and errorMessage are captured locals read
                    // after the await.
                    var res = UoServerClient.GetFacilities();
                    var error = res.Error != null;
                    if (error)
                    {
                        errorMessage = "Invalid username or password. Make sure the HCAI PMS account credentials are correct and try again.";
                        // Prefers ExceptionDescription and falls back to the complete error
                        // description; the detail is appended in parentheses only if one is
                        // non-empty.
                        var extraError = !string.IsNullOrEmpty(res.Error.ExceptionDescription)? res.Error.ExceptionDescription : res.Error.Error_CompleteErrorDesc;
                        if (!string.IsNullOrEmpty(extraError))
                        {
                            errorMessage += Environment.NewLine + "(" + extraError + ")";
                        }
                    }
                    else if (res.Facilities == null || !res.Facilities.Any())
                    {
                        errorMessage = $"No Facilities in HCAI response!";
                        error = true;
                    }

                    // Only the first facility is used; an error or an empty list yields null.
                    result = error? null : res.Facilities?.First();
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            });
            task.Start();
            await task;
            waitableDataSource?.WaitEnd();
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // Shown after the wait indicator ends; a non-empty message always comes with a
                // null result.
                CommonData.ErrorMessage(errorMessage, "HCAI login failed");
            }
            return result;
        }

        private async Task<bool> SaveSettings(bool reset)
        {
            // Requires an existing Business_Center row; the three credential values are kept for
            // rollback, the cheque text is not.
            var bc = DbContext.Business_Center.FirstOrDefault();
            var savHcaId = bc.HCAIID;
            var savLogin = bc.HCAILogin;
            var savPsw = bc.HCAIPassword;

            bc.HCAIID = HcaiId;
            bc.HCAILogin = HcaiLogin;
            bc.HCAIPassword = HcaiPassword;
            // On a normal save the cheque text is not taken from the input; it comes from the
            // facility returned by the server below.
            if (reset)
            {
                bc.HCAICheckPayableTo = ChequePayableTo;
            }
            // The new credentials are persisted before the server check; a failed check reverses
            // them with a second save.
            DbContext.SaveChanges(ModificationListener, _modifyCommand);
            if (!reset)
            {
                var fclt = await CheckHcaiAccount();
                if (fclt == null)
                {
                    // restore settings
                    bc.HCAIID = savHcaId;
                    bc.HCAILogin = savLogin;
                    bc.HCAIPassword = savPsw;
                    DbContext.SaveChanges(ModificationListener, _modifyCommand);
                    return false;
                }

                // For example, if the server returns "Clinic A" and the field holds "Clinic B",
                // the row is updated to "Clinic A"; the dependency property itself changes only on
                // the next refresh.
                if (fclt.MakeChequePayableText != ChequePayableTo)
                {
                    bc = DbContext.Business_Center.FirstOrDefault();
                    bc.HCAICheckPayableTo = fclt.MakeChequePayableText;
                    DbContext.SaveChanges(ModificationListener, _modifyCommand);
                }
            }
            return true;
        }

        public void RefreshLists() {
            Refresh();
        }

        #endregion
        #endregion
        /// <summary>
        /// Registered with null metadata, which gives the same null default as the explicit
        /// PropertyMetadata(null) used by the others.
        /// </summary>
        public static readonly DependencyProperty HcaiIdProperty = DependencyProperty.Register(
            "HcaiId", typeof(string), typeof(ConnectionViewModel), null);
        public static readonly DependencyProperty HcaiLoginProperty = DependencyProperty.Register(
            "HcaiLogin", typeof(string), typeof(ConnectionViewModel), new PropertyMetadata(null));
        public static readonly DependencyProperty HcaiPasswordProperty = DependencyProperty.Register(
            "HcaiPassword", typeof(string), typeof(ConnectionViewModel), new PropertyMetadata(null));
        public static readonly DependencyProperty ChequePayableToProperty = DependencyProperty.Register(
            "ChequePayableTo", typeof(string), typeof(ConnectionViewModel), new PropertyMetadata(null));

        public string HcaiId
        {
            get => (string)GetValue(HcaiIdProperty);
            set => SetValue(HcaiIdProperty, value);
        }

        public string HcaiLogin
        {
            get => (string)GetValue(HcaiLoginProperty);
            set => SetValue(HcaiLoginProperty, value);
        }

        public string HcaiPassword
        {
            get => (string)GetValue(HcaiPasswordProperty);
            set => SetValue(HcaiPasswordProperty, value);
        }

        public string ChequePayableTo
        {
            get => (string)GetValue(ChequePayableToProperty);
            set => SetValue(ChequePayableToProperty, value);
        }

        /// <summary>
        /// Computed on each read rather than stored; the cheque text does not affect it.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(HcaiId) || string.IsNullOrEmpty(HcaiLogin) || 
                               string.IsNullOrEmpty(HcaiPassword);

        #region Overrides of TableOfContentsViewModel implementation

        /// <summary>
        /// Intentionally does nothing for this view.
        /// </summary>
        public void RefreshDocumentCounter()
        {
        }

        #endregion

        #region Implementation of IHyperlinkMenuViewModelManager

        /// <summary>
        /// Exposes the object's own dispatcher through the explicit interface member.
        /// </summary>
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;
        #endregion
    }
}
