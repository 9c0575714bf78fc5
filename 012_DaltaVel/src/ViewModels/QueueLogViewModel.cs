/*
 * Shows queue-log entries in a paged, searchable, sortable list and lets the user open an entry or
 * correct its recipient address. A refresh filters, counts, sorts and slices the data on a
 * background task, then posts the page to the dispatcher, which updates the bound list, counters,
 * selection and template. Correcting an address either clones an entry that was sent or requeues a
 * failed one in place. The change is saved with a notification command, and the matching client's
 * contact field is then updated where possible. A static notification id, derived from the app id
 * and database name, is shared by every instance's modification listener.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Dynamic;
using System.Threading.Tasks;
using System.Windows;
using BroadcastServiceLib.Model;
using Client.Base;
using Client.Base.Dialogs;
using Client.Base.Extensions;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using CustomElements.Extensions;
using Veldenia.Models;
using DaltaVel.Dialogs;
using DaltaVel.Resources;
using UniversalCommunications.Notifications;
using Action = UniversalCommunications.Notifications.NotificationCommand.Actions;
using BroadcastServiceLib;

namespace DaltaVel.ViewModels
{
    public class QueueLogViewModel : TableOfContentsNavigatedViewModel, 
        ITableOfContentViewModelManager, 
        IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// Template used when a search returns rows; the next constant is used when a search
        /// returns nothing.
        /// </summary>
        private const string SearchViewTemplate = "QueueLogSearchViewTemplate";
        private const string SearchNoResultsViewTemplate = "QueueLogSearchNoResultsViewTemplate";

        /// <summary>
        /// Passed to the save and clone calls so that each change is announced under the shared
        /// notification id with the notify action.
        /// </summary>
        private readonly NotificationCommand _modifyCommand;

        public static string NotificationObjectId { get; set; }

        public static readonly DependencyProperty LogItemsProperty =
            DependencyProperty.Register(nameof(LogItems), typeof(ObservableCollection<eBroadcastQueueLogItem>),
                typeof(QueueLogViewModel), null);
        public ObservableCollection<eBroadcastQueueLogItem> LogItems
        {
            get => (ObservableCollection<eBroadcastQueueLogItem>)GetValue(LogItemsProperty);
            set => SetValue(LogItemsProperty, value);
        }

        public static readonly DependencyProperty SelectedLogItemProperty =
            DependencyProperty.Register(nameof(SelectedLogItem), typeof(eBroadcastQueueLogItem),
                typeof(QueueLogViewModel), null);
        public eBroadcastQueueLogItem SelectedLogItem
        {
            get => (eBroadcastQueueLogItem)GetValue(SelectedLogItemProperty);
            set => SetValue(SelectedLogItemProperty, value);
        }

        public IconModelCommand RefreshCommand { get; } =
            new IconModelCommand
            {
                Name = "Refresh",
                Icon = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri("/eBroadcast;component/Resources/Images/DarkBlue/refresh.png", UriKind.Relative))
            };
        public ModelCommand ViewCommand { get; set; } = new ModelCommand();
        public ModelCommand CorrectCommand { get; } = new ModelCommand();

        public QueueLogViewModel(
            Window ownerWindow, 
            ITableOfContentViewModelManager tableOfContentViewModelViewManager) 
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            SearchWatermarkText = "Search Q-Log by email or phone";
            TemplatesResourceDictionary = "QueueLog/QueueLogView.xaml";
            ViewTemplate = "QueueLogViewTemplate";

            RefreshCommand.Executed += RefreshCommand_Executed;
            ViewCommand.Executed += ViewCommandOnExecuted;
            CorrectCommand.Executed += CorrectCommandOnExecuted;

            // The loading template stays in place until a refresh callback swaps in a list
            // template.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            Refresh(SearchObject);

            string databaseName = DbContext.GetDatabaseName();

            // The id is built only while it is empty, so the first instance in the process fixes
            // it for every later one.
            if (string.IsNullOrWhiteSpace(NotificationObjectId))
            {
                NotificationObjectId = $"{CommonData.AppId}-QueueLog-{databaseName}";
            }
            // The listener is set up before it is started on the shared id.
            InvolveModificationListener();
            StartModificationListener(NotificationObjectId);

            _modifyCommand = new NotificationCommand(BroadcastsViewModel.ModifierId, NotificationObjectId,
                Environment.MachineName, CommonData.User.UserName,
                CommonData.AppId, NotificationCommand.Actions.notify);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            // From is a 1-based row number, and this converts it to a skip count. For example,
            // From 21 skips 20 rows.
            int from = From > 0 ? From - 1 : 0;
            int totalCount = 0;

            // A null or non-string search becomes an empty string, which means no filter.
            string searchText = (search as string ?? string.Empty).TrimStart().TrimEnd();
            // The selection and page size are read here on the UI thread, because dependency
            // properties cannot be read from the background task.
            long? idSelected = SelectedLogItem?.ID;
            int pageSize = PageListSize;

            Task refreshTask = new Task(() =>
            {
                try
                {
                    UniversalCPRContext dbContext = DbContext;
                    // When the context is being disposed, the task returns quietly: no UI update
                    // is posted and no exception is reported.
                    if (dbContext.Disposing) return;

                    // A search matches rows whose patient name or recipient address contains the
                    // trimmed text.
                    System.Collections.Generic.IEnumerable<eBroadcastQueueLogItem> queueLogItems
                        = !string.IsNullOrEmpty(searchText)
                            ? dbContext.eBroadcastQueueLogItems.Where(
                                item => item.PatientName.Contains(searchText) ||
                                        item.ToSendTo.Contains(searchText))
                            : dbContext.eBroadcastQueueLogItems;

                    if (dbContext.Disposing) return;

                    var resultsItems = new System.Collections.Generic.List<eBroadcastQueueLogItem>();

                    // The total is counted over all matching rows, before paging.
                    totalCount = queueLogItems.Count();
                    if(queueLogItems.Any())
                    {
                        // With no user sort, rows are ordered newest first by TimeStamp; otherwise
                        // the chosen sort is used. Both branches load every matching row, so Skip
                        // and Take run in memory.
                        var orderedQueueLogItems =
                            (!IsSorted
                                ? queueLogItems.OrderByDescending(item => item.TimeStamp).ToList()
                                : queueLogItems.OrderBy(SortBy<eBroadcastQueueLogItem>()).ToList());
                        
                        if (dbContext.Disposing) return;

                        resultsItems =
                            orderedQueueLogItems
                                .Skip(from)
                                .Take(pageSize)
                                .ToList();
                    }

                    // BeginInvoke only queues the UI update, so the task, and therefore OnRefresh,
                    // can finish before LogItems changes.
                    Dispatcher.BeginInvoke(
                        (Action<System.Collections.Generic.IEnumerable<eBroadcastQueueLogItem>>)
                            (argQueueLogItems =>
                            {
                                SearchHeader = SearchResultText;
                                LogItems = new ObservableCollection<eBroadcastQueueLogItem>(argQueueLogItems);
                                // The previous selection is restored by ID if that row is still on
                                // the page; otherwise the selection becomes null.
                                SelectedLogItem = LogItems.FirstOrDefault(t => t.ID == idSelected);
                                TotalCount = totalCount;
                                // To is the last row number shown. With 50 rows and a page size of
                                // 20, skipping 20 and getting 20 gives 40 < 50, so To is 40. On
                                // the last page, skipping 40 and getting 10 gives 50, so To
                                // becomes 50.
                                To = (from + LogItems.Count() < totalCount)
                                    ? from + pageSize
                                    : totalCount;

                                // An empty result sets From to 0. Otherwise From is raised to at
                                // least 1.
                                if (To == 0)
                                    From = 0;
                                else if (From == 0)
                                    From = 1;

                                DataTemplate refreshedModel =
                                    !string.IsNullOrEmpty(searchText)
                                        ? ResourceHelper.GetViewModelTemplate(
                                            TemplatesResourceDictionary,
                                            LogItems.Any() ? SearchViewTemplate : SearchNoResultsViewTemplate)
                                        : ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary,
                                            ViewTemplate);

                                // The template is replaced only when its TemplateSign resource
                                // differs, so a refresh that changes no view keeps the current
                                // one.
                                if (ModelTemplate == null || !ModelTemplate.EqualsByResource(refreshedModel,
                                    "TemplateSign"))
                                {
                                    ModelTemplate = refreshedModel;
                                }

                                SetSortedColumns();
                            }), resultsItems);
                }
                catch (Exception ex)
                {
                    // Failures in the background work are returned to the caller instead of
                    // thrown. Errors inside the posted dispatcher callback are not caught here.
                    exception = ex;
                }
            });

            // A task created cold and then started runs on the default scheduler; awaiting it
            // waits for the query work but not for the posted UI update.
            refreshTask.Start();
            await refreshTask;

            return exception;
        }

        private void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // A manual refresh returns to the first page.
            From = 1;
            Refresh(SearchObject);
        }

        /// <summary>
        /// Any new search value is stored, but this method refreshes only when the search is
        /// cleared.
        /// </summary>
        protected override void OnSearch(DependencyPropertyChangedEventArgs e)
        {
            SearchObject = e.NewValue;
            if (string.IsNullOrEmpty((string)SearchObject))
                Refresh(SearchObject);
        }

        private void ViewCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            if (SelectedLogItem == null) return;

            // The queue entry shares its ID with the log row. The client is null when the entry
            // has no matching client.
            EM_EmailQueue queueItem = DbContext.EM_EmailQueue.FirstOrDefault(t => t.ID == SelectedLogItem.ID);

            double? clientId = queueItem?.ClientID;
            Veldenia.Models.Client client = DbContext.Clients.FirstOrDefault(c => c.client_id == clientId);

            // Show is skipped when no window was created.
            OwnerWindow.CreateSeparateWindow(window => new QueueItemViewModel(window, this, queueItem, client))
                ?.Show();
        }

        private void CorrectCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            // The row to correct comes from the command argument, not from the current selection.
            eBroadcastQueueLogItem logItem = e.Argument as eBroadcastQueueLogItem;
            if (logItem == null) return;

            // A missing ClientID becomes 0, which makes the client update below search by the old
            // address instead.
            double clientId = logItem.ClientID ?? 0;
            string oldAddress = logItem.ToSendTo;

            EM_EmailQueue model = DbContext.EM_EmailQueue.FirstOrDefault(m => m.ID == logItem.ID);
            if (model == null) return;

            bool isEmail = model.EnumDeliveryType == DeliveryType.Email;

            CorrectMailItemAddress inputDialog = new CorrectMailItemAddress
            {
                Owner = OwnerWindow,
                SendTo = oldAddress,
                IsEmail = isEmail,
                IsCorrectEnabled = true
            };

            if (inputDialog.ShowDialog() != true)
                return;

            string newAddress = inputDialog.Result?.Trim();
            // Both sides are trimmed before comparing. Confirmation is asked only when the address
            // actually changed, so resending to the same address happens without a prompt.
            bool isNewAddress = model.SendTo?.Trim() != newAddress;

            if (isNewAddress)
            {
                if (!CommonData.Confirm(
                    $"Fix the {(isEmail ? "email address" : "mobile phone")} and resend ?",
                    "Resend"))
                    return;
            }

            // A successful entry is cloned to a new queue entry with the new address. A failed one
            // is reset in place: its error and processing time are cleared and Created is
            // restamped.
            if (logItem.IsOk)
            {
                EmailQueueHelper.CloneEmailQueue(DbContext, model, newAddress,
                    ModificationListener, _modifyCommand);
            }
            else
            {
                model.SendTo = newAddress;
                model.ProcessingError = null;
                model.ProcessedOn = null;
                model.Created = DateTime.Now;
            }
            DbContext.SaveChanges(ModificationListener, _modifyCommand);

            // Client contact data is touched only when the address changed and an old address was
            // known.
            if (isNewAddress && !string.IsNullOrEmpty(oldAddress))
            {
                // try to correct address for client
                try
                {
                    // The client is found by ID when one is known. Otherwise it is found by the
                    // old address in the field that matches the delivery type. If several clients
                    // match, SingleOrDefault throws, the empty catch swallows it, and no client is
                    // changed.
                    Veldenia.Models.Client client = clientId > 0
                        ? DbContext.Clients.FirstOrDefault(c => c.client_id == clientId)
                        : DbContext.Clients.SingleOrDefault(
                            c => isEmail && c.Email == oldAddress || !isEmail && c.MobilePhone == oldAddress);

                    if (client != null)
                    {
                        if (isEmail)
                            client.Email = newAddress;
                        else
                            client.MobilePhone = newAddress;

                        DbContext.SaveChanges();
                    }
                }
                catch
                {
                    // do nothing
                }
            }

            // The list reload passes null as the search.
            RefreshLists();
        }

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        public void RefreshDocumentCounter()
        {
        }

        public void RefreshLists()
        {
            // A null search reaches OnRefresh as empty text, so the list reloads without a filter.
            Refresh(null);
        }
    }
}
