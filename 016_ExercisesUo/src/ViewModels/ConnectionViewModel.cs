/*
 * Shows and edits the connection settings kept in the first EXRC_Settings row, namely the entity
 * and clm_id values, switching between a view template and an edit template. The constructor wires
 * the reset and configure commands, calls Refresh, and then starts a modification listener keyed
 * by the static ModifierId and NotificationObjectId. OnRefresh creates a default settings row when
 * none exists and copies its values into the Entity and ClmId dependency properties on the
 * dispatcher. OnEdit fills empty values with defaults before editing. SaveSettings writes the
 * values back, and when clm_id changes it resets access and clears the stored trial fields before
 * saving with ModifyCommand.
 */
using CustomElements.Commands;
using Exercises.Uo.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Veldenia.Models;
using Exercises.Uo.Models;
using UniversalCommunications.Notifications;

namespace Exercises.Uo.ViewModels
{
    public class ConnectionViewModel : TableOfContentsViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {

        #region Template
        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;
        #endregion

        #region Command

        public NamedModelCommand ResetCommand { get; } = new NamedModelCommand() { Name = "Reset connection settings" };

        public NamedModelCommand ConfigureSettingsCommand { get; } = new NamedModelCommand() { Name = "Configure Connection" };
        
        #endregion

        /// <summary>
        /// Generated once per process and shared by every instance; the same id is used to start
        /// the listener and inside ModifyCommand.
        /// </summary>
        public static string ModifierId { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Ends with "-ConnectionSettings", so it stays distinct from the "-TrialRequest" object id
        /// used by TrialRequestViewModel.
        /// </summary>
        public static string NotificationObjectId { get; } = $"{CommonData.AppId}-ConnectionSettings";


        /// <summary>
        /// Built once per instance from the static ids, the machine name, the current user name and
        /// the app id, with the notify action; it is handed to the save in SaveSettings.
        /// CommonData.User must be set before construction.
        /// </summary>
        private NotificationCommand ModifyCommand { get; } = new NotificationCommand(ModifierId, NotificationObjectId, Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);

        /// <summary>
        /// Both properties default to null, so OnEdit treats them as empty until a refresh has
        /// copied the stored values in.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(string), typeof(ConnectionViewModel), null);

        public static readonly DependencyProperty ClmIdProperty = DependencyProperty.Register("ClmId", typeof(string), typeof(ConnectionViewModel), new PropertyMetadata(null));

        #region Methods
        public ConnectionViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // The template names must be set before Refresh, because OnRefresh and OnEdit build
            // ModelTemplate from TemplatesResourceDictionary plus ViewTemplate or EditTemplate.
            TemplatesResourceDictionary = "Settings/ConnectionView.xaml";
            ViewTemplate = "ConnectionViewTemplate";
            EditTemplate = "ConnectionEditTemplate";
            ConfirmationItemName = "Settings";
            DiscardCommand.Name = "Discard changes";

            ResetCommand.Executed += ResetCommand_Executed;
            ConfigureSettingsCommand.Executed += ConfigureSettingsCommand_Executed;

            Refresh();
            InvolveModificationListener();
            StartModificationListener(ModifierId, NotificationObjectId);
        }

        /// <summary>
        /// Only switches the state to editing; unlike OnEdit, it neither fills defaults nor swaps
        /// in the edit template.
        /// </summary>
        private void ConfigureSettingsCommand_Executed(object sender, DoWorkEventArgs e)
        {
            State = ViewModelState.editing;
        }
        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e) => OnEdit(e.Argument);

        /// <summary>
        /// Nothing happens when the user answers No.
        /// </summary>
        protected virtual void ResetCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var confirmMessage = "This will clear and initialize connection settings." + Environment.NewLine + Environment.NewLine +
                "Are you sure that you want to reset?";
            if (CommonData.Confirm(confirmMessage, "Reset connection settings", "Yes", "No"))
                OnReset(e.Argument);
        }

        private void OnReset(object argument)
        {
            try
            {
                Entity = "YOUR_PHYSIOTEC_ENTITY";
            }
            catch
            {
                // ignored
            }

            // If Business_Center is empty, ClmId keeps its current value.
            var business = DbContext.Business_Center.FirstOrDefault();
            if (business != null) ClmId = business.CANO;

            // In reset mode SaveSettings stores empty strings for entity and clm_id, not the
            // values just assigned to the properties. A stored non-empty clm_id therefore also
            // triggers the access reset.
            SaveSettings(true);
        }

        /// <summary>
        /// Writes nothing; it returns to idle and asks the owning manager to refresh its lists.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            State = ViewModelState.idle;
            TableOfContentViewModelManager?.RefreshLists();
        }

        protected override void OnEdit(object commandParameter)
        {
            // Defaults apply only to empty values: Entity gets the placeholder text, and ClmId
            // gets the CANO of the first Business_Center row.
            if (string.IsNullOrEmpty(Entity))
            {
                try
                {
                    Entity = "YOUR_PHYSIOTEC_ENTITY";
                }
                catch
                {
                    // ignored
                }
            }

            if (string.IsNullOrEmpty(ClmId))
            {
                var business = DbContext.Business_Center.FirstOrDefault();
                if (business != null) ClmId = business.CANO;
            }

            State = ViewModelState.editing;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, EditTemplate);
        }

        protected override void OnSave(object parameter, ViewModelState currentState)
        {
            SaveSettings();
        }

        protected override async Task<Exception> OnRefresh(object search = null)
        {
            Exception exception = null;

            var settings = DbContext.EXRC_Settings.FirstOrDefault();

            // The default row has Id 1, type fields set to 0 and empty login and password. It
            // takes clm_id through First(), so creating it throws if Business_Center has no rows.
            if (settings == null)
            {
                settings = new EXRC_Settings() { entity = "YOUR_PHYSIOTEC_ENTITY",
                    clm_id = DbContext.Business_Center.First().CANO, 
                    Id = 1, exerciseType = 0, login = String.Empty, 
                    password = String.Empty, physiotecApiType = 0 };
                DbContext.EXRC_Settings.Add(settings);
                DbContext.SaveChanges();
            }

            // The properties are dependency properties, so they are set through the dispatcher.
            // BeginInvoke only queues that work, so the awaited task completes once the work is
            // queued, not once it has run.
            var load = new Task(() =>
            {
                try
                {
                    Dispatcher.BeginInvoke(new Action<EXRC_Settings>((EXRC_Settings set) =>
                    {
                        Entity = set.entity;
                        ClmId = set.clm_id;

                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

                    }), settings);
                    
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            });

            load.Start();

            await load;
            return exception;
        }
        /// <summary>
        /// Example: stored clm_id "A" and ClmId "B" give a ResetAccess call, null trial date, flag
        /// and key, and then clm_id "B". With equal values the trial fields stay as they are.
        /// </summary>
        private void SaveSettings(bool isReset = false)
        {
            var settings = DbContext.EXRC_Settings.FirstOrDefault();
            // With no settings row, no field changes, but the save, the return to idle and the
            // list refresh still run.
            if (settings != null)
            {
                settings.entity = isReset ? string.Empty : Entity;

                if(settings.clm_id != (isReset ? string.Empty : ClmId))
                {
                    CommonData.ResetAccess();

                    settings.trialDateSubmit = null;
                    settings.trialIsSended = null;
                    settings.trialUniqueKey = null;
                }

                settings.clm_id = isReset ? string.Empty : ClmId;
            }


            // Passes the listener and ModifyCommand along with the save, under this view model's
            // notification ids.
            DbContext.SaveChanges(ModificationListener, ModifyCommand);

            State = ViewModelState.idle;
            TableOfContentViewModelManager?.RefreshLists();
            // Restores the read-only template after every save, including a reset.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
        #endregion

        #region ITableOfContentsViewModelManager

        /// <summary>
        /// Refreshes lists of data
        /// </summary>
        public void RefreshLists() => Refresh();


        #endregion

        #region Properties
        public string Entity
        {
            get => (string)GetValue(EntityProperty);
            set => SetValue(EntityProperty, value);
        }

        public string ClmId
        {
            get => (string)GetValue(ClmIdProperty);
            set => SetValue(ClmIdProperty, value);
        }
        #endregion
        #region Interface Implementation - IHyperlinkMenuViewModelManager
        /// <summary>
        /// No document counter is kept here; the explicit Dispatcher member exposes this view
        /// model's own dispatcher to the interface.
        /// </summary>
        public void RefreshDocumentCounter(){}
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;
        #endregion
    }
}
