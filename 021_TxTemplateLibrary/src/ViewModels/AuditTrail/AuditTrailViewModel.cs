/*
 * Shows a paged, searchable audit log. Construction sets the templates, starts a modification
 * listener and triggers the first load; listener notifications and the Refresh command both call
 * Refresh(SearchObject). OnRefresh, overriding the base hook, fetches every log entry on a worker
 * task, filters it by the search text, sorts it newest first and cuts out one page. The dispatcher
 * then updates the list, counts, header and template. Worker errors are returned as an exception
 * rather than thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels.Interfaces;
using CustomElements.Commands;
using TxTemplateLibrary.Resources;

namespace TxTemplateLibrary.ViewModels.AuditTrail
{
    public class AuditTrailViewModel : TableOfContentsNavigatedViewModel, IRefreshable
    {
        private const string SearchViewTemplate = "SearchViewTemplate";
        private const string SearchNoResultsViewTemplate = "SearchNoResultsViewTemplate";

        public static readonly DependencyProperty LogItemsProperty =
            DependencyProperty.Register("LogItems", typeof(ObservableCollection<ServiceReference.TxLibrary.AuditModel>), typeof(AuditTrailViewModel), null);

        /// <summary>
        /// Generated once, shared by all instances, and passed as the modifier id when the listener
        /// starts.
        /// </summary>
        private static string ModifierId { get; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Static, so each constructor overwrites it; the most recently constructed instance's
        /// database name wins.
        /// </summary>
        private static string NotificationObjectId { get; set; }

        public ObservableCollection<ServiceReference.TxLibrary.AuditModel> LogItems
        {
            get { return (ObservableCollection<ServiceReference.TxLibrary.AuditModel>)GetValue(LogItemsProperty); }
            set { SetValue(LogItemsProperty, value); }
        }

        public ModelCommand ExternalRefreshCommand { get; }
        public IconModelCommand RefreshCommand { get; } = new IconModelCommand
        {
            Name = "Refresh",
            Icon = new BitmapImage(new Uri(@"/TxTemplateLibrary;component/Resources/Images/DarkBlue/refresh.png", UriKind.Relative))
        };

        public AuditTrailViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            SearchWatermarkText = "Search audit trail";
            TemplatesResourceDictionary = "AuditTrail/AuditTrailView.xaml";
            ViewTemplate = "ListViewTemplate";
            RefreshCommand.Executed += RefreshCommand_Executed;
            var dbName = DbContext.GetDatabaseName();
            // For example, the database "Clinic" gives "TxTemplateLib-Clinic".
            NotificationObjectId = "TxTemplateLib-" + dbName;
            // The loading template stays visible until the first refresh replaces it.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "ViewLoadingTemplate");
            InvolveModificationListener();
            StartModificationListener(ModifierId, NotificationObjectId);
            ModificationListener.ModificationFound += ModificationListener_ModificationFound;
            _ = Refresh(SearchObject);
        }
        public override void Dispose()
        {
            // Unsubscribing before base disposal stops a disposed view model from receiving
            // modification events.
            if (ModificationListener != null)
                ModificationListener.ModificationFound -= ModificationListener_ModificationFound;
            base.Dispose();
        }

        private void ModificationListener_ModificationFound(object s, UniversalCommunications.ModificationEventArgs e)
        {
            // Invoke runs the refresh on the UI thread and blocks the listener's thread until
            // RefreshLists returns, which happens once the async refresh has started.
            Dispatcher.Invoke(RefreshLists);
        }

        public void RefreshLists()
        {
            RefreshDocumentCounter();
            _ = Refresh(SearchObject);
        }

        private void RefreshDocumentCounter()
        {
            if (TableOfContentViewModelManager is IHyperlinkMenuViewModelManager hyperlinkMenuViewModelConteiner)
                hyperlinkMenuViewModelConteiner.RefreshDocumentCounter();
        }

        private void RefreshCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            _ = Refresh(SearchObject);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // Null or non-string input becomes empty; "  Insert " becomes "insert".
            var searchText = (search as string ?? string.Empty).Trim().ToLower();
            // From is 1-based, so From 21 with a page size of 20 skips 20 entries and takes the
            // next 20.
            var from = From - 1;
            var pageSize = PageListSize;
            // From and PageListSize are copied beforehand, so the worker uses their values at call
            // time.
            var task = new Task(() =>
            {
                var dbContext = DbContext;
                try
                {
                    // A service error message is turned into an exception, caught below and
                    // returned to the caller.
                    var tmpLogItems = ClientService.GetAuditLogs(out var errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                        throw new Exception(errorMessage);

                    // Matching is case-insensitive and checks the Table, Operation, Description,
                    // User and Host fields.
                    if (!string.IsNullOrEmpty(searchText))
                        tmpLogItems = tmpLogItems.Where(a =>
                            a.Table.ToLower().Contains(searchText) || a.Operation.ToLower().Contains(searchText) ||
                            a.Description.ToLower().Contains(searchText) || a.User.ToLower().Contains(searchText) ||
                            a.Host.ToLower().Contains(searchText)).ToArray();

                    // The total is counted after filtering but before paging.
                    var totalCount = tmpLogItems.Length;
                    if (tmpLogItems.Any())
                        tmpLogItems = tmpLogItems.OrderByDescending(t => t.Date).Skip(from).Take(pageSize).ToArray();

                    // A disposing context discards the result without reporting an exception.
                    if (dbContext.Disposing)
                        return;

                    Dispatcher.BeginInvoke(new Action<ServiceReference.TxLibrary.AuditModel[]>(logItems =>
                    {
                        SearchHeader = SearchResultText;
                        LogItems = new ObservableCollection<ServiceReference.TxLibrary.AuditModel>(logItems);
                        TotalCount = totalCount;
                        // With from 20, page size 20 and total 45, To is 40; with from 40 and 5
                        // items, 45 < 45 is false, so To is 45.
                        To = from + LogItems.Count() < TotalCount ? from + pageSize : TotalCount;
                        // Requires the table-of-contents manager to be a MainViewModel.
                        var mvm = (MainViewModel)TableOfContentViewModelManager;
                        mvm.ViewName = !string.IsNullOrEmpty(searchText) ? SearchResultText : "Audit trail for TX Forms Library";
                        // A search with results uses SearchViewTemplate, a search without results
                        // uses SearchNoResultsViewTemplate, and no search uses ListViewTemplate.
                        ModelTemplate = !string.IsNullOrEmpty(searchText) 
                            ? ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, LogItems.Any() ? SearchViewTemplate : SearchNoResultsViewTemplate) 
                            : ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }), tmpLogItems);
                }
                catch (Exception exc)
                {
                    // Only errors raised on the worker are caught here; the dispatched update runs
                    // later on the UI thread.
                    exception = exc;
                }
            });
            task.Start();
            await task;
            return exception;
        }
    }
}
