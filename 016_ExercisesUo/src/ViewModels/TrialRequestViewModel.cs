/*
 * Edits and submits the trial-request fields stored on the first EXRC_Settings row. The
 * constructor loads that row and opens it for editing when forced and no trial has been submitted
 * yet; otherwise it shows the view template. OnEdit pre-fills empty fields from the first
 * Business_Center row. OnSave stores the changes and then sends the request through CommonData. A
 * modification listener is started with this class's static ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Exercises.Uo.Resources;
using Veldenia.Models;
using UniversalCommunications.Notifications;

namespace Exercises.Uo.ViewModels
{
    public class TrialRequestViewModel : TableOfContentsViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        public static string ModifierId { get; } = Guid.NewGuid().ToString();

        public static string NotificationObjectId { get; } = $"{CommonData.AppId}-TrialRequest";

        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(EXRC_Settings), typeof(TrialRequestViewModel), null);

        /// <summary>
        /// Holds the values 1 to 99; the loop stops before 100.
        /// </summary>
        public List<int>  Numbers { get; set; } = new List<int>();

        public TrialRequestViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, bool forceEditing) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Settings/TrialRequestView.xaml";
            ViewTemplate = "TrialRequestViewTemplate";
            EditTemplate = "TrialRequestEditTemplate";

            // The inherited save and discard commands are renamed so that they read as submitting
            // or cancelling the request.
            SaveCommand.Name = "Submit";
            DiscardCommand.Name = "Cancel";
            for (var i = 1; i < 100; i++)
            {
                Numbers.Add(i);
            }

            // First() throws when no settings row exists; ConnectionViewModel.OnRefresh creates
            // one when it finds none.
            Settings = DbContext.EXRC_Settings.First();

            // trialDateSubmit is cleared by ConnectionViewModel when clm_id changes, so a forced
            // open edits again after such a change.
            if (forceEditing && !Settings.trialDateSubmit.HasValue)
                EditCommand.Execute(Settings);
            else
                ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            InvolveModificationListener();
            StartModificationListener(ModifierId, NotificationObjectId);
        }

        /// <summary>
        /// Runs synchronously despite being async. Any exception is returned rather than thrown,
        /// and the lock is released before reloading.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Locker?.Unlock();
            try
            {
                Settings = DbContext.EXRC_Settings.First();
             

                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        #region Methods

        protected override void OnDiscard(object commandParameter)
        {
            State = ViewModelState.idle;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        protected override void OnEdit(object commandParameter)
        {
            var business = DbContext.Business_Center.First();

            // A full pre-fill happens only when the clinic name is empty; the contact name joins
            // first and last name with a space, such as "First Last", and the licence count starts
            // at 1.
            if (string.IsNullOrEmpty(Settings.trialClinicName))
            {
                Settings.trialClinicName = business.BusinessName;
                Settings.trialContactName = business.CFirstName + " " + business.CLastName;
                Settings.trialClinicAddress = business.FullAddress;
                Settings.trialClinicEmail = business.Email;
                Settings.trialPhone = business.PNLine1;
                Settings.trialClinicSite = string.Empty;
                Settings.trialNumberLics = 1;
            }
            else if(string.IsNullOrEmpty(Settings.trialPhone))
            {
                Settings.trialPhone = business.PNLine1;
            }
            

            State = ViewModelState.editing;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, EditTemplate);
        }

        protected override void OnSave(object parameter, ViewModelState currentState)
        {
           // Saving before sending means SendTrialRequest works from a context whose edited fields
           // are already stored.
           DbContext.SaveChanges();
            CommonData.SendTrialRequest(DbContext);
            State = ViewModelState.idle;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

        }
        #endregion
        #region ITableOfContentsViewModelManager

        /// <summary>
        /// Refreshes lists of data
        /// </summary>
        public void RefreshLists() => Refresh();

        /// <summary>
        /// Holds the tracked entity from DbContext, so edits made to it are what the save stores.
        /// </summary>
        public EXRC_Settings Settings
        {
            get => (EXRC_Settings)GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }
        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        #endregion

        #region Interface Implementation - IHyperlinkMenuViewModelManager
        /// <summary>
        /// No document counter is kept here; the explicit Dispatcher member exposes this view
        /// model's own dispatcher.
        /// </summary>
        public void RefreshDocumentCounter() { }
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;
        #endregion
    }
}
