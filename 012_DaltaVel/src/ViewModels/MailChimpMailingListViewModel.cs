/*
 * Binds the first stored Mailchimp settings row to a settings page where the user picks which
 * remote mailing list to sync, how often, and which optional contact fields map to merge tags.
 * OnRefresh reads the row and copies its values onto dependency properties through the dispatcher.
 * Setting ListId that way triggers LoadMergeFields, which fetches the list's merge fields in the
 * background and derives tag names and the free text fields. Either command switches to editing,
 * and LoadMailLists fetches the available lists and shows the edit template. OnSave writes the
 * values back, clears the mail queue, resets sync status and asks the service to sync fields for
 * the chosen list, using the shared _settings row for its API key.
 */
using BroadcastServiceLib;
using BroadcastServiceLib.POCO;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;
using DaltaVel.Resources;

namespace DaltaVel.ViewModels
{
    public class MailChimpMailingListViewModel : TableOfContentsViewModel
    {
        #region templates

        private const string MailChimpMailingListEditViewTemplate = "MailingListEditViewTemplate";
        private const string MailChimpMailingListViewTemplate = "MailingListViewTemplate";
        /// <summary>
        /// Merge tags removed from the fetched field list before FreeMergeFields is built; the
        /// comparison upper-cases each field's tag, so "fname" also matches.
        /// </summary>
        private static readonly string[] BasicNames = { "FNAME", "LNAME", "ADDRESS", "PHONE", "BIRTHDAY" };
        /// <summary>
        /// Placeholder gender tag meaning no existing list field was found; OnSave turns it into
        /// "GENDER" when FGender is set, otherwise into an empty string.
        /// </summary>
        private const string TagGenderCreate = "Create";
        private const string TagGenderDef = "GENDER";

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(MailChimpMailingListViewModel), null);

        /// <summary>
        /// The default is 0 rather than null, so the null fallbacks in OnSave and LoadMailLists
        /// only apply after null has been assigned explicitly.
        /// </summary>
        public static readonly DependencyProperty CurrentFrequencyProperty =
            DependencyProperty.Register("CurrentFrequency", typeof(int?), typeof(MailChimpMailingListViewModel), new PropertyMetadata(0));

        /// <summary>
        /// Runs on each change of ListId: it reloads merge fields for the new id and sets IsActive
        /// to whether an id is present, so choosing the empty "-Do not sync-" entry clears the tags
        /// and deactivates.
        /// </summary>
        public static readonly DependencyProperty ListIdProperty =
            DependencyProperty.Register("ListId", typeof(string), typeof(MailChimpMailingListViewModel), new PropertyMetadata(string.Empty, (o, args) =>
            {
                if (!(o is MailChimpMailingListViewModel model))
                {
                    return;
                }
                var id = args.NewValue as string;
                model.LoadMergeFields(id);
                model.IsActive = !string.IsNullOrEmpty(id);
            }));

        public static readonly DependencyProperty ListNameProperty =
            DependencyProperty.Register("ListName", typeof(string), typeof(MailChimpMailingListViewModel), null);

        public static readonly DependencyProperty MailingListsProperty =
            DependencyProperty.Register("MailingLists", typeof(Dictionary<string, string>), typeof(MailChimpViewModel), null);

        public static readonly DependencyProperty FreeMergeFieldsProperty =
            DependencyProperty.Register("FreeMergeFields", typeof(ObservableCollection<string>), typeof(MailChimpViewModel), null);

        public static readonly DependencyProperty FBirthdayProperty =
            DependencyProperty.Register("FBirthday", typeof(bool), typeof(MailChimpMailingListViewModel), null);

        public static readonly DependencyProperty FGenderProperty =
            DependencyProperty.Register("FGender", typeof(bool), typeof(MailChimpMailingListViewModel), null);

        public static readonly DependencyProperty FAddressProperty =
            DependencyProperty.Register("FAddress", typeof(bool), typeof(MailChimpMailingListViewModel), null);

        public static readonly DependencyProperty FPhoneProperty =
            DependencyProperty.Register("FPhone", typeof(bool), typeof(MailChimpMailingListViewModel), null);

        public static readonly DependencyProperty FTagBirthdayProperty =
            DependencyProperty.Register("FTagBirthday", typeof(string), typeof(MailChimpMailingListViewModel), null);

        public static readonly DependencyProperty FTagGenderProperty =
            DependencyProperty.Register("FTagGender", typeof(string), typeof(MailChimpMailingListViewModel), null);

        public static readonly DependencyProperty FTagAddressProperty =
            DependencyProperty.Register("FTagAddress", typeof(string), typeof(MailChimpMailingListViewModel), null);

        public static readonly DependencyProperty FTagPhoneProperty =
            DependencyProperty.Register("FTagPhone", typeof(string), typeof(MailChimpMailingListViewModel), null);
        #endregion

        #region Private fields

        /// <summary>
        /// Settings row shared by the methods below: OnRefresh and LoadMergeFields replace it,
        /// while LoadMailLists and OnSave read its ApiKey.
        /// </summary>
        private EM_SettingsMailChimp _settings;
        #endregion

        #region Properties    

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public int? CurrentFrequency
        {
            get { return (int?)GetValue(CurrentFrequencyProperty); }
            set { SetValue(CurrentFrequencyProperty, value); }
        }

        public string ListId
        {
            get { return (string)GetValue(ListIdProperty); }
            set { SetValue(ListIdProperty, value); }
        }

        public string ListName
        {
            get { return (string)GetValue(ListNameProperty); }
            set { SetValue(ListNameProperty, value); }
        }

        public Dictionary<string, string> MailingLists
        {
            get { return (Dictionary<string, string>)GetValue(MailingListsProperty); }
            set { SetValue(MailingListsProperty, value); }
        }

        public ObservableCollection<string> FreeMergeFields
        {
            get { return (ObservableCollection<string>)GetValue(FreeMergeFieldsProperty); }
            set { SetValue(FreeMergeFieldsProperty, value); }
        }

        public bool FBirthday
        {
            get { return (bool)GetValue(FBirthdayProperty); }
            set { SetValue(FBirthdayProperty, value); }
        }

        public bool FGender
        {
            get { return (bool)GetValue(FGenderProperty); }
            set { SetValue(FGenderProperty, value); }
        }

        public bool FAddress
        {
            get { return (bool)GetValue(FAddressProperty); }
            set { SetValue(FAddressProperty, value); }
        }

        public bool FPhone
        {
            get { return (bool)GetValue(FPhoneProperty); }
            set { SetValue(FPhoneProperty, value); }
        }

        public string FTagBirthday
        {
            get { return (string)GetValue(FTagBirthdayProperty); }
            set { SetValue(FTagBirthdayProperty, value); }
        }

        public string FTagGender
        {
            get { return (string)GetValue(FTagGenderProperty); }
            set { SetValue(FTagGenderProperty, value); }
        }

        public string FTagAddress
        {
            get { return (string)GetValue(FTagAddressProperty); }
            set { SetValue(FTagAddressProperty, value); }
        }

        public string FTagPhone
        {
            get { return (string)GetValue(FTagPhoneProperty); }
            set { SetValue(FTagPhoneProperty, value); }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Both commands are wired to the same handler, so Sync and Edit both open the edit view
        /// with freshly loaded lists.
        /// </summary>
        public NamedModelCommand SyncCommand { get; } = new NamedModelCommand() { Name = "Sync options" };

        public NamedModelCommand EditMailingListCommand { get; } = new NamedModelCommand() { Name = "Edit" };

        #endregion

        #region Action frequencies

        /// <summary>
        /// Keys are sync intervals in hours and are what CurrentFrequency holds; values are the
        /// display text.
        /// </summary>
        public Dictionary<int, string> Frequencies { get; } =
            new Dictionary<int, string>()
            {
                {1, "1 hour"},
                {3, "3 hours"},
                {6, "6 hours"},
                {12, "12 hours"},
                {24, "24 hours"}
            };
        #endregion

        #region constructor
        public MailChimpMailingListViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            ViewTemplate = MailChimpMailingListViewTemplate;
            TemplatesResourceDictionary = "Settings/MailChimpMailingListView.xaml";
            DiscardCommand.Name = "Discard changes";
            
            SyncCommand.Executed += SyncCommand_Executed;
            EditMailingListCommand.Executed += SyncCommand_Executed;

            // The loading template stays visible until the dispatched part of OnRefresh swaps in
            // the real view template.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");

            Refresh(null);
        }
        #endregion



        /// <summary>
        /// The settings row is read on the calling thread, and the task only queues the UI update.
        /// Only a failure to queue is captured in the returned exception; errors inside the queued
        /// delegate surface on the dispatcher.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            _settings = DbContext.EM_SettingsMailChimp.FirstOrDefault();

            var task = new Task(() =>
            {
                try
                {
                    Dispatcher?.BeginInvoke(new Action<EM_SettingsMailChimp>((settings) =>
                    {
                        // With no settings row, the view template is shown with the properties
                        // left at their defaults.
                        if (settings == null)
                        {
                            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                            return;
                        }
                        // A missing stored frequency falls back to 24 hours.
                        CurrentFrequency = settings.SyncFrequency ?? 24;
                        FTagGender = settings.FTagGender;

                        if (string.IsNullOrEmpty(FTagGender))
                        {
                            FTagGender = TagGenderCreate;
                        }
                        
                        FBirthday = settings.FBirthday;
                        FAddress = settings.FAddress;
                        FGender = settings.FGender;
                        FPhone = settings.FMobile;
                        // FTagGender and the flags are assigned before ListId, so the merge-field
                        // load this assignment triggers sees the stored gender tag and only
                        // replaces it when it is the placeholder.
                        ListId = settings.ListId ?? string.Empty;
                        ListName = settings.ListName;
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

                    }), _settings);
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
        /// If no settings row exists, nothing is written and the view stays in its current state.
        /// </summary>
        protected override void OnSave(object parameter, ViewModelState currentState)
        {
            var settings = DbContext.EM_SettingsMailChimp.FirstOrDefault();
            if (settings == null)
            {
                return;
            }
            // The queue is cleared before the list or field mapping changes.
            EmailQueueHelper.ClearMailChimpQueue(DbContext);
            var newId = ListId ?? string.Empty;
            settings.ListId = newId;
            // If the id is not among the fetched lists, FirstOrDefault yields a default pair whose
            // Value is null.
            var newList = MailingLists.FirstOrDefault(list => list.Key == newId);
            settings.ListName = string.IsNullOrEmpty(newId) ? null : newList.Value;
            settings.SyncFrequency = CurrentFrequency ?? 24;
            // Clearing the last sync date and message resets the sync status for the new
            // configuration.
            settings.LastSyncDate = null;
            settings.LastSyncMessage = null;
            settings.FBirthday = FBirthday;
            settings.FAddress = FAddress;
            settings.FGender = FGender;
            settings.FMobile = FPhone;
            // Examples: "Create" with FGender true saves "GENDER"; "Create" with FGender false
            // saves ""; an existing tag such as "SEX" is saved unchanged; null or empty saves "".
            settings.FTagGender = !string.IsNullOrEmpty(FTagGender)
                ? (FTagGender == TagGenderCreate ? (FGender ? TagGenderDef : string.Empty) : FTagGender)
                : string.Empty;
            IsActive = !string.IsNullOrEmpty(newId);
            // Changes are committed before the remote field sync, so a sync error below leaves
            // them saved but keeps the view in editing state.
            DbContext.SaveChanges();

            if (!string.IsNullOrEmpty(newId))
            {
                string error;
                // Only the error output is used here; the returned fields are ignored.
                SendClient.GetMailChimpFields(_settings.ApiKey, newId, true, out error);
                if (!string.IsNullOrEmpty(error))
                {
                    CommonData.ErrorMessage(error, "Cannot sync field");
                    return;
                }
            }
            State = ViewModelState.idle;
            TableOfContentViewModelManager?.RefreshLists();
            ViewTemplate = MailChimpMailingListViewTemplate;

        }

        /// <summary>
        /// Returns to idle state and the read-only template and refreshes the table-of-contents
        /// lists.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            State = ViewModelState.idle;
            TableOfContentViewModelManager?.RefreshLists();
            ViewTemplate = MailChimpMailingListViewTemplate;
        }

        /// <summary>
        /// Runs synchronously on the command's thread and throws when the service reports an error,
        /// so the failure propagates out of the command handler.
        /// </summary>
        private void LoadMailLists()
        {
            var lists = SendClient.GetMailChimpLists(_settings.ApiKey, out var error);
            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception("Mailchimp integration error: " + error);
            }

            // The empty-key entry comes first so that "-Do not sync-" maps to an empty ListId.
            var mailingLists = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(string.Empty, "-Do not sync-")
            };

            if (lists != null && lists.Any())
            {
                // ToDictionary throws on duplicate list ids, and the later conversion throws if a
                // remote list has an empty id, because that key is already taken.
                mailingLists.AddRange(lists.ToDictionary(x => x.Id, x => x.Name));
            }
            MailingLists = mailingLists.ToDictionary(x => x.Key, y => y.Value);

            CurrentFrequency = CurrentFrequency ?? 1;
            ListId = ListId ?? string.Empty;
            // ListName is looked up in the freshly fetched lists; an unknown id yields null.
            var list = MailingLists.FirstOrDefault(item => item.Key == ListId);
            ListName = string.IsNullOrEmpty(ListId) ? null : list.Value;
            IsActive = !string.IsNullOrEmpty(ListId);
            if (string.IsNullOrEmpty(FTagGender))
            {
                FTagGender = TagGenderCreate;
            }
            // Switching ViewTemplate alone does not change the display, so ModelTemplate is
            // reloaded from it on the next line.
            ViewTemplate = MailChimpMailingListEditViewTemplate;
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        /// <summary>
        /// Fetches merge fields for listId on a worker task and applies the results on the
        /// dispatcher. Callers cannot await it; it reports errors through message boxes.
        /// </summary>
        public async void LoadMergeFields(string listId)
        {
            var task = new Task(() =>
            {
                try
                {
                    // The settings row is re-read on the worker thread, so _settings is refreshed
                    // each time the list id changes.
                    _settings = DbContext.EM_SettingsMailChimp.FirstOrDefault();
                    string error = null;
                    // With no API key or no list id the remote call is skipped, giving an empty
                    // list and a null error.
                    var mergeFields = !string.IsNullOrEmpty(_settings?.ApiKey) && !string.IsNullOrEmpty(listId)
                        ? SendClient.GetMailChimpFields(_settings.ApiKey, listId, false, out error)
                        : new List<ApiMailChimpMergeField>();

                    Dispatcher?.BeginInvoke(new Action<List<ApiMailChimpMergeField>>(fields =>
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            CommonData.ErrorMessage(error, "Merge fields");
                            return;
                        }
                        // This checks the ListId current at dispatch time, not the listId
                        // argument, so a later change of list decides which branch runs.
                        if (!string.IsNullOrEmpty(ListId))
                        {
                            // Birthday and phone fall back to their standard tag names when the
                            // list lacks them, but a missing address field leaves FTagAddress
                            // null. For example, a list without ADDRESS later has FAddress forced
                            // off.
                            FTagBirthday = fields.FirstOrDefault(f => f.tag == "BIRTHDAY")?.tag ?? "BIRTHDAY";
                            FTagAddress = fields.FirstOrDefault(f => f.tag == "ADDRESS")?.tag;
                            FTagPhone = fields.FirstOrDefault(f => f.tag == "PHONE")?.tag ?? "PHONE";
                            // The gender tag is only looked up when it is unset or the
                            // placeholder; either "GENDER" or "SEX" is accepted, otherwise the
                            // placeholder stays.
                            if (string.IsNullOrEmpty(FTagGender) || FTagGender == TagGenderCreate)
                            {
                                FTagGender = fields.FirstOrDefault(f => f.tag == TagGenderDef || f.tag == "SEX")?.tag ?? TagGenderCreate;
                            }

                            if (fields.Any())
                            {
                                foreach (var basicName in BasicNames)
                                {
                                    // Only the first field matching each basic name is removed
                                    // from the list.
                                    var field = fields.FirstOrDefault(f => f.tag.ToUpper() == basicName);
                                    if (field != null)
                                    {
                                        fields.Remove(field);
                                    }
                                }
                            }
                            // Only fields of type "text" that remain after the removal are offered
                            // as free merge fields.
                            FreeMergeFields = new ObservableCollection<string>(fields.Where(f => f.type == "text")
                                .Select(f => f.tag).ToList());
                        }
                        else
                        {
                            // Without a list, every tag is blanked and gender mapping is turned
                            // off.
                            FTagPhone = FTagGender = FTagAddress = FTagBirthday = string.Empty;
                            FGender = false;
                            FreeMergeFields?.Clear();
                        }

                        // Each mapping flag is switched off when its tag is empty, so the checkbox
                        // cannot stay on without a target field.
                        if(FAddress && string.IsNullOrEmpty(FTagAddress))
                        {
                            FAddress = false;
                        }
                        if (FBirthday && string.IsNullOrEmpty(FTagBirthday))
                        {
                            FBirthday = false;
                        }
                        if (FPhone && string.IsNullOrEmpty(FTagPhone))
                        {
                            FPhone = false;
                        }

                    }), mergeFields);
                }
                catch (Exception ex)
                {
                    // Exceptions from the fetch are marshalled to the UI thread before being
                    // shown.
                    Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        CommonData.ErrorMessage(ex, "Merge fields");
                    }));
                }
            });
            task.Start();
            await task;
        }

        /// <summary>
        /// Enters editing state and refreshes the table-of-contents lists before fetching the
        /// available mailing lists; an error thrown by LoadMailLists leaves the state set to
        /// editing.
        /// </summary>
        private void SyncCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            State = ViewModelState.editing;
            TableOfContentViewModelManager?.RefreshLists();
            LoadMailLists();
        }
    }
}
