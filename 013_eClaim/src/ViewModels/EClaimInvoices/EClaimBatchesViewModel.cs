/*
 * Lists claim batches one page at a time, with an optional search by exact batch number, and lets
 * the user open or delete a batch. OnRefresh queries the database on a background task and builds
 * one BatchInfo summary per batch on the page. It then hands the results to the dispatcher thread,
 * which replaces Batches, restores the previous selection and picks the view template. A refresh
 * runs on construction, from either refresh command, and whenever a modification notification
 * arrives. Opening and deleting both re-read the batch's current status and take a document lock
 * on it before doing any work.
 */
using System;
using Client.Base.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Client.Base.Models;
using Client.Base.Resources;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels.Interfaces;
using Client.Base.Windows;
using CustomElements.Commands;
using eClaim.Models;
using UniversalCommunications.Locking;
using UniversalCommunications.Notifications;
using eClaim.Resources;
using Veldenia.Models;
using System.Data.SqlClient;
using Client.Base.Extensions;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Paging comes from the base class: From is treated as one-based and PageListSize as the page
    /// length, and OnRefresh turns them into Skip/Take offsets.
    /// </summary>
    public class EClaimBatchesViewModel : TableOfContentsNavigatedViewModel, IRefreshable
    {
        #region Commands
        /// <summary>
        /// Expects the clicked BatchInfo as the command argument, which the handler reads from
        /// DoWorkEventArgs.Argument.
        /// </summary>
        public ModelCommand EditOrPreviewCommand { get; } = new ModelCommand();

        /// <summary>
        /// Does the same work as RefreshCommand but is wired inline, so it can be triggered from
        /// outside this view.
        /// </summary>
        public ModelCommand ExternalRefreshCommand { get; } = new ModelCommand();
        /// <summary>
        /// Toolbar refresh: it updates the hyperlink menu's document counter before reloading with
        /// the current search text.
        /// </summary>
        public IconModelCommand RefreshCommand { get; } = new IconModelCommand()
        {
            Name = "Refresh",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/refresh-dark-blue.png", UriKind.Relative)),
        };
        public IconModelCommand PrintCommand { get; } = new IconModelCommand()
        {
            Name = "Print",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/print-dark-blue.png", UriKind.Relative)),
        };
        public IconModelCommand EditMemoCommand { get; } = new IconModelCommand()
        {
            Name = "Edit Memo",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/note_dark_blue.png", UriKind.Relative)),
        };
        #endregion

        #region Constructors/Methods
        
        private const string SearchViewTemplate = "EclaimsBatchesSearchViewTemplate";
        /// <summary>
        /// Chosen in OnRefresh only when search text is present and the page comes back empty.
        /// </summary>
        private const string SearchNoResultsViewTemplate = "EclaimsBatchesSearchNoResultsViewTemplate";
       
        public EClaimBatchesViewModel(
            Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "EClaimInvoices/EclaimsBatchesView.xaml";
            ViewTemplate = "EclaimsBatchesViewTemplate";
            SearchWatermarkText = "Search TELUS Batches";
            // The inherited remove command is relabelled here; its work is done in OnRemove.
            RemoveCommand.Name = "Delete";
            
            RefreshCommand.Executed += RefreshCommand_Executed;
            ExternalRefreshCommand.Executed += (sender, e) =>
            {
                (TableOfContentViewModelManager as IHyperlinkMenuViewModelManager)?.RefreshDocumentCounter();
                Refresh(SearchObject);
            };

            EditOrPreviewCommand.Executed += EditOrPreviewCommand_Executed;

            // Shows a loading template until the first refresh swaps in the real template on the
            // dispatcher thread.
            ModelTemplate = eClaim.Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "EclaimsInvoicesViewLoadingTemplate");

            Refresh(SearchObject);

            this.InvolveModificationListener();
            // Changes published on this channel reach OnObjectChanged, which reloads the list.
            StartModificationListener(EClaimCommandsModel.NewClaimName + "-" + "InvoceGeneralInfo/PaperWork");
        }

        #endregion

        #region Implementation of Invokable

        /// <summary>
        /// Returns any failure as a value instead of throwing; the result is null on success and
        /// also when the load stops early because the context is disposing.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = default(Exception);

            // Remembers the selected batch number so it can be reselected after the reload; 0
            // means nothing was selected.
            var _selectedBatchId = SelectedBatch?.BatchN ?? 0;
            string searchText = (search as string ?? String.Empty).TrimStart().TrimEnd();
            int searchInt = 0;
            // Text that is not a number leaves searchInt at 0, so a search for "abc" filters on
            // BatchN == 0. "  42 " is trimmed to "42" and matches batch 42.
            int.TryParse(searchText, out searchInt);
            // Converts the one-based From into a zero-based skip count, so From = 21 skips 20
            // rows.
            int @from = (From - 1);
            int totalCount = 0;
            int pageSize = PageListSize;
            // The task is created cold and started explicitly. totalCount and exception are
            // written inside it and read only after the await.
            Task task = new Task(() =>
            {
                using (var dbContext = new UniversalCPRContext())
                {
                    // Both queries are deferred IQueryables, and only the one chosen below is
                    // executed.
                    var batchesByDescData = dbContext.EClaimsBatches.OrderByDescending(item => item.BatchDate);
                    var filteredBatchesByDescData = dbContext.EClaimsBatches.Where(item => item.BatchN == searchInt).OrderByDescending(item => item.BatchDate);
                    var clientCharges = dbContext.ClientCaseCharges;

                    // Only headers with RequestType "Claim" count toward a batch's invoices,
                    // insurer, totals and date range.
                    var invoices = dbContext.eClaimInvoiceAndPredeterminationHeaders.Where(inv => inv.RequestType == "Claim");
                    try
                    {
                        IQueryable<EClaimsBatch> list = null;
                        // Every Disposing check ends the work silently, so the UI is left
                        // unchanged and the method returns no exception.
                        if (dbContext.Disposing)
                            return;
                        if (!String.IsNullOrEmpty(searchText))
                        {
                                list = filteredBatchesByDescData;
                                if (dbContext.Disposing)
                                    return;
                        }
                        else
                        {
                                list = batchesByDescData;
                                if (dbContext.Disposing)
                                    return;
                        }
                        List<EClaimsBatch> batches = new List<EClaimsBatch>();
                        if (dbContext.Disposing)
                            return;
                        if (list != null)
                        {
                            // Fetches one page, newest BatchDate first.
                            batches = list.Skip(from).Take(pageSize).ToList();
                            if (dbContext.Disposing)
                                return;
                        }
                        // Count runs as a separate query over the whole filtered set, so
                        // TotalCount covers every page, not just this one.
                        totalCount = list == null ? 0 : list.Count();
                        if (dbContext.Disposing)
                            return;
                        List<BatchInfo> batchesInfo = new List<BatchInfo>();
                        foreach (var batch in batches)
                        {
                            // Runs one invoice query per batch on the page, plus one charge query
                            // below, so cost grows with page size.
                            var batchInvoices = invoices.Where(inv => inv.BatchNo == batch.BatchN).ToList();
                            if (dbContext.Disposing)
                                return;
                            // For a batch with no invoices, insuranceCompany is null and All() is
                            // true, so Insurer ends up null. Bill-to values A, A give "A"; A, B
                            // give "All Insurers".
                            string insuranceCompany = batchInvoices.FirstOrDefault()?.BillTo;
                            if (dbContext.Disposing)
                                return;
                            bool allInvoicesForTheSameInsuranceCompany = batchInvoices.All(ins => ins.BillTo == insuranceCompany);
                            if (dbContext.Disposing)
                                return;
                            // An empty batch also counts as all drafts, which makes it deletable
                            // through IsSelectedBatchCanBeDeleted.
                            bool isAllInvoicesDrafts = batchInvoices.All(inv => inv.DocumentStatus == 0);
                            if (dbContext.Disposing)
                                return;
                            List<double> invoicesId = batchInvoices.Select(i => i.Id).ToList();
                            if (dbContext.Disposing)
                                return;
                            // The in-memory id list is sent to the query through Contains; charges
                            // without an InvoiceID are excluded.
                            List<ClientCaseCharge> charges = clientCharges.Where(charge => charge.InvoiceID.HasValue && invoicesId.Contains(charge.InvoiceID.Value)).ToList();
                            if (dbContext.Disposing)
                                return;
                            // With no charges, both dates are null, and each null date formats as
                            // an empty string, so ServicesRange reads " to ".
                            DateTime? minCaseChargeDate = charges.Any() ? charges.Min(c => c.ChargeDate) : default(DateTime?);
                            if (dbContext.Disposing)
                                return;
                            DateTime? maxCaseChargeDate = charges.Any() ? charges.Max(c => c.ChargeDate) : default(DateTime?);
                            if (dbContext.Disposing)
                                return;
                            // Invoices with no Amount are skipped rather than counted as zero.
                            double batchTotalInvoices = batchInvoices.Where(i => i.Amount.HasValue).Sum(i => i.Amount.Value);
                            if (dbContext.Disposing)
                                return;
                            batchesInfo.Add(new BatchInfo()
                            {
                                BatchN = batch.BatchN,
                                Creaded = batch.BatchDate,
                                Insurer = allInvoicesForTheSameInsuranceCompany ? insuranceCompany : "All Insurers",
                                ServicesRange = $"{$"{minCaseChargeDate:MMM dd, yyyy}"} to {maxCaseChargeDate:MMM dd, yyyy}",
                                InvoiceCount = batchInvoices.Count,
                                IsAllInvoicesDrafts = isAllInvoicesDrafts,
                                Total = batchTotalInvoices
                            });
                        }
                        if (dbContext.Disposing)
                            return;
                        // BeginInvoke queues the UI update and returns at once, so the awaited
                        // task can finish before Batches is replaced.
                        Dispatcher.BeginInvoke(
                            new Action<IEnumerable<Veldenia.Models.EClaimsBatch>, int>((IEnumerable<Veldenia.Models.EClaimsBatch> batchesInfoArg, int selectedBatchIdArg) =>
                            {
                                SearchHeader = SearchResultText;
                                Batches = new ObservableCollection<BatchInfo>(batchesInfo);
                                // The previous selection is restored by batch number; if that
                                // batch is no longer on this page, SelectedBatch becomes null.
                                SelectedBatch = Batches.FirstOrDefault(item => item.BatchN == selectedBatchIdArg);
                                TotalCount = totalCount;
                                // Index of the last row shown. With from 20, page size 20 and 45
                                // rows in total, a full page gives 40 < 45, so To is 40. The last
                                // page (from 40, 5 rows) gives 45, which is not below 45, so To is
                                // 45.
                                To = (from + Batches.Count() < totalCount) ? from + pageSize : totalCount;
                                // Without search text the normal template is always used, even for
                                // an empty list.
                                ModelTemplate = !string.IsNullOrEmpty(searchText) ?
                                    eClaim.Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, (Batches.Any() ? ViewTemplate : SearchNoResultsViewTemplate)) :
                                    eClaim.Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                                OnLoaded();
                            }),
                            batches, _selectedBatchId);
                    }
                    catch (Exception ex)
                    {
                        // Captured and returned after the await so the base class can handle it.
                        exception = ex;
                    }
                }});
            task.Start();
            await task;
            return exception;
        }

        /// <summary>
        /// Re-reads the selection first; a null result means the batch no longer exists, and then
        /// only the notify and counter steps run.
        /// </summary>
        protected override void OnRemove(object commandParameter)
        {
            SelectedBatch = ECalimCommonMethods.GetDocumentCurrentStatus(SelectedBatch);
            if (SelectedBatch != null)
            {
                Locker locker = CreateLocker();
                // A non-null message means the lock was refused, and the method returns before
                // deleting, notifying or unlocking.
                var lastErrorMessage = TableOfContentsViewModel.Lock(locker,
                    eClaim.Resources.CommonData.CreateDocumentId("Batch", $"{SelectedBatch.BatchN}"),
                    true);
                if (lastErrorMessage != null)
                    return;
                // Each invoice is removed on its own, and only successful removals are logged.
                IEnumerable<eClaimInvoiceAndPredeterminationHeader> allInvoicesOfTheBatch = ECalimCommonMethods.InvoicesToDelete(SelectedBatch.BatchN);
                foreach (eClaimInvoiceAndPredeterminationHeader invoice in allInvoicesOfTheBatch)
                {
                    bool invoiceRemoved = EClaimBatchPreViewViewModel.RemoveClaim(invoice);
                    if (invoiceRemoved)
                        LogManager.AddItemToLog("InvoceGeneralInfo", $"{invoice.Id}", GeneralLogCategory, EClaimCommandsModel.NewClaimName, $"{invoice.RequestType} No {invoice.Id} is {LogAction}.");
                }
                // The batch row is deleted only once no claims remain in it, so if any invoice
                // fails to delete, the batch is kept.
                if (!ECalimCommonMethods.IsAnyClaimsInBatch(SelectedBatch.BatchN))
                {
                    EClaimBatchPreViewViewModel.DeleteBatch(SelectedBatch.BatchN);
                    LogManager.AddItemToLog("EClaimsBatch", $"{SelectedBatch.BatchN}", GeneralLogCategory, EClaimCommandsModel.NewClaimName, $"Batch No {SelectedBatch.BatchN} is {LogAction}.");
                }
                locker.Unlock();
            }
            // Runs whether or not anything was deleted.
            Notify(true);
            (TableOfContentViewModelManager as IHyperlinkMenuViewModelManager)?.RefreshDocumentCounter();
        }

        #endregion

        #region Private Methods
        protected override void OnObjectChanged(NotificationCommand command)
        {
            // Invoke blocks the notifying caller until the refresh has been started on the
            // dispatcher thread.
            Dispatcher.Invoke(() =>
            {
                RefreshCommand.Execute(null);
            });
        }

        private void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            (TableOfContentViewModelManager as IHyperlinkMenuViewModelManager)?.RefreshDocumentCounter();
            Refresh(SearchObject);
        }

        private void EditOrPreviewCommand_Executed(object sender, DoWorkEventArgs e)
        {
            BatchInfo selectedItem = e.Argument as BatchInfo;
            // Re-reads the batch so the preview works on its current state; null means it was
            // removed elsewhere.
            selectedItem = ECalimCommonMethods.GetDocumentCurrentStatus(selectedItem);
            if (selectedItem == null)
            {
                // Reloads so the vanished batch disappears from the list.
                RefreshCommand.Execute(null);
                return;
            }

            Locker locker = CreateLocker();
            // Uses the same "Batch" document id as OnRemove, so opening and deleting the same
            // batch compete for one lock.
            var lastErrorMessage = TableOfContentsViewModel.Lock(locker,
                eClaim.Resources.CommonData.CreateDocumentId("Batch", $"{selectedItem.BatchN}"),
                true);
            if (lastErrorMessage != null)
                return;

            // The lock is not released here; it is handed to the preview view model through its
            // Locker property.
            SeparateWindow window = OwnerWindow.CreateSeparateWindow(separateWindow =>
            {
                EClaimBatchPreViewViewModel viewModel = new EClaimBatchPreViewViewModel(separateWindow, TableOfContentViewModelManager, selectedItem.BatchN)
                {
                    Locker = locker,
                };

                return viewModel;
            });

            // The window is shown only if one was created.
            window?.Show();
        }
        #endregion
        #region Dependency properties
        /// <summary>
        /// Replaced as a whole collection on each refresh rather than edited in place.
        /// </summary>
        public static readonly DependencyProperty BatchesProperty = DependencyProperty.Register(
            "Batches",
            typeof(ObservableCollection<BatchInfo>),
            typeof(EClaimBatchesViewModel),
            new PropertyMetadata());

        public ObservableCollection<BatchInfo> Batches
        {
            get => (ObservableCollection<BatchInfo>)GetValue(BatchesProperty);
            set => SetValue(BatchesProperty, value);
        }

        /// <summary>
        /// The change callback sets the delete flag from the new batch's draft status and sets the
        /// confirmation label. Clearing the selection leaves the previous flag value unchanged.
        /// </summary>
        public static readonly DependencyProperty SelectedBatchProperty = DependencyProperty.Register(
            "SelectedBatch",
            typeof(BatchInfo),
            typeof(EClaimBatchesViewModel),
            new PropertyMetadata(
            (d, e) =>
            {
                EClaimBatchesViewModel viewModel = d as EClaimBatchesViewModel;
                if(viewModel == null || e.NewValue == null) 
                    return;
                viewModel.IsSelectedBatchCanBeDeleted = ((BatchInfo)e.NewValue).IsAllInvoicesDrafts;
                viewModel.ConfirmationItemName = "Batch";

            }));

        public BatchInfo SelectedBatch
        {
            get => (BatchInfo)GetValue(SelectedBatchProperty);
            set => SetValue(SelectedBatchProperty, value);
        }

        public static readonly DependencyProperty IsSelectedBatchCanBeDeletedProperty = DependencyProperty.Register(
            "IsSelectedBatchCanBeDeleted",
            typeof(bool),
            typeof(EClaimBatchesViewModel),
            new PropertyMetadata());

        /// <summary>
        /// True only when every claim in the selected batch has DocumentStatus 0, as computed in
        /// OnRefresh.
        /// </summary>
        public bool IsSelectedBatchCanBeDeleted
        {
            get => (bool)GetValue(IsSelectedBatchCanBeDeletedProperty);
            set => SetValue(IsSelectedBatchCanBeDeletedProperty, value);
        }

        #endregion

    }
}
