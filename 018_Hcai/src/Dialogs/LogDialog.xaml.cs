/*
 * Shows the status event log for one document. The constructor derives the document id, type,
 * invoice flag and displayed number from a table line item, then calls Refresh(null). OnRefresh
 * queries the matching HCAIStatusLogs on a worker task and trims one trailing newline from each
 * error message. It then queues work on the dispatcher that builds the row view-models, looks up
 * the applicant name and picks the HCAI number of the newest row by timestamp. Exceptions from the
 * query are returned rather than thrown.
 */
using Hcai.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Veldenia.Models;

namespace Hcai.Dialogs
{
    public partial class LogDialog
    {
        #region DependencyProperties
        public static readonly DependencyProperty ApplicantProperty = DependencyProperty.Register("Applicant", typeof (string), typeof (LogDialog));
        public static readonly DependencyProperty DocumentNameProperty = DependencyProperty.Register("DocumentName", typeof(string), typeof(LogDialog));
        public static readonly DependencyProperty DocumentNumberProperty = DependencyProperty.Register("DocumentNumber", typeof(string), typeof(LogDialog));
        public static readonly DependencyProperty HcaiDocumentNumberProperty = DependencyProperty.Register("HcaiDocumentNumber", typeof(string), typeof(LogDialog));        
        /// <summary>
        /// Replaced with a new collection on each refresh rather than edited in place.
        /// </summary>
        public static readonly DependencyProperty LogItemsProperty = DependencyProperty.Register("LogItems", typeof(ObservableCollection<HcaiStatusLogVm>), typeof(LogDialog));
        #endregion

        #region Properties
        /// <summary>
        /// Holds OCFID and is compared with InvoiceID for invoices and ReportID otherwise.
        /// </summary>
        private double DocumentId { get; }
        private string DocumentType { get; }
        private bool IsInvoice { get; }

        public string Applicant
        {
            get { return (string)GetValue(ApplicantProperty); }
            set { SetValue(ApplicantProperty, value); }
        }
        public string DocumentName
        {
            get { return (string)GetValue(DocumentNameProperty); }
            set { SetValue(DocumentNameProperty, value); }
        }
        public string DocumentNumber
        {
            get { return (string)GetValue(DocumentNumberProperty); }
            set { SetValue(DocumentNumberProperty, value); }
        }
        public string HcaiDocumentNumber
        {
            get { return (string)GetValue(HcaiDocumentNumberProperty); }
            set { SetValue(HcaiDocumentNumberProperty, value); }
        }
        public ObservableCollection<HcaiStatusLogVm> LogItems
        {
            get { return (ObservableCollection<HcaiStatusLogVm>)GetValue(LogItemsProperty); }
            set { SetValue(LogItemsProperty, value); }
        }
        #endregion

        #region Ctor
        public LogDialog(HcaiTableLineItem item)
        {
            InitializeComponent();
            
            DocumentId = item.OCFID;
            DocumentType = item.OCFType;
            Title = "Event log for " + DocumentType;

            // Only the OCF21B and OCF21C types count as invoices. This choice selects both the
            // label text and which id column the log query matches.
            IsInvoice = DocumentType == "OCF21B" || DocumentType == "OCF21C";
            DocumentName = IsInvoice ? "Invoice No:" : "Document:";

            // Examples: OCF18 with PlanNo 3 gives "OCF18-3" and a null PlanNo gives "OCF18-0". An
            // invoice with OCFID 42 gives "0000042", zero-padded to seven digits. FORM1 shows the
            // type name, and any other type shows an empty string.
            switch (item.OCFType)
            {
                case "OCF18":
                case "OCF23":
                    DocumentNumber = $"{item.OCFType}-{item.PlanNo ?? 0}";
                    break;
                case "OCF21B":
                case "OCF21C":
                    DocumentNumber = $"{item.OCFID:D7}";
                    break;
                case "FORM1":
                    DocumentNumber = item.OCFType ?? "";
                    break;
                default:
                    DocumentNumber = "";
                    break;
            }

            Refresh(null);
        }
        #endregion

        #region Methods
        protected override async System.Threading.Tasks.Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            var task = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    // Rows must have the same type and an id matching the column chosen by
                    // IsInvoice, ordered newest StatusOrder first. ToArray runs the query inside
                    // the task rather than on the UI thread.
                    var items = ((UniversalCPR)DbContext).HCAIStatusLogs.Where(item => item.OCFType == DocumentType && (IsInvoice && item.InvoiceID == DocumentId || !IsInvoice && item.ReportID == DocumentId))
                        .OrderByDescending(logItem => logItem.StatusOrder).ToArray();
                    // Removes exactly one trailing Environment.NewLine, so "Timeout\r\n" becomes
                    // "Timeout" on Windows, and messages without it are left as is.
                    foreach (var t in items.Where(t => !string.IsNullOrEmpty(t.ErrorMsg) && t.ErrorMsg.EndsWith(Environment.NewLine)))
                        t.ErrorMsg = t.ErrorMsg.Substring(0, t.ErrorMsg.Length - Environment.NewLine.Length);

                    // BeginInvoke only queues this work, so the task, and the await below, can
                    // finish before LogItems is set. An exception thrown inside the queued
                    // delegate is raised on the dispatcher, not caught by the surrounding try.
                    Dispatcher.BeginInvoke(new Action<HCAIStatusLog[]>(listArg =>
                    {
                        var list = new ObservableCollection<HcaiStatusLogVm>();
                        foreach (var i in listArg)
                        {
                            list.Add(new HcaiStatusLogVm(i));
                        }
                        LogItems = list;
                        // get applicant
                        var firstOrDefault = listArg.FirstOrDefault();
                        if (firstOrDefault != null)
                        {
                            // The applicant comes from the first row, the one with the highest
                            // StatusOrder. Invoices are looked up in InvoceGeneralInfoes, and
                            // reports only when ReportID is positive. Any missing link in the
                            // Client_Case chain leaves Applicant null.
                            Veldenia.Models.Client client = null;

                            if (IsInvoice)
                            {
                                var invoice = ((UniversalCPR)DbContext).InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == firstOrDefault.InvoiceID);
                                client = invoice?.Client_Case?.Client;
                            }
                            else if(firstOrDefault.ReportID.HasValue && firstOrDefault.ReportID > 0)
                            {
                                var example = ((UniversalCPR)DbContext).PaperWorks.FirstOrDefault(d => d.ReportID == firstOrDefault.ReportID);
                                client = example?.Client_Case?.Client;
                            }

                            Applicant = client?.ClientNameLf;
                        }
                        // Ordered by TimeStamp, not StatusOrder, so the chosen row can differ from
                        // the one used for the applicant. An empty log gives null.
                        HcaiDocumentNumber = LogItems.OrderByDescending(s=>s.TimeStamp).FirstOrDefault()?.HcaiDocNumber;
                    }), new object[] { items });
                }
                catch (Exception ex)
                {
                    // Captured so the caller gets the failure as the return value.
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
        #endregion
    }
}
