/*
 * Builds a dashboard of broadcasts grouped into scheduled, processing, completed and draft
 * sections, each capped at ten rows, and opens a selected broadcast in an editor window. The
 * constructor sets up the view template, makes sure a shared notification id exists, loads the
 * data once and then starts a modification listener. OnRefresh queries the database on a
 * background task and stops early if the context starts disposing. It then posts the combined list
 * to the dispatcher, which replaces the collection and restores the previous selection by
 * broadcast ID. OnEdit locks a broadcast that is not completed before opening an email or SMS
 * editor, while a completed broadcast opens modally without a lock.
 */
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.Windows;
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using DaltaVel.ViewModels.AbstractLayer;
using System.Threading.Tasks;
using Client.Base.ViewModels.Interfaces;
using System.Windows;
using Veldenia.Models;
using System.Collections.ObjectModel;
using DaltaVel.Resources;
using DaltaVel.Controls;
using Telerik.Windows.Controls;
using BroadcastServiceLib.POCO;
using System.ComponentModel;
using System.Windows.Threading;
using Client.Base.Extensions;

namespace DaltaVel.ViewModels
{
    /// <summary>
    /// Passes itself as the manager to each editor view model it creates, so those editors get this
    /// dashboard's refresh and menu members through the implemented interfaces.
    /// </summary>
    public class BroadcastsDashboardViewModel : AbstractTableOfContentsViewModel, IRefreshable, ITableOfContentViewModelManager, Client.Base.ViewModels.IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// Lets outside code ask for a reload; its handler refreshes with a null search object.
        /// </summary>
        public ModelCommand ExternalRefreshCommand { get; } = new ModelCommand();

        public BroadcastsDashboardViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "Broadcasts/BroadcastsDashboardView.xaml";
            ViewTemplate = "BroadcastsDashboardViewTemplate";
            ExternalRefreshCommand.Executed += ExternalRefreshCommand_Executed;
            // The template lookup reads both properties set just above, so those two assignments
            // must run first.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            // NotificationObjectId is static on BroadcastsViewModel, so it is filled once and then
            // shared with that class; a database named "Main" gives "Broadcasts-Main". It must be
            // set before StartModificationListener reads it below.
            if (String.IsNullOrEmpty(BroadcastsViewModel.NotificationObjectId))
            {
                var db = DbContext.GetDatabaseName();
                BroadcastsViewModel.NotificationObjectId = "Broadcasts-" + db;
            }
            // The first load runs here, before the listener starts, so the view has data without
            // waiting for a change notification.
            Refresh(this.SearchObject);
            InvolveModificationListener();
            StartModificationListener(BroadcastsViewModel.ModifierId, BroadcastsViewModel.NotificationObjectId);
        }

        private void ExternalRefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            Refresh(null);
        }

        public string ViewTemplateAddress { get { return ResourceHelper.ViewTemplateAddress; } }

        /// <summary>
        /// These are dependency properties so bindings see new values; each refresh assigns a whole
        /// new collection instead of changing the old one.
        /// </summary>
        public static readonly DependencyProperty DashboardCollectionProperty = DependencyProperty.Register("DashboardCollection", typeof(ObservableCollection<Veldenia.Models.GroupedBroadcastItem>), typeof(BroadcastsDashboardViewModel), null);
        public static readonly DependencyProperty SelectedDashboardProperty = DependencyProperty.Register("SelectedDashboard", typeof(Veldenia.Models.GroupedBroadcastItem), typeof(BroadcastsDashboardViewModel), null);

        public ObservableCollection<Veldenia.Models.GroupedBroadcastItem> DashboardCollection
        {
            get { return (ObservableCollection<Veldenia.Models.GroupedBroadcastItem>)GetValue(DashboardCollectionProperty); }
            set { SetValue(DashboardCollectionProperty, value); }
        }

        public Veldenia.Models.GroupedBroadcastItem SelectedDashboard
        {
            get { return (Veldenia.Models.GroupedBroadcastItem)GetValue(SelectedDashboardProperty); }
            set { SetValue(SelectedDashboardProperty, value); }
        }

        /// <summary>
        /// Explicit interface member that hands out the base class Dispatcher.
        /// </summary>
        Dispatcher Client.Base.ViewModels.IHyperlinkMenuViewModelManager.Dispatcher
        {
            get { return base.Dispatcher; }
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            // Read on the calling thread, because WPF dependency properties can only be read on
            // their owning thread. With nothing selected this is null, so no item matches later
            // and the selection clears.
            var idSelected = SelectedDashboard?.Broadcast.ID;

            Exception exception = null;

            // Any exception is stored and returned instead of thrown. An early return on disposal
            // leaves the result null and the collection unchanged.
            Task task = new Task(() =>
            {
                var dbContext = DbContext;

                try
                {
                    // Draft Broadcasts: regular, non-scheduled broadcasts
                    if (dbContext.Disposing)
                        return;
                    // Drafts are the ten most recently run, taken by LastRunDate descending, then
                    // shown in alphabetical order by Description.
                    var listBroadcast = DbContext.EM_Broadcast.Where(x => x.InvoiceID == 0 && x.ReportId == null && x.Schedule == null && x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Draft).OrderByDescending(i => i.LastRunDate).ToList();

                    if (dbContext.Disposing)
                        return;
                    var itemsArrayDraft = listBroadcast.Take(10).OrderBy(x => (x.Description)).Select(item => new GroupedBroadcastItem() { BroadcastType = "Draft broadcasts", Broadcast = item }).ToList();

                    if (dbContext.Disposing)
                        return;
                    // Scheduled Broadcasts: non-paused non-processed scheduled broadcasts
                    var listScheduledBroadcast = DbContext.EM_Broadcast.Where(x => x.InvoiceID == 0 && x.ReportId == null && x.Schedule != null && x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Schedule).OrderByDescending(i => i.LastRunDate).ToList();
                    if (dbContext.Disposing)
                        return;
                    // Takes the ten most recently run scheduled broadcasts; the ScheduledComparer
                    // sort below sets their final order.
                    var itemsArray = listScheduledBroadcast.Take(10).OrderBy(i => i.LastRunDate).ToList();
                    if (dbContext.Disposing)
                        return;
                    itemsArray.Sort(new ScheduledComparer());
                    if (dbContext.Disposing)
                        return;
                    var itemsArrayScheduled = itemsArray.Select(item => new GroupedBroadcastItem() { BroadcastType = "Scheduled broadcasts", Broadcast = item }).ToList();

                    /// Completed broadcasts 
                    if (dbContext.Disposing)
                        return;
                    var listCompleted = DbContext.EM_Broadcast.Where(x => x.InvoiceID == 0 && x.ReportId == null && x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Done).OrderByDescending(i => i.LastRunDate).ToList();
                    if (dbContext.Disposing)
                        return;
                    // IsBad is true when any recipient failed. For each failed recipient, Errors
                    // takes the ProcessingError of the first email-queue row matching the
                    // broadcast ID, that recipient's PatientID and RefObject "Broadcast". Empty or
                    // missing texts are dropped and the rest are joined with newlines: texts "A",
                    // "" and "B" give "A" and then "A" + NewLine + "B".
                    var itemsArrayCompleted = listCompleted.Take(10).Select(item =>
                                new GroupedBroadcastItem()
                                {
                                    BroadcastType = "Completed broadcasts",
                                    Broadcast = item,
                                    IsBad = item.EM_BroadcastRecipients.Any(r => r.IsSuccess == false),
                                    Errors = item.EM_BroadcastRecipients.Where(r => r.IsSuccess == false)
                                                    .Select(r => DbContext.EM_EmailQueue.FirstOrDefault(m => m.RefID == item.ID && m.ClientID == r.PatientID && m.RefObject == "Broadcast")?.ProcessingError)
                                                    .Where(s => !string.IsNullOrEmpty(s))
                                                    .ToArray()
                                                    .Aggregate("", (string current, string elem) => current + (current == "" ? "" : Environment.NewLine) + elem)
                                }).ToList();

                    /// Processing broadcasts
                    if (dbContext.Disposing)
                        return;
                    // Pending and Processing share one section and get the same failure enrichment
                    // as completed broadcasts.
                    var listInProgressProcessing = DbContext.EM_Broadcast.Where(x => x.InvoiceID == 0 && x.ReportId == null && ((x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Pending) || (x.Status == (int)BroadcastServiceLib.Model.BroadcastStatus.Processing))).OrderByDescending(i => i.LastRunDate).ToList();
                    if (dbContext.Disposing)
                        return;
                    var itemsArrayProcessing = listInProgressProcessing.Take(10).Select(item =>
                                new GroupedBroadcastItem()
                                {
                                    BroadcastType = "Processing broadcasts",
                                    Broadcast = item,
                                    IsBad = item.EM_BroadcastRecipients.Any(r => r.IsSuccess == false),
                                    Errors = item.EM_BroadcastRecipients.Where(r => r.IsSuccess == false)
                                                    .Select(r => DbContext.EM_EmailQueue.FirstOrDefault(m => m.RefID == item.ID && m.ClientID == r.PatientID && m.RefObject == "Broadcast")?.ProcessingError)
                                                    .Where(s => !string.IsNullOrEmpty(s))
                                                    .ToArray()
                                                    .Aggregate("", (string current, string elem) => current + (current == "" ? "" : Environment.NewLine) + elem)
                                }).ToList();

                    // The section order shown is scheduled, processing, completed and then drafts,
                    // whatever order the queries ran in.
                    var itemsAll = new List<GroupedBroadcastItem>();
                    if (itemsArrayScheduled.Count > 0)
                        itemsAll.AddRange(itemsArrayScheduled);
                    if (itemsArrayProcessing.Count > 0)
                        itemsAll.AddRange(itemsArrayProcessing);
                    if (itemsArrayCompleted.Count > 0)
                        itemsAll.AddRange(itemsArrayCompleted);
                    if (itemsArrayDraft.Count > 0)
                        itemsAll.AddRange(itemsArrayDraft);

                    // BeginInvoke only queues the update, so the task, and OnRefresh with it, can
                    // finish before the collection is replaced. The selection is matched by ID,
                    // not by position, so it is still found after the broadcast moves to another
                    // section.
                    Dispatcher.BeginInvoke(new Action<List<GroupedBroadcastItem>>(argDashboardItems =>
                    {
                        DashboardCollection = new ObservableCollection<GroupedBroadcastItem>(argDashboardItems);

                        SelectedDashboard = DashboardCollection.FirstOrDefault(d => d.Broadcast.ID == idSelected);
                    }), itemsAll);
                }
                catch (Exception e)
                {
                    exception = e;
                }
            });
            task.Start();

            await task;

            return exception;
        }


        protected override void OnEdit(object commandParameter)
        {
            // A parameter that is not a GroupedBroadcastItem, or one without a Broadcast, makes
            // the method return without doing anything.
            var selectedGroup = commandParameter as GroupedBroadcastItem;
            var selectedBroadcast = selectedGroup?.Broadcast;

            if (selectedBroadcast == null)
                return;

            // Any status at or above Done is treated as complete: no lock is taken, and the
            // window opens modally with a "Close" button.
            var isCompleted = selectedBroadcast.Status >= (int)BroadcastServiceLib.Model.BroadcastStatus.Done;
            // Only a broadcast that is not completed gets a locker; completed ones are opened
            // read-only with a null locker.
            var locker = isCompleted ? null : CreateLocker();

            if (!isCompleted)
            {
                // The document id is built from "Broadcast" and the broadcast ID. A non-null
                // result from Lock means the lock was not obtained, so no editor opens.
                var lockResult = Lock(Locker, CommonData.CreateDocumentId("Broadcast", selectedBroadcast.ID.ToString()), true);

                if (lockResult != null)
                    return;
            }

            SeparateWindow window = null;

            // Only Email and SMS have editors; any other delivery type leaves window null and
            // nothing is shown.
            switch (selectedBroadcast.EnumDeliveryType)
            {
                case DeliveryType.Email:
                    // The editor gets the locker, which is null when completed, and a discard
                    // button labelled "Close" for completed broadcasts or "Discard changes"
                    // otherwise.
                    window = OwnerWindow.CreateSeparateWindow((subWindow) => new BroadcastCreateEditEmailViewModel(subWindow, this, selectedBroadcast) { Locker = locker, DiscardCommand = { Name = isCompleted ? "Close" : "Discard changes" } });                    
                    break;
                case DeliveryType.SMS:
                    window = OwnerWindow.CreateSeparateWindow((subWindow) => new BroadcastCreateEditSMSViewModel(subWindow, this, selectedBroadcast) { Locker = locker, DiscardCommand = { Name = isCompleted ? "Close" : "Discard changes" } });                    
                    break;
            }

            // Completed broadcasts open modally and block the dashboard; editable ones open
            // modeless.
            if (isCompleted)
                window?.ShowDialog();
            else
                window?.Show();
        }

        /// <summary>
        /// Public reload with a null search object, the same as the external refresh command.
        /// </summary>
        public void RefreshLists()
        {
            Refresh(null);
        }

        public void RefreshDocumentCounter()
        {
            // Nothing to do
        }
    }
}
