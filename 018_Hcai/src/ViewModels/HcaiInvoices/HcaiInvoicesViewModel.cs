/*
 * Shows one HCAI queue's forms as a paged, sortable list and runs batch actions on the chosen
 * rows. Each refresh loads every current-status form on a background task. Select narrows the rows
 * by the queue's statuses, the archive mode and the advanced search, and the result is sorted and
 * cut to the current page. The page and counters then reach the bound properties through the
 * dispatcher. Batch commands open a modal progress dialog for the ticked rows and reload
 * afterwards; print takes the selection or the whole page.
 */
namespace Hcai.ViewModels.HcaiInvoices
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using Pelterel.HcaiPms.Client.Enums;
    using Client.Base.Extensions;
    using Client.Base.ViewModels;
    using Client.Base.ViewModels.AbstractLayer;
    using CustomElements.Commands;
    using Dialogs;
    using DbWork;
    using Hcai.Models;
    using Hcai.Report;
    using Hcai.Resources;
    using ViewModels.Previews;

    /// <summary>
    /// List of one queue's forms: rows, selection, advanced search, and the batch actions
    /// (submit, sync, adjuster response, overwrite reply, archive) the selection allows.
    /// </summary>
    public class HcaiInvoicesViewModel : TableOfContentsNavigatedViewModel
    {
        /// <summary>
        /// Holds the rows of the current page only; the full filtered set is kept in _allItems.
        /// </summary>
        public static readonly DependencyProperty InvoicesProperty = DependencyProperty.Register(nameof(Invoices), typeof(List<HcaiTableLineVm>), typeof(HcaiInvoicesViewModel), new PropertyMetadata(new List<HcaiTableLineVm>()));
        public static readonly DependencyProperty IsSelectedAllProperty = DependencyProperty.Register(nameof(IsSelectedAll), typeof(bool?), typeof(HcaiInvoicesViewModel), new PropertyMetadata(false));
        /// <summary>
        /// These flags are cleared with the selection after every reload.
        /// </summary>
        public static readonly DependencyProperty IsSelectedInvoiceProperty = DependencyProperty.Register(nameof(IsSelectedInvoice), typeof(bool), typeof(HcaiInvoicesViewModel));
        public static readonly DependencyProperty IsSelectedSyncInvoiceProperty = DependencyProperty.Register(nameof(IsSelectedSyncInvoice), typeof(bool), typeof(HcaiInvoicesViewModel));
        public static readonly DependencyProperty IsSearchActiveAdjustsProperty = DependencyProperty.Register(nameof(IsSearchActiveAdjusts), typeof(bool), typeof(HcaiInvoicesViewModel));
        public static readonly DependencyProperty IsSearchInActiveAdjustsProperty = DependencyProperty.Register(nameof(IsSearchInActiveAdjusts), typeof(bool), typeof(HcaiInvoicesViewModel));
        public static readonly DependencyProperty IsSearchOnlyReady2SubmitProperty = DependencyProperty.Register(nameof(IsSearchOnlyReady2Submit), typeof(bool), typeof(HcaiInvoicesViewModel));
        public static readonly DependencyProperty IsSearchSyncReadyProperty = DependencyProperty.Register(nameof(IsSearchSyncReady), typeof(bool), typeof(HcaiInvoicesViewModel));
        public static readonly DependencyProperty IsSearchOverwriteReplyReadyProperty = DependencyProperty.Register(nameof(IsSearchOverwriteReplyReady), typeof(bool), typeof(HcaiInvoicesViewModel));

        private readonly Module _module;
        /// <summary>
        /// Current advanced search criteria, read at each refresh and checked by IsSearchActive.
        /// </summary>
        private AdvancedSearchModel _searchModel = new AdvancedSearchModel();
        /// <summary>
        /// Every row of this queue that passed Select in the last successful load, before paging;
        /// assigned on the background task.
        /// </summary>
        private List<HcaiTableLineItem> _allItems = new List<HcaiTableLineItem>();

        public HcaiQueue Queue { get; }

        public NamedModelCommand SelectAllCommand { get; } = new NamedModelCommand { Name = "Select all" };
        public NamedModelCommand AdvancedSearchCommand { get; } = new NamedModelCommand { Name = "Advanced Search" };
        public NamedModelCommand SubmitCommand { get; } = new NamedModelCommand { Name = "Submit" };
        public NamedModelCommand SyncCommand { get; } = new NamedModelCommand { Name = "Sync" };
        public NamedModelCommand AdjusterResponseCommand { get; } = new NamedModelCommand { Name = "Adjuster Response" };
        public NamedModelCommand OverwriteReplyCommand { get; } = new NamedModelCommand { Name = "Overwrite Reply" };
        public NamedModelCommand ArchiveCommand { get; } = new NamedModelCommand { Name = "Archive" };
        public NamedModelCommand UnarchiveCommand { get; } = new NamedModelCommand { Name = "Unarchive" };
        public NamedModelCommand PrintCommand { get; } = new NamedModelCommand { Name = "Print" };
        public ModelCommand EditOrPreviewCommand { get; } = new ModelCommand();

        public List<HcaiTableLineVm> Invoices { get => (List<HcaiTableLineVm>)GetValue(InvoicesProperty); set => SetValue(InvoicesProperty, value); }
        public bool? IsSelectedAll { get => (bool?)GetValue(IsSelectedAllProperty); set => SetValue(IsSelectedAllProperty, value); }
        public bool IsSelectedInvoice { get => (bool)GetValue(IsSelectedInvoiceProperty); set => SetValue(IsSelectedInvoiceProperty, value); }
        public bool IsSelectedSyncInvoice { get => (bool)GetValue(IsSelectedSyncInvoiceProperty); set => SetValue(IsSelectedSyncInvoiceProperty, value); }
        public bool IsSearchActiveAdjusts { get => (bool)GetValue(IsSearchActiveAdjustsProperty); set => SetValue(IsSearchActiveAdjustsProperty, value); }
        public bool IsSearchInActiveAdjusts { get => (bool)GetValue(IsSearchInActiveAdjustsProperty); set => SetValue(IsSearchInActiveAdjustsProperty, value); }
        public bool IsSearchOnlyReady2Submit { get => (bool)GetValue(IsSearchOnlyReady2SubmitProperty); set => SetValue(IsSearchOnlyReady2SubmitProperty, value); }
        public bool IsSearchSyncReady { get => (bool)GetValue(IsSearchSyncReadyProperty); set => SetValue(IsSearchSyncReadyProperty, value); }
        public bool IsSearchOverwriteReplyReady { get => (bool)GetValue(IsSearchOverwriteReplyReadyProperty); set => SetValue(IsSearchOverwriteReplyReadyProperty, value); }

        public HcaiInvoicesViewModel(Module module, Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelManager, HcaiQueue queue)
            : base(ownerWindow, tableOfContentViewModelManager)
        {
            _module = module;
            Queue = queue;
            TemplatesResourceDictionary = "HcaiInvoices/HcaiInvoicesView.xaml";
            ViewTemplate = "HcaiInvoicesViewTemplate";
            ConfirmationItemName = "Document";

            // Toggles: when IsSelectedAll is true every row on the page is cleared, when it is
            // false or null every row is selected.
            SelectAllCommand.Executed += (s, e) => SelectAll(IsSelectedAll != true);
            AdvancedSearchCommand.Executed += AdvancedSearchCommand_Executed;
            // The batch commands differ only in the dialog built from the selected documents;
            // archive and unarchive share one dialog with a flag.
            SubmitCommand.Executed += (s, e) => RunBatch(docs => new BatchSubmitProgressDialog(docs));
            SyncCommand.Executed += (s, e) => RunBatch(docs => new BatchSyncProgressDialog(docs));
            AdjusterResponseCommand.Executed += (s, e) => RunBatch(docs => new BatchAdjusterResponseProgressDialog(docs));
            OverwriteReplyCommand.Executed += (s, e) => RunBatch(docs => new BatchOverwriteReplyProgressDialog(docs));
            ArchiveCommand.Executed += (s, e) => RunBatch(docs => new BatchArchiveProgressDialog(docs, true));
            UnarchiveCommand.Executed += (s, e) => RunBatch(docs => new BatchArchiveProgressDialog(docs, false));
            // Prints the selected rows or, with none selected, every row of the current page, and
            // marks the list as searched whenever any advanced search criterion is set.
            PrintCommand.Executed += (s, e) => PrintManager.PrintList(SelectedOrAll().Select(v => v.Backend).ToArray(), Queue,
                IsSearchActive ? ListTypeEnum.Searched : ListTypeEnum.No, ReportModeEnum.Open, OwnerWindow, true);
            EditOrPreviewCommand.Executed += EditOrPreviewCommand_Executed;

            // The template lookup needs the dictionary and template names set above. The first
            // Refresh then loads the list, and the modification listener starts on a name built
            // from the database name.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            Refresh();
            InvolveModificationListener();
            StartModificationListener("UoServer-" + DbContext.GetDatabaseName());
        }

        /// <summary>
        /// True when any criterion is set; an empty string counts as unset, like null.
        /// </summary>
        private bool IsSearchActive => _searchModel.Status != null || _searchModel.DocumentDate != null || _searchModel.StatusDate != null
            || new[] { _searchModel.OcfType, _searchModel.CaseId, _searchModel.HcaiNumber, _searchModel.PatientName, _searchModel.MvaInsName }.Any(v => !string.IsNullOrEmpty(v));

        /// <summary>
        /// Keeps the rows of this queue that pass the advanced search; in the Adjudicated queue
        /// the module's mode picks active, archived or both.
        /// </summary>
        internal static IEnumerable<HcaiTableLineItem> Select(IEnumerable<HcaiTableLineItem> items, HcaiQueue queue, ModeAdjustEnum mode, AdvancedSearchModel search)
        {
            var statuses = queue.GetStatuses();
            // A row passes when its status belongs to the queue and every set criterion matches.
            // Outside the AdjusterResponse queue archived rows are dropped; inside it, mode All
            // keeps both, Inactive keeps only archived rows and any other mode only active ones.
            // Dates compare by day only, and the OCF type must be equal ignoring case. Case id,
            // HCAI number and the "last, first" name match as case-insensitive substrings, and the
            // insurer name must be exactly equal.
            return items.Where(i => statuses.Contains((HcaiStatus)i.OCFStatus)
                                    && (queue != HcaiQueue.AdjusterResponse ? !i.Archived : mode == ModeAdjustEnum.All || i.Archived == (mode == ModeAdjustEnum.Inactive))
                                    && (search.Status == null || i.OCFStatus == (int)search.Status.Value)
                                    && (search.DocumentDate == null || i.DocumentDate.Date == search.DocumentDate.Value.Date)
                                    && (search.StatusDate == null || i.StatusDay.Date == search.StatusDate.Value.Date)
                                    && (string.IsNullOrEmpty(search.OcfType) || string.Equals(i.OCFType, search.OcfType, StringComparison.OrdinalIgnoreCase))
                                    && Contains(i.CaseID, search.CaseId)
                                    && Contains(i.HCAINumber, search.HcaiNumber)
                                    && Contains($"{i.last_name}, {i.first_name}", search.PatientName)
                                    && (string.IsNullOrEmpty(search.MvaInsName) || i.MVAInsName == search.MvaInsName));
        }

        private static bool Contains(string value, string part)
        {
            // An empty part matches everything; a null value is treated as empty, so it matches
            // only an empty part. Example: value "Smith, Ann" with part "ann" matches.
            return string.IsNullOrEmpty(part) || (value ?? string.Empty).IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        protected override async Task<Exception> OnRefresh(object search = null)
        {
            Exception exception = null;
            // Mode, criteria, page size and offset are read here on the calling thread, and the
            // task uses only these copies. From is one-based, so From 21 skips 20 rows and From 0
            // skips none.
            var mode = ((HcaiCommandsModel)_module.ServiceCommandModel).CurrentMode;
            var searchModel = _searchModel;
            var pageSize = PageListSize;
            var toSkip = From > 0 ? From - 1 : 0;
            var task = new Task(() =>
            {
                try
                {
                    using (var dbWork = new HcaiDbWork(DbContext))
                    {
                        // Loads every current-status form without the HCAI number criterion; all
                        // narrowing happens in memory in Select.
                        _allItems = Select(dbWork.LoadStatusMap(new OcfFilter { IgnoreHcaiNumber = true }), Queue, mode, searchModel).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // The error is returned as the result rather than thrown. The dispatcher
                    // update is never queued, so the page and _allItems keep their previous
                    // values.
                    exception = ex;
                    return;
                }

                var rows = _allItems.Select(i => new HcaiTableLineVm(this, i));
                // Without a user sort, the newest date comes first and, on equal dates, the higher
                // form id.
                var source = IsSorted ? rows.OrderBy(SortBy<HcaiTableLineVm>()) : rows.OrderByDescending(item => item.Date).ThenByDescending(item => item.OcfId);
                var pageItems = source.Skip(toSkip).Take(pageSize).ToList();
                // Bound properties are set through the dispatcher because this runs off the UI
                // thread; the update is queued and not awaited.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TotalCount = _allItems.Count;
                    Invoices = pageItems;
                    // From is forced to 1 only for the first page with rows; other pages keep the
                    // From they asked for.
                    if (toSkip == 0 && TotalCount > 0)
                    {
                        From = 1;
                    }
                    // Example: 45 rows and page size 20. Offset 0 gives 20 rows and To 20; offset
                    // 40 gives 5 rows, 45 is not below 45, so To is 45.
                    To = toSkip + pageItems.Count < TotalCount ? toSkip + pageSize : TotalCount;
                    // A reload builds new row objects, so the selection and the derived flags are
                    // cleared to match.
                    IsSelectedAll = false;
                    IsSelectedInvoice = IsSelectedSyncInvoice = IsSearchActiveAdjusts = IsSearchInActiveAdjusts = false;
                    IsSearchOnlyReady2Submit = IsSearchSyncReady = IsSearchOverwriteReplyReady = false;
                    SetSortedColumns();
                }));
            });
            task.Start();
            await task;
            // Runs after every load, also when the load failed.
            await _module.ServiceCommandModel.Refresh();
            return exception;
        }

        private void SelectAll(bool value)
        {
            foreach (var invoice in Invoices)
            {
                invoice.IsSelected = value;
            }
        }

        private IEnumerable<HcaiTableLineVm> SelectedOrAll()
        {
            var selected = Invoices.Where(i => i.IsSelected).ToList();
            // Falls back to the rows of the current page, not to every filtered row.
            return selected.Any() ? selected : Invoices;
        }

        private void AdvancedSearchCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The dialog starts from the current criteria; on cancel they stay as they were.
            var dialog = new AdvancedSearchInvoiceDialog(_searchModel) { Owner = OwnerWindow };
            if (dialog.ShowDialog() == true)
            {
                _searchModel = dialog.GetModel();
                // New criteria restart paging at the first row.
                From = 1;
                Refresh();
            }
        }

        /// <summary>
        /// Runs a batch dialog over the selected rows, then reloads the list.
        /// </summary>
        private void RunBatch(Func<OcfDocInfo[], Window> createDialog)
        {
            // Stops before building anything when the HCAI settings check fails.
            if (!CommonData.IsHcaiSettingsCheckWithShow(DbContext))
            {
                return;
            }
            // Only rows ticked on the current page are sent. Unlike print there is no fallback to
            // the whole page, so with nothing ticked no dialog opens.
            var docs = Invoices.Where(i => i.IsSelected).Select(i => new OcfDocInfo
            {
                Id = i.OcfId,
                OcfType = i.OcfType,
                OcfStatus = i.Backend.OCFStatus,
                HCAIDocNumber = i.HcaiNumber,
                PatientName = $"{i.Backend.last_name} {i.Backend.first_name}",
                DocName = i.Reference
            }).ToArray();
            if (!docs.Any())
            {
                return;
            }
            var dialog = createDialog(docs);
            dialog.Owner = OwnerWindow;
            // The dialog is modal, so the list reloads only after it closes, whatever was done in
            // it.
            dialog.ShowDialog();
            Refresh();
        }

        private void EditOrPreviewCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The command argument must be a row; anything else is ignored.
            if (!(e.Argument is HcaiTableLineVm selectedItem))
            {
                return;
            }

            var modelWindow = OwnerWindow.CreateSeparateWindow(window =>
            {
                window.MinHeight = 768;
                window.MinWidth = 1024;
                // Form type is matched through ToUpper, so case does not matter; any other type
                // yields no view model.
                switch (selectedItem.OcfType.ToUpper())
                {
                    case "OCF18":
                        return new PreviewOcf18ViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, Queue);
                    case "OCF23":
                        return new PreviewOcf23ViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, Queue);
                    case "FORM1":
                        return new PreviewForm1ViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, Queue);
                    case "OCF21B":
                        return new PreviewOcf21bViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, Queue);
                    case "OCF21C":
                        return new PreviewOcf21cViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, Queue);
                    default:
                        return null;
                }
            });

            // Show is skipped when no window was returned.
            modelWindow?.Show();
        }
    }
}
