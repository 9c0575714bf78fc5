/*
 * Shows the log entries for one claim or predetermination, newest first. The constructor stores
 * the document id and type, builds a heading, then calls Refresh. OnRefresh queries EClaimsLogs on
 * a background task, filtering by DocumentType and InvoiceId. It passes the ordered list to the UI
 * thread as an ObservableCollection. Closing is the only action the dialog handles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.Dialogs.AbstractLayer;
using Client.Base.Models;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for LogDialog.xaml
    /// </summary>
    public partial class LogDialog : AbstractDialog
    {
        private double DocumentId { get; }

        private string DocumentType { get; }

        /// <summary>
        /// Registered under the name "ClaimId", which matches the ClaimId wrapper below and not the
        /// field name.
        /// </summary>
        public static readonly DependencyProperty DocumentIdProperty = DependencyProperty.Register(
            "ClaimId", typeof(string), typeof(LogDialog),
            new PropertyMetadata(null));

        public string ClaimId
        {
            get { return (string)GetValue(DocumentIdProperty); }
            set { SetValue(DocumentIdProperty, value); }
        }

        /// <summary>
        /// Has no metadata, so LogItems stays null until the first load finishes.
        /// </summary>
        public static readonly DependencyProperty LogItemsProperty = DependencyProperty.Register(
            "LogItems", typeof(ObservableCollection<EClaimsLog>), typeof(LogDialog));

        public ObservableCollection<EClaimsLog> LogItems
        {
            get { return (ObservableCollection<EClaimsLog>)GetValue(LogItemsProperty); }
            set { SetValue(LogItemsProperty, value); }
        }

        public LogDialog()
        {
            InitializeComponent();
        }

        public LogDialog(double documentId, string documentType)
        {
            InitializeComponent();
            // These must be set before Refresh, because the query reads both of them.
            DocumentId = documentId;
            DocumentType = documentType;
            // "Pred" maps to "Predetermination" and any other type to "Claim"; for example, (42,
            // "Pred") gives "Predetermination No. 42".
            var id = documentType == "Pred" ? "Predetermination" : "Claim";
            ClaimId = $"{id} No. {DocumentId}";
            Refresh();
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            var task = new Task(() =>
            {
                try
                {
                    // Filters on the raw type string passed in, not on the display label, and
                    // sorts by When in descending order.
                    var logItems = DbContext.EClaimsLogs.Where(item => item.DocumentType == DocumentType && item.InvoiceId == DocumentId)
                            .OrderByDescending(logItem => logItem.When).ToList();

                    // The collection is created on the UI thread through BeginInvoke, because
                    // LogItems is a dependency property.
                    Dispatcher.BeginInvoke(
                        new Action<IEnumerable<EClaimsLog>>(listArg =>
                        {
                            LogItems = new ObservableCollection<EClaimsLog>(listArg);
                        }), logItems);

                }
                catch (Exception ex)
                {
                    // Query errors are returned to the caller of OnRefresh instead of being
                    // thrown, and LogItems stays unchanged.
                    exception = ex;
                }
            });

            task.Start();

            await task;

            return exception;
        }

        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }
    }
}
