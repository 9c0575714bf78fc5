/*
 * Lets the user pick a new HCAI status for one document, plus a date, an HCAI number and a lock
 * flag, and leaves those choices in the public properties. The constructor builds the list of
 * offered statuses and reads the document's last logged status. Choosing a status shows or hides
 * the number field and lock button through the NewStatus change callback. On save, if the chosen
 * status belongs to the Submitted or AdjudicationStart queue and the number was edited, the number
 * is checked against the local status logs and then against UoServerClient before the dialog
 * closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Pelterel.HcaiPms.Client.Enums;
using Client.Base.Dialogs.AbstractLayer;
using Hcai.Dialogs;
using Hcai.Models;
using Hcai.Resources;
using Veldenia.Models;

namespace Hcai.Dialogs
{
    public partial class ChangeStatusDialog
    {
        #region DependencyProperties

        /// <summary>
        /// Item source for the status choice, filled once by the parameterized constructor.
        /// </summary>
        public static readonly DependencyProperty StatusesProperty = DependencyProperty.Register("Statuses", typeof(IEnumerable<HcaiStatusInfo>), typeof(ChangeStatusDialog));
        /// <summary>
        /// The callback runs on every NewStatus change: the number container shows for the
        /// Submitted and AdjudicationStart queues, and the lock button only for Submitted. A null
        /// value hides both. Hidden rather than Collapsed keeps their layout space reserved.
        /// </summary>
        public static readonly DependencyProperty NewStatusProperty = DependencyProperty.Register("NewStatusProperty", typeof(HcaiStatusInfo), typeof(ChangeStatusDialog), new PropertyMetadata((d, e) =>
        {
            var ch = d as ChangeStatusDialog;
            var vm = e.NewValue as HcaiStatusInfo;
            if (ch == null) return;
            ch.HcaiNumberContainer.Visibility = vm != null &&
                (vm.Status.GetQueue() == Pelterel.HcaiPms.Client.Enums.HcaiQueue.Submitted ||
                vm.Status.GetQueue() == Pelterel.HcaiPms.Client.Enums.HcaiQueue.AdjudicationStart)
                ? Visibility.Visible : Visibility.Hidden;
            ch.LockButton.Visibility = vm != null && vm.Status.GetQueue() == Pelterel.HcaiPms.Client.Enums.HcaiQueue.Submitted ? Visibility.Visible : Visibility.Hidden;
        }));
        /// <summary>
        /// Starts as DateTime.Now when the parameterized constructor runs.
        /// </summary>
        public static readonly DependencyProperty NewDateProperty = DependencyProperty.Register("NewDateTime", typeof(DateTime), typeof(ChangeStatusDialog));
        public static readonly DependencyProperty HcaiNumberProperty = DependencyProperty.Register("HcaiNumber", typeof(string), typeof(ChangeStatusDialog));
        public static readonly DependencyProperty LockStatusProperty = DependencyProperty.Register("LockStatus", typeof(bool), typeof(ChangeStatusDialog));

        #endregion

        #region Fields

        /// <summary>
        /// Passed to DocumentExistOnHcai so the existence check is made for the right document
        /// type.
        /// </summary>
        private readonly string _ocfType;
        /// <summary>
        /// The number the dialog opened with, compared in OnSave to detect whether the user edited
        /// HcaiNumber.
        /// </summary>
        private readonly string _hcaiNumber;

        #endregion

        #region Properties
        
        /// <summary>
        /// Used in OnSave to exclude this document's own log rows when testing whether a number is
        /// already taken.
        /// </summary>
        private long OcfId { get; }
        /// <summary>
        /// Display name of the latest logged status, taken from CommonData.LastHcaiStatus.
        /// </summary>
        public string CurrStatus { get; }

        public IEnumerable<HcaiStatusInfo> Statuses
        {
            get { return (IEnumerable<HcaiStatusInfo>)GetValue(StatusesProperty); }
            set { SetValue(StatusesProperty, value); }
        }
        public HcaiStatusInfo NewStatus
        {
            get { return (HcaiStatusInfo)GetValue(NewStatusProperty); }
            set { SetValue(NewStatusProperty, value); }
        }
        public DateTime NewDateTime
        {
            get { return (DateTime)GetValue(NewDateProperty); }
            set { SetValue(NewDateProperty, value); }
        }
        public string HcaiNumber
        {
            get { return (string)GetValue(HcaiNumberProperty); }
            set { SetValue(HcaiNumberProperty, value); }
        }
        public bool LockStatus
        {
            get { return (bool)GetValue(LockStatusProperty); }
            set { SetValue(LockStatusProperty, value); }
        }

        #endregion
        
        /// <summary>
        /// Only builds the visual tree and leaves OcfId, CurrStatus, Statuses and the original
        /// number unset.
        /// </summary>
        public ChangeStatusDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ocfIdStatus is the current status as an int so it can be left out of the offered list.
        /// allowAdjudicated adds more choices, and isInvoice picks which setting enables the lock
        /// button.
        /// </summary>
        public ChangeStatusDialog(long id, int ocfIdStatus, string ocfType, string hcaiNumber, bool lockStatus, bool allowAdjudicated, bool isInvoice)
        {
            InitializeComponent();

            _ocfType = ocfType;

            OcfId = id;

            NewDateTime = DateTime.Now;

            // Resubmission and CancelledByAdjuster are always offered, and Adjudicated, Accepted
            // and Rejected only when allowAdjudicated is true. Whichever equals ocfIdStatus is
            // dropped, and the rest are sorted by enum value. For example, with allowAdjudicated
            // false and ocfIdStatus equal to (int)Resubmission, only CancelledByAdjuster remains.
            Statuses = Enum.GetValues(typeof(Pelterel.HcaiPms.Client.Enums.HcaiStatus)).OfType<Pelterel.HcaiPms.Client.Enums.HcaiStatus>()
                .Where(s => (int)s != ocfIdStatus && (s == Pelterel.HcaiPms.Client.Enums.HcaiStatus.Resubmission ||
                    s == Pelterel.HcaiPms.Client.Enums.HcaiStatus.CancelledByAdjuster ||
                     (allowAdjudicated && (s == Pelterel.HcaiPms.Client.Enums.HcaiStatus.Adjudicated || s == Pelterel.HcaiPms.Client.Enums.HcaiStatus.Accepted ||
                     s == Pelterel.HcaiPms.Client.Enums.HcaiStatus.Rejected))))
                .Select(s => new HcaiStatusInfo { Status = s, Name = s.ToName() }).OrderBy(s => (int)s.Status).ToArray();

            var ocfType1 = Pelterel.HcaiPms.Client.Enums.DocumentTypeHelper.FromString(ocfType);
            var currStatus = CommonData.LastHcaiStatus(DbContext, id, ocfType1);
            // OCFStatus is cast through int to HcaiStatus so ToName can produce the display text.
            CurrStatus = ((Pelterel.HcaiPms.Client.Enums.HcaiStatus)(int)currStatus.OCFStatus).ToName();

            // Both copies start equal, so OnSave runs the number checks only after the user
            // changes HcaiNumber.
            _hcaiNumber = HcaiNumber = hcaiNumber;
            LockStatus = lockStatus;

            // NewStatus is still null here, so the container starts hidden until the callback
            // shows it.
            HcaiNumberContainer.Visibility = Visibility.Hidden;
            // For a document currently in the Submitted queue the lock button stays visible but is
            // enabled per the invoice or document setting. Otherwise it is hidden, though choosing
            // a Submitted status later makes it visible again without changing IsEnabled.
            var q = ((Pelterel.HcaiPms.Client.Enums.HcaiStatus) (int) currStatus.OCFStatus).GetQueue();
            if (q == Pelterel.HcaiPms.Client.Enums.HcaiQueue.Submitted)
            {
                LockButton.IsEnabled = isInvoice ? CommonData.StatusInvoiceChangeEnabled : CommonData.StatusDocumentChangeEnabled;
            }
            else
            {
                LockButton.Visibility = Visibility.Hidden;
            }
        }

        protected override async void OnSave(object commandParameter, DialogState currentState)
        {
            // Nothing is saved until a new status has been chosen.
            if (NewStatus == null)
            {
                CommonData.PromptMessage("Please select a new status.", "Prompt");
                return;
            }
            // Statuses outside these two queues, or an unchanged number, skip every check and
            // close straight away.
            var queue = NewStatus.Status.GetQueue();
            if (queue == Pelterel.HcaiPms.Client.Enums.HcaiQueue.Submitted || queue == Pelterel.HcaiPms.Client.Enums.HcaiQueue.AdjudicationStart)
            {
                if (_hcaiNumber != HcaiNumber)
                {
                    // Copied to a local so the query lambda and the background task use one fixed
                    // value.
                    var hcaiNumber = HcaiNumber;
                    // Case-insensitive match against current-status rows whose InvoiceID and
                    // ReportID both differ from OcfId, meaning the number is already current on
                    // some other document.
                    if (((UniversalCPR)DbContext).HCAIStatusLogs.Any(s => s.IsCurrentStatus && s.InvoiceID != OcfId && s.ReportID != OcfId
                                                          && s.HCAIDocNumber.ToLower() == hcaiNumber.ToLower()))
                    {
                        CommonData.PromptMessage("This HCAI number belongs to another document", "Prompt");
                        return;
                    }

                    // exists stays null if the call throws, and errorMessage receives either the
                    // out message or the exception text.
                    bool? exists = null;
                    WaitUserControl.Visibility = Visibility.Visible;
                    string errorMessage = string.Empty;
                    // The remote check runs on a worker thread. Awaiting it from the UI thread
                    // resumes there, so the visibility changes after it run on the dispatcher.
                    var task = new System.Threading.Tasks.Task(() =>
                    {
                        try
                        {
                            exists = UoServerClient.DocumentExistOnHcai(hcaiNumber, _ocfType, out errorMessage);
                        }
                        catch (Exception ex)
                        {
                            errorMessage = ex.Message;
                        }
                    });
                    task.Start();
                    await task;

                    WaitUserControl.Visibility = Visibility.Collapsed;
                    // A null result or any error text keeps the dialog open after showing the
                    // error.
                    if (exists == null || !string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "The UO service is stopped." + Environment.NewLine + errorMessage;
                        if (!String.IsNullOrEmpty(errorMessage))
                        {
                            Hcai.Resources.CommonData.ErrorMessage(errorMessage, "Error");
                        }
                        return;
                    }

                    // False means the service answered but does not know the number.
                    if (exists == false)
                    {
                        CommonData.PromptMessage("Make sure the HCAI document number is correct and try again.", "HCAI number does not exist");
                        return;
                    }
                }
            }

            // Only this path sets DialogResult to true.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closes without setting DialogResult, so the caller sees the dialog as not accepted.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }

        private void LockButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Only flips the flag and updates the tooltip to match.
            LockStatus = !LockStatus;
            LockButton.ToolTip = LockStatus ? "Status will be locked" : "Status will be unlocked";
        }
    }
}
