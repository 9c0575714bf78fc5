/*
 * Shows a paged, searchable list of general-log entries for the HCAI module and a switch that
 * turns audit recording on or off. The constructor shows a loading template, starts the first
 * refresh and listens for modifications so that changes to the general log refresh the list.
 * OnRefresh runs the query on a background task, then posts the results and the current recording
 * flag to the dispatcher. Changing IsRecordingAuditLog saves the flag to the Business_Center row
 * and writes a log entry about it. IsCurrentLogSetToOn mirrors the stored flag so that a value
 * loaded from the database is not written back again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using CustomElements.Extensions;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using GeneralLogInfrastructure;
using Hcai.Models;
using Hcai.Resources;
using Veldenia.Models;

namespace Hcai.ViewModels.AuditTrail
{
    /// <summary>
    /// Represents the view model for the HCAI Audit Trail
    /// </summary>
    public class AuditTrailViewModel : TableOfContentsNavigatedViewModel
    {
        #region Templates
        /// <summary>
        /// The loading view template
        /// </summary>
        private const string LoadingTemplate = "ViewLoadingTemplate";
        /// <summary>
        /// The search view template
        /// </summary>
        private const string SearchViewTemplate = "SearchViewTemplate";
        /// <summary>
        /// The search view template for no results
        /// </summary>
        private const string SearchNoResultsViewTemplate = "SearchNoResultsViewTemplate";
        #endregion

        /// <summary>
        /// Indicates whether audit trail is turned on or off
        /// </summary>
        private bool IsCurrentLogSetToOn { get; set; }

        /// <summary>
        /// Starts over from the first page with the current search.
        /// </summary>
        public IconModelCommand RefreshCommand { get; } =
            new IconModelCommand
            {
                Name = "Refresh",
                Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/DarkBlue/refresh-dark-blue.png",
                    UriKind.Relative))
            };

        public AuditTrailViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) :
            base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // The list template is the normal view. The search templates replace it only while
            // search text is present.
            SearchWatermarkText = "Search HCAI audit trail";
            TemplatesResourceDictionary = "AuditTrail/AuditTrailView.xaml";
            ViewTemplate = "ListViewTemplate";
            RefreshCommand.Executed += RefreshCommand_Executed;
            // The matching unsubscription is in Dispose, so the static listener does not keep this
            // view model alive.
            LogManager.ModificationListener.ModificationFound += ModificationListener_ModificationFound;

            // The loading template stays until the first refresh picks a real template.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, LoadingTemplate);
            Refresh(SearchObject);

            InvolveModificationListener();
            // Starts watching the named source, so general-log changes raise ModificationFound.
            StartModificationListener("AUDIT-eGeneralLog");
        }

        public override void Dispose()
        {
            LogManager.ModificationListener.ModificationFound -= ModificationListener_ModificationFound;
            base.Dispose();
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously on the UI thread. It updates the menu's document
        /// counter and then reruns the refresh command, which returns the list to page 1.
        /// </summary>
        private void ModificationListener_ModificationFound(object s, UniversalCommunications.ModificationEventArgs e)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                ((IHyperlinkMenuViewModelManager)TableOfContentViewModelManager).RefreshDocumentCounter();
                RefreshCommand.Execute(null);
            }));
        }


        /// <summary>
        /// Called when load or search
        /// </summary>
        /// <param name="search">The search string or null</param>
        /// <returns>The results of action</returns>
        protected override async Task<Exception> OnRefresh(object search)
        {
            int totalCount;
            var exception = default(Exception);
            // TrimStart and TrimEnd with an empty array remove whitespace, and the result is
            // lower-cased. For example, "  Smith " becomes "smith".
            var searchText =
                ((search as string) ?? string.Empty)
                .TrimStart(Array.Empty<char>())
                .TrimEnd(Array.Empty<char>()).ToLower();

            // From is 1-based, but Skip needs a zero-based offset. For example, From 21 skips 20
            // rows.
            var from = From - 1;
            var pageSize = PageListSize;

            var waitManager = TableOfContentViewModelManager as IWaitable;
            // The wait indicator is optional. It is ended in the finally block below, on the UI
            // thread.
            waitManager?.WaitBegin();

            var task = new Task(() =>
            {
                // The shared context is checked for disposal between steps. If it is being
                // disposed, the task returns with no results and no exception.
                var context = DbContext;

                if (context.Disposing)
                {
                    return;
                }

                var facility = context.Business_Center.FirstOrDefault();
                
                if (context.Disposing)
                {
                    return;
                }
                
                // The queries are deferred; nothing runs until Any, ToList or Count below.
                var filteredItems = context.eGeneralLogs.Where(item => item.Module == "HCAI");

                try
                {
                    if (context.Disposing)
                    {
                        return;
                    }
                    var searchableItems = filteredItems;
                    if (!string.IsNullOrEmpty(searchText))
                    {
                        // User name and record id match by prefix and the other fields by
                        // substring. RecordId is not lower-cased, so it compares against the
                        // lower-cased search text as stored.
                        searchableItems = filteredItems
                            .Where(item => item.UserName.ToLower().StartsWith(searchText) ||
                                          item.EventName.ToLower().Contains(searchText) ||
                                          item.Record.ToLower().Contains(searchText) ||
                                          item.Description.ToLower().Contains(searchText) || 
                                          item.RecordId.StartsWith(searchText) || 
                                          item.Category.ToLower().Contains(searchText)
                            );
                    }

                    if (context.Disposing)
                    {
                        return;
                    }
                    var pagedItems = new List<eGeneralLog>();
                    if (searchableItems.Any())
                    {
                        // With no sort chosen, the newest entries come first. Otherwise the sort
                        // selected in the column headers applies, and the page is cut after
                        // ordering.
                        pagedItems = !IsSorted
                            ? searchableItems.OrderByDescending(logItem => logItem.Timestamp).Skip(from).Take(pageSize)
                                .ToList()
                            : searchableItems.OrderBy(SortBy<eGeneralLog>()).Skip(from).Take(pageSize).ToList();
                    }

                    // The count covers all matches, not just the page, so it drives the paging
                    // totals.
                    totalCount = searchableItems.Count();

                    if (context.Disposing)
                    {
                        return;
                    }

                    // The UI update is posted asynchronously, so OnRefresh may return before the
                    // list is replaced.
                    Dispatcher.BeginInvoke((Action<IEnumerable<eGeneralLog>, Business_Center>)
                        ((itemsArg, facilityArg) =>
                        {
                            // A missing Business_Center row reads as recording off.
                            // IsCurrentLogSetToOn is set before the property so the change
                            // callback sees no difference and does not save.
                            IsCurrentLogSetToOn = facilityArg?.hcaiIsAuditLogRecording == true;
                            IsRecordingAuditLog = IsCurrentLogSetToOn;

                            // Update header
                            SearchHeader = SearchResultText;

                            LogItems = new ObservableCollection<eGeneralLog>(itemsArg);
                            TotalCount = totalCount;
                            // For example, with from 0, pageSize 20, total 45 and 20 items, 20 <
                            // 45 gives To = 20. On the last page, from 40 with 5 items, 45 < 45 is
                            // false, so To = 45.
                            To = from + LogItems.Count() < totalCount ? from + pageSize : totalCount;

                            Header = "Audit trail for HCAI";

                            var newTemplate = !string.IsNullOrEmpty(searchText)
                                ? ResourceHelper.GetViewModelTemplate(
                                    TemplatesResourceDictionary, 
                                    LogItems.Any() ? SearchViewTemplate : SearchNoResultsViewTemplate
                                )
                                : ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

                            // The template is replaced only when its TemplateSign resource
                            // differs, so the current view is not rebuilt needlessly.
                            if (ModelTemplate?.EqualsByResource(newTemplate, "TemplateSign") != true)
                            {
                                ModelTemplate = newTemplate;
                            }

                            SetSortedColumns();
                        }), pagedItems, facility);
                }
                catch (Exception ex)
                {
                    // The exception is returned to the caller instead of being thrown.
                    exception = ex;
                }
                finally
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        waitManager?.WaitEnd();
                    }));
                }
            });

            task.Start();

            // Completes when the query work ends, not when the posted UI update runs.
            await task;

            return exception;
        }


        private void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // A manual refresh always goes back to the first page.
            From = 1;
            Refresh(SearchObject);
        }

        public ObservableCollection<eGeneralLog> LogItems
        {
            get { return (ObservableCollection<eGeneralLog>)GetValue(LogItemsProperty); }
            set { SetValue(LogItemsProperty, value); }
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }


        public bool IsRecordingAuditLog
        {
            get { return (bool)GetValue(IsRecordingAuditLogProperty); }
            set { SetValue(IsRecordingAuditLogProperty, value); }
        }

        #region DependencyProperty

        // Using a DependencyProperty as the backing store for LogItems.  This enables animation, styling, binding,  etc...
        public static readonly DependencyProperty LogItemsProperty =
            DependencyProperty.Register("LogItems", typeof(ObservableCollection<eGeneralLog>), typeof(AuditTrailViewModel),
                new PropertyMetadata(null));


        // Using a DependencyProperty as the backing store for Header.  This enables animation, styling, binding,  etc...
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(AuditTrailViewModel), new PropertyMetadata(null));


        // Using a DependencyProperty as the backing store for IsRecordingAuditLog.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsRecordingAuditLogProperty =
            DependencyProperty.Register("IsRecordingAuditLog", typeof(bool), typeof(AuditTrailViewModel),
                new PropertyMetadata((d, e) =>
                {
                    // The callback runs only on a change. It uses its own short-lived context
                    // rather than the view model's shared one.
                    if (d is AuditTrailViewModel model && e.NewValue != null)
                    {
                        using (UniversalCPRContext context = new UniversalCPRContext())
                        {
                            Business_Center item = context.Business_Center.FirstOrDefault();
                            if (item == null)
                            {
                                return;
                            }

                            // Values that match the mirrored state, such as one just loaded by
                            // OnRefresh, are not saved again.
                            if (model.IsCurrentLogSetToOn == (bool)e.NewValue)
                            {
                                return;
                            }

                            model.IsCurrentLogSetToOn = (bool)e.NewValue;
                            item.hcaiIsAuditLogRecording = (bool)e.NewValue;
                            context.Entry(item).State = System.Data.Entity.EntityState.Modified;
                            // The save passes the view model's ModificationListener, and the
                            // recorded change is then written to the general log.
                            context.SaveChanges(model.ModificationListener);
                            model.UpdateGeneralLog((bool)e.NewValue);
                        }
                    }
                }));

        #endregion

        /// <summary>
        /// Saves the log
        /// </summary>
        /// <param name="isAuditLogRecording"></param>
        private void UpdateGeneralLog(bool isAuditLogRecording)
        {
            // Records, as a user action in the HCAI module, whether the audit trail was turned on
            // or off.
            LogManager.AddItemToLog(
                "eGeneralLog",
                "N/A",
                GeneralLogManager.LogCategories.UserAction,
                "HCAI",
                $"Audit trail is turned {(isAuditLogRecording ? "on" : "off")}",
                true);
        }
    }
}
