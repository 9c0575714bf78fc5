/*
 * Shows a paged, searchable list of audit log entries for the module named by
 * EClaimCommandsModel.NewClaimName, and lets the user switch audit recording on or off. OnRefresh
 * loads the first Business_Center row and the module's eGeneralLog rows on a worker task, then
 * hands the page and the facility to the UI thread. There it sets IsRecordingAuditLog, whose
 * change callback writes a new value to the facility row and records the switch through
 * UpdateGeneralLog. IsCurrentLogSetToOn holds the last known value, so a value set by a refresh is
 * not written back to the database. The global modification listener triggers a refresh whenever
 * the log changes.
 */
namespace eClaim.ViewModels.AuditTrail
{
    using System.ComponentModel;
    using System.Data.Entity;
    using System.Linq;
    using System.Windows;
    using System.Threading.Tasks;
    using System.Collections.ObjectModel;
    using System.Linq.Dynamic.Core;
    using CustomElements.Commands;
    using CustomElements.Extensions;
    using GeneralLogInfrastructure;
    using Veldenia.Models;
    using Client.Base.Models;
    using Client.Base.ViewModels;
    using Client.Base.ViewModels.AbstractLayer;

    public class AuditTrailViewModel : TableOfContentsNavigatedViewModel
    {
        /// <summary>
        /// Backing store for the current page of log rows; OnRefresh replaces the whole collection
        /// on each refresh instead of editing it.
        /// </summary>
        public static readonly DependencyProperty LogItemsProperty = DependencyProperty.Register("LogItems", typeof(ObservableCollection<eGeneralLog>), typeof(AuditTrailViewModel), null);
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(AuditTrailViewModel), null);
        /// <summary>
        /// The change callback persists the toggle: it opens its own context, takes the first
        /// Business_Center row as the facility, stores the new flag there, saves, and adds a
        /// general-log entry saying recording was turned on or off.
        /// </summary>
        public static readonly DependencyProperty IsRecordingAuditLogProperty = DependencyProperty.Register("IsRecordingAuditLog", typeof(bool), typeof(AuditTrailViewModel),
                new PropertyMetadata((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                {
                    if (e.NewValue == null)
                    {
                        return;
                    }

                    // Only instances of this view model are handled; any other owner leaves the
                    // change unsaved.
                    if (!(d is AuditTrailViewModel viewModel))
                    {
                        return;
                    }

                    using (var dbContext = new UniversalCPRContext())
                    {
                        var facility = dbContext.Business_Center.FirstOrDefault();
                        // With no Business_Center row there is nowhere to store the flag, so
                        // neither IsCurrentLogSetToOn nor the log is updated.
                        if (facility == null)
                        {
                            return;
                        }

                        // A refresh sets IsCurrentLogSetToOn before it sets IsRecordingAuditLog,
                        // so this check stops the value just read from the database from being
                        // saved and logged again.
                        if (viewModel.IsCurrentLogSetToOn == (bool)e.NewValue)
                        {
                            return;
                        }

                        viewModel.IsCurrentLogSetToOn = (bool)e.NewValue;
                        facility.eClaimsIsAuditLogRecording = (bool)e.NewValue;
                        dbContext.Entry(facility).State = EntityState.Modified;
                        // Saves through the SaveChanges overload that takes the view model's
                        // ModificationListener.
                        _ = dbContext.SaveChanges(viewModel.ModificationListener);
                        viewModel.UpdateGeneralLog((bool)e.NewValue);
                    }
                }));

        /// <summary>
        /// Search view template.
        /// </summary>
        private const string SearchViewTemplate = "EAuditTrailSearchViewTemplate";

        /// <summary>
        /// Search without results view template.
        /// </summary>
        private const string SearchNoResultsViewTemplate = "EAuditTrailSearchNoResultsViewTemplate";

        /// <summary>
        /// Gets or sets a value indicating whether the current log is set to on.
        /// </summary>
        public bool IsCurrentLogSetToOn { get; set; }

        /// <summary>
        /// Refresh command.
        /// </summary>
        public IconModelCommand RefreshCommand { get; } = new IconModelCommand
        {
            Name = "Refresh",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Client.Base;component/Resources/Images/DarkBlue/refresh-dark-blue.png", System.UriKind.Relative))
        };

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        /// <param name="tableOfContentViewModelViewManager">Table of content view model manager.</param>
        public AuditTrailViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            this.SearchWatermarkText = "Search TELUS eClaims audit trail";
            this.TemplatesResourceDictionary = "AuditTrail/EAuditTrailView.xaml";
            this.ViewTemplate = "EAuditTrailViewTemplate";
            this.RefreshCommand.Executed += this.RefreshCommand_Executed;
            // LogManager.ModificationListener is a static source, so this subscription keeps the
            // view model reachable until Dispose removes it.
            LogManager.ModificationListener.ModificationFound += this.ModificationListener_ModificationFound;
            // The default template is set before the first refresh, so the view has a template
            // before any results arrive.
            this.ModelTemplate = eClaim.Resources.ResourceHelper.GetViewModelTemplate(this.TemplatesResourceDictionary, this.ViewTemplate);
            // The first load runs before the listener starts; later changes arrive through
            // ModificationListener_ModificationFound.
            this.Refresh(this.SearchObject);
            this.InvolveModificationListener();
            this.StartModificationListener("AUDIT-eGeneralLog");
        }

        /// <summary>
        /// Disposes the resources.
        /// </summary>
        public override void Dispose()
        {
            // Must be removed before base disposal, or the static listener keeps calling a
            // disposed view model.
            LogManager.ModificationListener.ModificationFound -= this.ModificationListener_ModificationFound;
            base.Dispose();
        }

        /// <summary>
        /// Handles the <see cref="UniversalCommunications.IModificationListener.ModificationFound" /> event.
        /// </summary>
        /// <param name="s">Source.</param>
        /// <param name="e">ModificationEventArgs.</param>
        private void ModificationListener_ModificationFound(object s, UniversalCommunications.ModificationEventArgs e)
        {
            // The event can arrive on a non-UI thread, so the counter refresh and the list refresh
            // are marshalled to the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                this.TableOfContentViewModelManager.RefreshDocumentCounter();
                // Running the command goes through RefreshCommand_Executed, which moves back to
                // the first page before reloading.
                this.RefreshCommand.Execute(null);
            });
        }

        /// <summary>
        /// Refreshes the audit trail list.
        /// </summary>
        /// <param name="search">Object with search information.</param>
        /// <returns>Exception</returns>
        protected override async Task<System.Exception> OnRefresh(object search)
        {
            System.Exception exception = null;

            // Getting search and page information
            var searchText = (search as string ?? string.Empty).TrimStart().TrimEnd();
            // From is 1-based and becomes the number of rows to skip; with From = 21 and a page
            // size of 20, rows 21 to 40 are taken.
            var from = this.From - 1;
            var totalCount = 0;
            var pageSize = this.PageListSize;
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
            {
                // Uses the context shared from the base class rather than opening one, so it is
                // not disposed here; each Disposing check ends the task without a UI update and
                // with a null exception.
                var dbContext = this.DbContext;
                if (dbContext.Disposing)
                {
                    return;
                }

                var currentCenter = dbContext.Business_Center.FirstOrDefault();
                if (dbContext.Disposing)
                {
                    return;
                }

                // All of the module's rows are loaded into a list, so the search, the count, the
                // sort and the paging below run in memory.
                var logsOnly = dbContext.eGeneralLogs.Where(item => item.Module == eClaim.Models.EClaimCommandsModel.NewClaimName).ToList();
                try
                {
                    // Empty search shows every row, newest first; otherwise a row matches when its
                    // user name or record id starts with the text, or when its category equals the
                    // text exactly.
                    var query = string.IsNullOrEmpty(searchText)
                        ? logsOnly.OrderByDescending(item => item.Timestamp)
                        : logsOnly.Where(item => item.UserName.StartsWith(searchText) || item.RecordId.StartsWith(searchText) || item.Category == searchText).OrderByDescending(logItem => logItem.Timestamp);
                    if (dbContext.Disposing)
                    {
                        return;
                    }

                    totalCount = query.Count();
                    if (dbContext.Disposing)
                    {
                        return;
                    }

                    // When a column sort is active, SortBy re-orders the rows before paging;
                    // otherwise the newest-first order is paged.
                    var logItemsToShow = this.IsSorted
                        ? query.OrderBy(this.SortBy<eGeneralLog>()).Skip(from).Take(pageSize).ToList()
                        : query.Skip(from).Take(pageSize).ToList();

                    // Dependency properties must be set on the UI thread; BeginInvoke queues the
                    // update, so the awaited task can finish before the view has changed.
                    this.Dispatcher.BeginInvoke(
                        new System.Action<System.Collections.Generic.IEnumerable<eGeneralLog>, Business_Center>((itemsArg, facilityArg) =>
                        {
                            this.IsCurrentLogSetToOn = facilityArg?.eClaimsIsAuditLogRecording ?? false;
                            this.IsRecordingAuditLog = this.IsCurrentLogSetToOn;
                            this.SearchHeader = this.SearchResultText;
                            this.LogItems = new ObservableCollection<eGeneralLog>(itemsArg);
                            this.TotalCount = totalCount;
                            // To is the last row number shown: with from = 20, 20 items and 55
                            // rows in total, 40 < 55 gives To = 40; on the last page from = 40 and
                            // 15 items give 55, not less than 55, so To = 55.
                            this.To = from + this.LogItems.Count() < totalCount ? from + pageSize : totalCount;
                            this.Header = eClaim.Models.EClaimCommandsModel.NewClaimName == "eClaims" ? "Audit trail for TELUS eClaims" : "Audit trail for OHIP";
                            // A search chooses the results or no-results template by whether the
                            // page has rows; no search falls back to the default view template.
                            var viewTemplate = !string.IsNullOrEmpty(searchText) ? eClaim.Resources.ResourceHelper.GetViewModelTemplate(this.TemplatesResourceDictionary, this.LogItems.Any() ? SearchViewTemplate : SearchNoResultsViewTemplate) : eClaim.Resources.ResourceHelper.GetViewModelTemplate(this.TemplatesResourceDictionary, this.ViewTemplate);
                            // The template is only replaced when its TemplateSign resource
                            // differs, so a refresh showing the same kind of view keeps the
                            // current one.
                            if (this.ModelTemplate == null || !this.ModelTemplate.EqualsByResource(viewTemplate, "TemplateSign"))
                            {
                                this.ModelTemplate = viewTemplate;
                            }

                            this.SetSortedColumns();
                        }),
                        new object[] { logItemsToShow, currentCenter });
                }
                catch (System.Exception ex)
                {
                    // Errors from the search or paging are returned to the caller instead of
                    // thrown, and the view is left unchanged.
                    exception = ex;
                }
            });
            task.Start();

            await task;
            return exception;
        }

        /// <summary>
        /// Event that triggers when Refresh Command is executed.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">DoWorkEventArgs</param>
        private void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // A manual or listener-driven refresh always returns to the first page.
            this.From = 1;
            this.Refresh(this.SearchObject);
        }

        /// <summary>
        /// Gets or sets the log items.
        /// </summary>
        /// <value>The log items.</value>
        public ObservableCollection<eGeneralLog> LogItems
        {
            get => (ObservableCollection<eGeneralLog>)this.GetValue(LogItemsProperty);
            set => this.SetValue(LogItemsProperty, value);
        }

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>The header.</value>
        public string Header
        {
            get => (string)this.GetValue(HeaderProperty);
            set => this.SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the audit log is recording.
        /// </summary>
        public bool IsRecordingAuditLog
        {
            get => (bool)this.GetValue(IsRecordingAuditLogProperty);
            set => this.SetValue(IsRecordingAuditLogProperty, value);
        }

        /// <summary>
        /// Updates the general log.
        /// </summary>
        private void UpdateGeneralLog(bool isAuditLogRecording)
        {
            // The entry is filed under the Administration category for the current module name,
            // with text ending in "on" or "off".
            _ = LogManager.AddItemToLog("eGeneralLog", "N/A", GeneralLogManager.LogCategories.Administration,
                                                        eClaim.Models.EClaimCommandsModel.NewClaimName, "Audit trail is turned " + (isAuditLogRecording ? "on" : "off"), true);
        }
    }
}
