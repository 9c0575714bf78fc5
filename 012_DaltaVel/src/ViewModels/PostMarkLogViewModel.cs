/*
 * Shows one page of sent-mail log entries and reloads it whenever the stream, search text or
 * paging changes. The constructor shows a loading template, triggers the first Refresh and starts
 * a modification listener under a process-wide notification id. OnRefresh copies the paging,
 * search and stream values on the UI thread, then queries SendClient.GetPostMarkMailLogItems on a
 * worker task. It sorts the returned page and marshals the items, counts and view template back to
 * the dispatcher. A service error is turned into an exception and returned rather than thrown.
 * ViewCommand opens a PostMarkMailViewModel window for the selected entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Dynamic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CustomElements.Commands;
using CustomElements.Extensions;
using Client.Base.Extensions;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using UniversalCommunications;
using Veldenia.Models;
using DaltaVel.Resources;
using MailerSmtp.Model;

namespace DaltaVel.ViewModels
{
    public class PostMarkLogViewModel : TableOfContentsNavigatedViewModel,
                                        ITableOfContentViewModelManager,
                                        IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// Template keys used only when search text is present: the first when the page has
        /// matches, the second when it comes back empty.
        /// </summary>
        private const string SearchViewTemplate = "LogSearchViewTemplate";
        private const string SearchNoResultsViewTemplate = "LogSearchNoResultsViewTemplate";

        #region Static fields

        /// <summary>
        /// The numeric StreamType is what OnRefresh compares: 2 queries broadcast logs, and any
        /// other value queries transactional ones.
        /// </summary>
        private static readonly List<StreamTypeInfo> _streamTypes =
            new List<StreamTypeInfo>
            {
                new StreamTypeInfo {StreamType = 0, Name = "Transactional stream"},
                new StreamTypeInfo {StreamType = 2, Name = "Broadcast stream"}
            };

        /// <summary>
        /// Default value of StreamTypeProperty, so a new instance starts on stream 0 and its first
        /// query is non-broadcast.
        /// </summary>
        private static readonly StreamTypeInfo _defaultStreamType =
            _streamTypes.First(t => t.StreamType == 0);

        #endregion

        #region Notification

        /// <summary>
        /// Static, so every instance in the process shares it. The constructor fills it only while
        /// it is blank, so the first instance's database name fixes it for later ones.
        /// </summary>
        public static string NotificationObjectId { get; set; }

        #endregion

        /// <summary>
        /// Rows per page, sent to the log query and used to bound To.
        /// </summary>
        protected override int PageListSize { get; set; } = 25;

        #region Dependency properties

        public static readonly DependencyProperty LogItemsProperty =
            DependencyProperty.Register("LogItems",
                                        typeof(ObservableCollection<MailLogItem>),
                                        typeof(PostMarkLogViewModel));

        public static readonly DependencyProperty SelectedLogItemProperty =
            DependencyProperty.Register("SelectedLogItem",
                                        typeof(MailLogItem),
                                        typeof(PostMarkLogViewModel));

        public static readonly DependencyProperty StreamTypesProperty =
            DependencyProperty.Register("StreamTypes",
                                        typeof(List<StreamTypeInfo>),
                                        typeof(PostMarkLogViewModel));

        /// <summary>
        /// The metadata callback refreshes on every stream change and keeps the current From,
        /// unlike the command handlers, which go back to row 1.
        /// </summary>
        public static readonly DependencyProperty StreamTypeProperty =
            DependencyProperty.Register("StreamType",
                                        typeof(StreamTypeInfo),
                                        typeof(PostMarkLogViewModel),
                                        new PropertyMetadata(_defaultStreamType,
                                                             (d, e) =>
                                                                 (d as PostMarkLogViewModel)?.Refresh()));

        #endregion

        #region Properties

        public ObservableCollection<MailLogItem> LogItems
        {
            get { return (ObservableCollection<MailLogItem>)GetValue(LogItemsProperty); }
            set { SetValue(LogItemsProperty, value); }
        }

        public MailLogItem SelectedLogItem
        {
            get { return (MailLogItem)GetValue(SelectedLogItemProperty); }
            set { SetValue(SelectedLogItemProperty, value); }
        }

        public List<StreamTypeInfo> StreamTypes
        {
            get { return (List<StreamTypeInfo>)GetValue(StreamTypesProperty); }
            set { SetValue(StreamTypesProperty, value); }
        }

        public StreamTypeInfo StreamType
        {
            get { return (StreamTypeInfo)GetValue(StreamTypeProperty); }
            set { SetValue(StreamTypeProperty, value); }
        }

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        /// <summary>
        /// Explicit interface member that hands out the view model's own dispatcher.
        /// </summary>
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => base.Dispatcher;

        #endregion

        #region Commands

        public IconModelCommand RefreshCommand { get; } = new IconModelCommand { Name = "Refresh", Icon = new BitmapImage(new Uri("/eBroadcast;component/Resources/Images/DarkBlue/refresh.png", UriKind.Relative)) };

        public ModelCommand ViewCommand { get; } = new ModelCommand();

        /// <summary>
        /// Shares RefreshCommand's handler, so a broadcast change also resets paging to the first
        /// page.
        /// </summary>
        public ModelCommand BroadcastChangedCommand { get; } = new ModelCommand();
        #endregion

        #region Constructor

        public PostMarkLogViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            SearchWatermarkText = "Search for subject or recipient";

            TemplatesResourceDictionary = "PostMarkLog/PostMarkLogView.xaml";
            ViewTemplate = "LogViewTemplate";

            RefreshCommand.Executed += RefreshCommand_Executed;
            ViewCommand.Executed += ViewCommandOnExecuted;
            BroadcastChangedCommand.Executed += RefreshCommand_Executed;

            // Assigns the shared static list itself, not a copy.
            StreamTypes = _streamTypes;

            // The loading template is set before the first Refresh so the view shows something
            // until OnRefresh installs the real template.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            Refresh(SearchObject);

            string databaseName = DbContext.GetDatabaseName();
            if (string.IsNullOrWhiteSpace(NotificationObjectId))
            {
                // Built from the app id, the "-PostMarkLog-" marker and the current database name.
                NotificationObjectId = CommonData.AppId + "-PostMarkLog-" + databaseName;
            }

            InvolveModificationListener();
            StartModificationListener(NotificationObjectId);
        }

        #endregion

        #region Methods

        #region Overriden update data

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // From is the 1-based first row shown and from is the zero-based offset sent to the
            // service. For example, From 26 gives 25, and From 0 or 1 gives 0.
            int from = From > 0 ? From - 1 : 0;

            // These values are read here on the UI thread because a DependencyObject can only be
            // read on its owning thread; the task uses the copies. A non-string search becomes
            // empty, and surrounding whitespace is removed.
            string searchText = (search as string ?? string.Empty).TrimStart().TrimEnd();
            string idSelected = SelectedLogItem?.MessageId;
            int pageSize = PageListSize;
            bool isBroadcast = StreamType?.StreamType == 2;

            MainWindow.WaitBegin();
            Task task = new Task(() =>
                {
                    try
                    {
                        string emailAddress = null;
                        string subject = null;

                        if (!string.IsNullOrEmpty(searchText))
                        {
                            // Text that passes the email check filters by recipient, and any other
                            // text filters by subject. Empty text sends neither filter.
                            if (HelperValidation.ValidateEmail(searchText))
                                emailAddress = searchText;
                            else
                                subject = searchText;
                        }

                        int totalCount;
                        string errorMessage;
                        var items = SendClient.GetPostMarkMailLogItems(from, pageSize, isBroadcast, emailAddress, subject, out totalCount, out errorMessage);

                        // An error reported through the out parameter becomes an exception, which
                        // the catch below stores for the caller.
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            throw new Exception(errorMessage);
                        }

                        List<MailLogItem> queueLogItems = new List<MailLogItem>();

                        if (items != null && items.Any())
                        {
                            // Without a user sort, entries are ordered newest ReceivedAt first;
                            // otherwise the dynamic LINQ ordering from SortBy applies. Either way,
                            // only the fetched page is reordered, not the whole log.
                            queueLogItems = !IsSorted
                                                ? items.OrderByDescending(item => item.ReceivedAt).ToList()
                                                : items.OrderBy(SortBy<MailLogItem>()).ToList();
                        }

                        // The UI updates are queued on the dispatcher. BeginInvoke does not wait,
                        // so the task and WaitEnd can finish before these assignments run.
                        Dispatcher.BeginInvoke((Action<IEnumerable<MailLogItem>>)(argQueueLogItems =>
                        {
                            SearchHeader = SearchResultText;
                            LogItems = new ObservableCollection<MailLogItem>(argQueueLogItems);
                            // Restores the previous selection by MessageId; the selection becomes
                            // null when that message is not on the new page.
                            SelectedLogItem = LogItems.FirstOrDefault(t => t.MessageId == idSelected);
                            TotalCount = totalCount;
                            // To is the last row shown, clamped to the total. With from 25, page
                            // size 25 and a total of 60, To is 50; with a total of 40, To is 40.
                            To = from + pageSize < totalCount ? from + pageSize : totalCount;

                            // An empty result shows 0 to 0. Otherwise a From of 0 becomes 1, so
                            // the range starts at the first row.
                            if (To == 0)
                            {
                                From = 0;
                            }
                            else if (From == 0)
                            {
                                From = 1;
                            }

                            var template = !string.IsNullOrEmpty(searchText)
                                               ? ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, LogItems.Any() ? SearchViewTemplate : SearchNoResultsViewTemplate)
                                               : ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

                            // The template is replaced only when none is set or EqualsByResource
                            // reports a different "TemplateSign", so an unchanged template stays
                            // in place.
                            if (ModelTemplate == null || !ModelTemplate.EqualsByResource(template, "TemplateSign"))
                            {
                                ModelTemplate = template;
                            }

                            SetSortedColumns();
                        }), queueLogItems);
                    }
                    catch (Exception ex)
                    {
                        // Stored and returned from OnRefresh instead of escaping the task.
                        exception = ex;
                    }
                });
            task.Start();
            await task;
            MainWindow.WaitEnd();

            return exception;
        }

        #endregion

        #region Command handlers

        private void RefreshCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Returns to the first page before reloading.
            From = 1;
            Refresh(SearchObject);
        }

        #endregion

        protected override void OnSearch(DependencyPropertyChangedEventArgs e)
        {
            // Only an empty value refreshes here. Clearing the box reloads the unfiltered list,
            // while non-empty text is only stored in SearchObject.
            SearchObject = e.NewValue;
            if (string.IsNullOrEmpty((string)SearchObject))
            {
                Refresh(SearchObject);
            }
        }

        private void ViewCommandOnExecuted(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Nothing opens without a selection; the detail view model reads the item's fields in
            // its constructor.
            if (SelectedLogItem == null)
                return;

            // Passes this view model as the detail window's table-of-contents manager, and shows
            // the window only when one is returned.
            var window = OwnerWindow.CreateSeparateWindow(separateWindow => new PostMarkMailViewModel(separateWindow, this, SelectedLogItem));
            window?.Show();
        }

        public void RefreshDocumentCounter()
        {
        }

        public void RefreshLists()
        {
            // Calls Refresh without arguments, unlike the other call sites, which pass
            // SearchObject.
            Refresh();
        }

        #endregion
    }
}
