/*
 * Lists claim and predetermination header rows for one status tab in pages that can be sorted, and
 * opens the chosen row in an edit or preview window. The constructor fixes the status, wires the
 * commands, shows a loading template and starts the first load. OnRefresh queries the database on
 * a background task, then passes the page to a local action on the dispatcher. That action
 * replaces Invoices, restores the selection by Id, updates the paging bounds and swaps the
 * template. Removing and opening a document first take a lock keyed by request type and document
 * id, and change notifications from the modification listener trigger a reload.
 */
using Client.Base.Extensions;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels.Interfaces;
using Client.Base.Windows;
using CustomElements.Commands;
using CustomElements.Extensions;
using UniversalCommunications.Locking;
using eClaim.Models;
using eClaim.Resources;
using Veldenia.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using UniversalCommunications.Notifications;
using Stimulsoft.Report;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Linq.Dynamic.Core;
using System.ComponentModel;
using static eClaim.Models.EClaimCommandsModel;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class EClaimInvoicesViewModel : TableOfContentsNavigatedViewModel, IRefreshable
    {
        public static readonly DependencyProperty ReportProperty = DependencyProperty.Register("Report", typeof(StiReport),
            typeof(EClaimInvoicesViewModel), null);

        public static readonly DependencyProperty InvoicesProperty = DependencyProperty.Register("Invoices", typeof(ObservableCollection<eClaimInvoiceAndPredeterminationHeader>), 
            typeof(EClaimInvoicesViewModel), null);

        /// <summary>
        /// The change callback copies the new row's RequestType into ConfirmationItemName, or null
        /// when the selection is cleared. RemoveCommandHandler overrides that value only for the
        /// length of its base call.
        /// </summary>
        public static readonly DependencyProperty SelectedInvoiceProperty = DependencyProperty.Register("SelectedInvoice", typeof(eClaimInvoiceAndPredeterminationHeader), 
            typeof(EClaimInvoicesViewModel), new PropertyMetadata((d, e) => 
            {
                if (!(d is EClaimInvoicesViewModel item))
                {
                    return;
                }

                item.ConfirmationItemName = (e.NewValue as eClaimInvoiceAndPredeterminationHeader)?.RequestType;
            }));

        private const string InvoiceType = "EHC";
        /// <summary>
        /// These are resource keys looked up in TemplatesResourceDictionary. The five status keys
        /// are chosen by the constructor, the two search keys are used whenever search text is
        /// present, and the loading key is shown only until the first load finishes.
        /// </summary>
        private const string DraftViewTemplate = "EclaimsInvoicesDraftViewTemplate";
        private const string SubmissionFailedViewTemplate = "EclaimsInvoicesSubmissionFaildViewTemplate";
        private const string SubmittedViewTemplate = "EclaimsInvoicesSubmittedViewTemplate";
        private const string AdjudicatedViewTemplate = "EclaimsInvoicesAdjudicatedViewTemplate";
        private const string VoidViewTemplate = "EclaimsInvoicesVoidViewTemplate";
        private const string SearchViewTemplate = "EclaimsInvoicesSearchViewTemplate";
        private const string SearchNoResultsViewTemplate = "EclaimsInvoicesSearchNoResultsViewTemplate";
        private const string LoadingTemplate = "EclaimsInvoicesViewLoadingTemplate";
        /// <summary>
        /// Fixed at construction; it selects both the default view template and the filter and
        /// ordering used by OnRefresh when there is no search text.
        /// </summary>
        private readonly InvoiceStatus _invoiceStatus;
        /// <summary>
        /// Passed unchanged to every edit and preview view model this list opens.
        /// </summary>
        private readonly bool _isShowDocumentOnlyInReadMode;

        public IconModelCommand RefreshCommand { get; } = new IconModelCommand
        {
            Name = "Refresh",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/refresh-dark-blue.png",
                UriKind.Relative)),
        };

        public ModelCommand EditOrPreviewCommand { get; } = new ModelCommand();

        public IconModelCommand PrintCommand { get; } = new IconModelCommand
        {
            Name = "Print Results",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/print-dark-blue.png",
                UriKind.Relative))
        };

        public ModelCommand ExternalRefreshCommand { get; } = new ModelCommand();

        public IconModelCommand EditMemoCommand { get; } = new IconModelCommand
        {
            Name = "Edit Memo",
            Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/note_dark_blue.png",
                UriKind.Relative)),
        };

        public NamedModelCommand CopyCPNCommand { get; } = new NamedModelCommand
        {
            Name = "CpnCopy",
        };

        public ModelCommand ChangeCommand { get; } = new ModelCommand();

        public StiReport Report
        {
            get => (StiReport)GetValue(ReportProperty);
            set => SetValue(ReportProperty, value);
        }

        public ObservableCollection<eClaimInvoiceAndPredeterminationHeader> Invoices
        {
            get => (ObservableCollection<eClaimInvoiceAndPredeterminationHeader>)GetValue(InvoicesProperty);
            set => SetValue(InvoicesProperty, value);
        }

        public eClaimInvoiceAndPredeterminationHeader SelectedInvoice
        {
            get => (eClaimInvoiceAndPredeterminationHeader)GetValue(SelectedInvoiceProperty);
            set => SetValue(SelectedInvoiceProperty, value);
        }

        public EClaimInvoicesViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager,
            InvoiceStatus status, bool isOnlyReadMode = false) : base (ownerWindow, tableOfContentViewModelViewManager)
        {
            _isShowDocumentOnlyInReadMode = isOnlyReadMode;
            TemplatesResourceDictionary = "EClaimInvoices/EclaimsInvoicesView.xaml";
            _invoiceStatus = status;
            SearchWatermarkText = "Search TELUS eClaims";
            RemoveCommand.Name = "Delete";

            // A status without a case here leaves ViewTemplate as the base class set it.
            switch (_invoiceStatus)
            {
                case InvoiceStatus.Drafts:
                    ViewTemplate = DraftViewTemplate;
                    break;
                case InvoiceStatus.SubmissionFailed:
                    ViewTemplate = SubmissionFailedViewTemplate;
                    break;
                case InvoiceStatus.Submitted:
                    ViewTemplate = SubmittedViewTemplate;
                    break;
                case InvoiceStatus.Adjudicated:
                    ViewTemplate = AdjudicatedViewTemplate;
                    break;
                case InvoiceStatus.Void:
                    ViewTemplate = VoidViewTemplate;
                    break;
            }

            EditMemoCommand.Executed += EditMemoCommand_Executed;
            RefreshCommand.Executed += RefreshCommand_Executed;
            EditOrPreviewCommand.Executed += EditOrPreviewCommand_Executed;
            PrintCommand.Executed += PrintCommand_Executed;

            // Unlike RefreshCommand, this keeps the current page (From is not reset) and reloads
            // it with the current search.
            ExternalRefreshCommand.Executed += (sender, e) =>
            {
                TableOfContentViewModelManager?.RefreshDocumentCounter();
                Refresh(SearchObject);
            };

            CopyCPNCommand.Executed += (sender, args) =>
            {
                System.Windows.Clipboard.SetText(SelectedInvoice?.InsuranceCompanyClaimId);
            };

            // The loading template stays in place until the dispatcher action in OnRefresh assigns
            // the status or search template.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, LoadingTemplate);
            Refresh(SearchObject);
            TableOfContentViewModelManager?.RefreshDocumentCounter();

            InvolveModificationListener();
            // Notifications on this channel reach OnObjectChanged, which reloads the list.
            StartModificationListener(NewClaimName + "-InvoceGeneralInfo/PaperWork");
        }

        /// <summary>
        /// Returns any exception raised while querying instead of throwing it. Null means success,
        /// and it also means an early exit because the context was being disposed.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // The selected Id is captured so the same row can be reselected after the reload; it
            // is 0 when nothing is selected.
            var selectedInvoiceId = SelectedInvoice?.Id ?? 0;

            var searchText = (search as string ?? string.Empty)
                .TrimStart().TrimEnd();

            // From is 1-based while Skip needs a 0-based offset: From = 21 with a page size of 20
            // skips 20 rows and shows rows 21 to 40.
            var from = From - 1;
            var totalCount = 0;
            var pageSize = PageListSize;

            // searchText, from and pageSize are read here on the calling thread, so the task body
            // works on local copies rather than reading these properties itself.
            Task task = new Task(() =>
            {
                var dbContext = DbContext;

                // Runs on the dispatcher thread. totalCount is captured by the closure, so it sees
                // the value the task assigned before the action was queued.
                void action(IEnumerable<eClaimInvoiceAndPredeterminationHeader> invoicesArg, double selectedInvoiceIdArg)
                {
                    SearchHeader = SearchResultText;
                    Invoices = new ObservableCollection<eClaimInvoiceAndPredeterminationHeader>(invoicesArg);
                    SelectedInvoice =
                        Invoices.FirstOrDefault(item => item.Id == selectedInvoiceIdArg);
                    TotalCount = totalCount;
                    // Example with 45 matches and a page size of 20: on the page starting at 20,
                    // 20 rows are shown and 40 < 45, so To = 40. On the page starting at 40, only
                    // 5 rows come back and 45 < 45 is false, so To = 45.
                    To = from + Invoices.Count() < totalCount ? from + pageSize : totalCount;
                    // Non-empty search text picks the search template, or the no-results template
                    // when the page is empty; otherwise the status template is used.
                    var template = !string.IsNullOrEmpty(searchText)
                        ? ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, Invoices.Any()
                            ? SearchViewTemplate
                            : SearchNoResultsViewTemplate)
                        : ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

                    // The template is assigned only when none is set or its TemplateSign resource
                    // differs, so a reload with the same view keeps the current template instance.
                    if (ModelTemplate is null ||
                        !ModelTemplate.EqualsByResource(
                            template, "TemplateSign"))
                    {
                        ModelTemplate = template;
                    }

                    // Sort indicators and OnLoaded run only after Invoices, the selection and the
                    // paging values are in place.
                    SetSortedColumns();
                    OnLoaded();
                }

                try
                {
                    var query = dbContext.eClaimInvoiceAndPredeterminationHeaders
                        .AsQueryable();

                    if (string.IsNullOrEmpty(searchText))
                    {
                        // Drafts are rows with DocumentStatus 0 sorted by Date. The other tabs
                        // need DocumentStatus > 0 and a matching RepliedStatus, and sort by
                        // Replied and then Id, newest first.
                        switch (_invoiceStatus)
                        {
                            case InvoiceStatus.Drafts:
                                query = query.Where(item => item.DocumentStatus == 0 && 
                                                            item.RepliedStatus != "Submission Failed")
                                    .OrderByDescending(item => item.Date);
                                break;
                            case InvoiceStatus.SubmissionFailed:
                                query = query.Where(item => item.DocumentStatus > 0 && 
                                                            (item.RepliedStatus == "Submission Failed" || string.IsNullOrEmpty(item.RepliedStatus)))
                                    .OrderByDescending(item => item.Date)
                                    .ThenByDescending(item => item.Id);
                                break;
                            case InvoiceStatus.Submitted:
                                query = query.Where(item => item.DocumentStatus > 0 &&
                                                            item.RepliedStatus == "Successfully Delivered")
                                    .OrderByDescending(item => item.Replied)
                                    .ThenByDescending(item => item.Id);
                                break;
                            case InvoiceStatus.Adjudicated:
                                // AdjudicatedRepliedStatuses comes from the static import of
                                // EClaimCommandsModel; any status in it qualifies a row for this
                                // tab.
                                query = query.Where(item => item.DocumentStatus > 0 &&
                                                            AdjudicatedRepliedStatuses.Any(status => status == item.RepliedStatus))
                                    .OrderByDescending(item => item.Replied)
                                    .ThenByDescending(item => item.Id);
                                break;
                            case InvoiceStatus.Void:
                                query = query.Where(item => item.DocumentStatus > 0 &&
                                                            item.RepliedStatus == "Void")
                                    .OrderByDescending(item => item.Replied)
                                    .ThenByDescending(item => item.Id);
                                break;
                        }
                    }
                    else
                    {
                        // Search ignores the status tab. Text that parses as a number, such as
                        // "123", is matched as a prefix of DocumentId or InsuranceCompanyClaimId.
                        // Other text, such as "Smith", is matched against patient and provider
                        // names and as a prefix of RequestType.
                        query = Double.TryParse(searchText, out var _)
                            ? query.Where(item => item.DocumentId.StartsWith(searchText)
                                                  || item.InsuranceCompanyClaimId.StartsWith(searchText))
                                .OrderByDescending(item => item.Date)
                            : dbContext.eClaimInvoiceAndPredeterminationHeaders.Where(item =>
                                    item.PatientFistName.Contains(searchText)
                                    || item.PatientLastName.Contains(searchText)
                                    || item.RequestType.StartsWith(searchText)
                                    || item.ProviderFistName.Contains(searchText)
                                    || item.ProviderLastName.Contains(searchText))
                                .OrderByDescending(item => item.Date);
                    }

                    // Each database round trip is skipped once the context is disposing; the task
                    // then returns with no exception and leaves the UI unchanged.
                    if (dbContext.Disposing)
                    {
                        return;
                    }

                    // Count runs as its own query on the full filtered set, before paging, so the
                    // total covers every page.
                    totalCount = query?.Count() ?? 0;

                    if (dbContext.Disposing)
                    {
                        return;
                    }

                    // When a column sort is active, the dynamic OrderBy string from SortBy
                    // replaces the default ordering before Skip and Take, so paging follows the
                    // user's sort.
                    var invoices = !IsSorted
                        ? query.Skip(from).Take(pageSize).ToList()
                        : query.OrderBy(SortBy<eClaimInvoiceAndPredeterminationHeader>()).Skip(from).Take(pageSize)
                            .ToList();

                    if (dbContext.Disposing)
                    {
                        return;
                    }

                    // BeginInvoke is asynchronous, so the awaited task, and with it OnRefresh, can
                    // finish before the dispatcher has applied the new page.
                    Dispatcher.BeginInvoke(new Action<IEnumerable<eClaimInvoiceAndPredeterminationHeader>, double>(action), invoices, selectedInvoiceId);
                }
                catch (Exception creationException)
                {
                    exception = creationException;
                }
            });

            // The task is created cold and started here, so its body runs on the thread pool
            // rather than on the UI thread.
            task.Start();
            await task;

            return exception;
        }

        protected override void OnRemove(object commandParameter)
        {
            // The row's current state is re-read first; only a row that still exists and is still
            // a draft (DocumentStatus 0) is deleted.
            SelectedInvoice = ECalimCommonMethods.GetDocumentCurrentStatus(SelectedInvoice);
            if (SelectedInvoice != null && SelectedInvoice.DocumentStatus == 0)
            {
                var locker = CreateLocker();
                // A non-null result from Lock means the document could not be locked, and the
                // removal is abandoned.
                if (Lock(locker, CommonData.CreateDocumentId(SelectedInvoice.RequestType, SelectedInvoice.DocumentId)) != null)
                {
                    return;
                }

                if (SelectedInvoice.RequestType == "Claim")
                {
                    EClaimViewModel.DeleteEClaimDraft(SelectedInvoice.Id);

                    // After a claim draft is deleted, its batch, if it has a number other than
                    // null or 0, is deleted and logged when no claims remain in it.
                    if (SelectedInvoice.BatchNo is not (null or 0) && !ECalimCommonMethods.IsAnyClaimsInBatch(SelectedInvoice.BatchNo))
                    {
                        EClaimBatchPreViewViewModel.DeleteBatch(SelectedInvoice.BatchNo);
                        LogManager.AddItemToLog("EClaimsBatch", string.Format("{0}", SelectedInvoice.BatchNo),
                         GeneralLogCategory, NewClaimName, $"Batch No {SelectedInvoice.BatchNo} is {LogAction}.");
                    }
                }

                else
                {
                    EClaimPredViewModel.DeleteEPredDraft(SelectedInvoice.Id);
                }

                // Other listeners are told about the deletion before the log entry is written and
                // the lock is released.
                ModificationListener?.Notify(ModificationListener.NotificationCommand);
                LogManager.AddItemToLog(SelectedInvoice.RequestType == "Claim" ? "InvoceGeneralInfo" : "PaperWork", 
                    string.Format("{0}", SelectedInvoice.Id), GeneralLogCategory, NewClaimName,
                    $"{SelectedInvoice.RequestType} No {SelectedInvoice.Id} is {LogAction}.");

                locker.Unlock();
            }
            // The document counter is refreshed even when nothing was deleted.
            TableOfContentViewModelManager?.RefreshDocumentCounter();
        }

        protected override void OnObjectChanged(NotificationCommand command)
        {
            // Invoke blocks the notifying thread until the refresh has been started on the UI
            // thread; the refresh resets the list to the first page.
            Dispatcher.Invoke(() =>
            {
                RefreshCommand.Execute(null);
            });
        }

        protected override void OnSearch(DependencyPropertyChangedEventArgs e)
        {
            // A new search always starts from the first page of results.
            From = 1;
            base.OnSearch(e);
        }

        protected override void RemoveCommandHandler(object sender, DoWorkEventArgs e)
        {
            var name = ConfirmationItemName;
            // The confirmation during removal names the item "Draft" whatever the row's
            // RequestType; the previous name is restored after the base handler returns.
            ConfirmationItemName = "Draft";
            base.RemoveCommandHandler(sender, e);
            ConfirmationItemName = name;
        }

        private void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // A manual refresh returns to the first page before reloading.
            From = 1;
            TableOfContentViewModelManager?.RefreshDocumentCounter();
            Refresh(SearchObject);
        }

        private void EditOrPreviewCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The row comes from the command argument, not from SelectedInvoice, and is re-read to
            // get its current status. Null means it no longer exists, so the list is reloaded
            // instead.
            eClaimInvoiceAndPredeterminationHeader selectedItem = e.Argument as eClaimInvoiceAndPredeterminationHeader;
            selectedItem = ECalimCommonMethods.GetDocumentCurrentStatus(selectedItem);

            if (selectedItem == null)
            {
                RefreshCommand.Execute(null);
                return;
            }

            var locker = CreateLocker();
            if (Lock(locker, CommonData.CreateDocumentId(selectedItem.RequestType, selectedItem.DocumentId)) != null)
            {
                return;
            }

            // On success the lock passes to the new view model through its Locker property; this
            // method does not unlock it.
            OwnerWindow.CreateSeparateWindow(window =>
            {
                // The same rule as the Drafts filter applies: a draft that is not marked
                // Submission Failed opens for editing, and every other row opens as a preview.
                // RequestType "Pred" selects the predetermination view models, and any other type
                // selects the claim ones.
                if (selectedItem.DocumentStatus == 0 && selectedItem.RepliedStatus != "Submission Failed")
                {
                    if (selectedItem.RequestType == "Pred")
                    {
                        return new EClaimPredEditViewModel(window, TableOfContentViewModelManager, selectedItem.Id, _isShowDocumentOnlyInReadMode)
                        {
                            Locker = locker
                        };
                    }

                    return new EClaimEditViewModel(window, TableOfContentViewModelManager, selectedItem.Id, _isShowDocumentOnlyInReadMode)
                    {
                        Locker = locker
                    };
                }

                if (selectedItem.RequestType == "Pred")
                {
                    return new EClaimPredPreviewViewModel(window, TableOfContentViewModelManager, selectedItem.Id, _isShowDocumentOnlyInReadMode)
                    {
                        Locker = locker,
                    };
                }

                return new EclaimPreviewViewModel(window, TableOfContentViewModelManager, selectedItem.Id, _isShowDocumentOnlyInReadMode)
                {
                    Locker = locker
                };
            })?.Show();
        }

        private void PrintCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (SelectedInvoice == null)
            {
                return;
            }

            // DocumentId must parse as a number because the response view model takes it as a
            // double; otherwise nothing is printed.
            if (!double.TryParse(SelectedInvoice.DocumentId, out var _))
            {
                return;
            }

            var isClaim = SelectedInvoice.RequestType != "Pred";
            // This view model is never shown; it is used only to print the response once its
            // Loaded event fires with ResponseData present.
            var model = new EResponsePreviewViewModel(OwnerWindow, TableOfContentViewModelManager,
                SelectedInvoice.ResponseId, double.Parse(SelectedInvoice.DocumentId), isClaim);
            model.Loaded += (modelSender, modelE) =>
            {
                if (model.ResponseData != null)
                {
                    model.PrintCommand.Execute(null);
                }
            };
        }

        private void EditMemoCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // After the memo is edited the list is reloaded from the first page, so the memo
            // change is visible.
            ECalimCommonMethods.EditMemo(SelectedInvoice, OwnerWindow);
            RefreshCommand.Execute(null);
        }
    }
}
