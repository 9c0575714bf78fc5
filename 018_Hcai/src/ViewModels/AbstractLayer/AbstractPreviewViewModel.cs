/*
 * Serves as the base view model for a separate window that previews one HCAI line item in a given
 * queue. Derived classes supply the report model through GetReportModel, which the adjudication
 * check, partial-approval editing and printing all read. The constructor stores the item and
 * queue, picks the view template, wires the command handlers and fills the header panel from the
 * invoice type and the CommonData feature flags. A status change runs a dialog and a second
 * confirmation, then updates the local database according to the move between queues, then sends
 * the status to the server. Only when the server reports no error does it write the new values
 * into Item and pick the template again. Copying the HCAI number shows a message that a background
 * task hides after ten seconds, unless a later copy has happened since.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Hcai.Dialogs;
using Hcai.Models;
using CustomElements.Commands;
using UniversalCommunications.Notifications;
using Hcai.Report;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.AR;
using Pelterel.HcaiPms.Client.Models.Uo;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Hcai.DbWork;
using Hcai.Report.Model;
using Hcai.Report.Model.Form1;
using Hcai.Report.Model.Ocf18;
using Hcai.Report.Model.Ocf21b;
using Hcai.Report.Model.Ocf21c;
using Hcai.Report.Model.Ocf23;
using Hcai.Resources;
using Hcai.Vm;
using Veldenia.Models;

namespace Hcai.ViewModels.AbstractLayer
{
    /// <summary>
    /// Represents the preview view model
    /// </summary>
    public abstract class AbstractPreviewViewModel : SeparateWindowViewModel
    {
        /// <summary>
        /// Indicates whether document is an invoice
        /// </summary>
        private readonly bool _isInvoice;

        /// <summary>
        /// Indicates number of clicks on COPY HCAI TO CLIPBOARD
        /// </summary>
        private uint _counterCopy;

        /// <summary>
        /// The previewed line item. Successful status and lock changes mutate it in place, so the
        /// header and template stay in step with it.
        /// </summary>
        public HcaiTableLineItem Item { get; private set; }

        /// <summary>
        /// SetItem assigns this together with the template. QueueHeader and printing read it.
        /// </summary>
        public HcaiQueue Queue { get; set; }

        public IconModelCommand ViewLogCommand { get; } =
            new IconModelCommand
            {
                Name = "View log",
                Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/activity-log-blue.png",
                    UriKind.Relative))
            };

        public IconModelCommand ChangeStatusCommand { get; } =
            new IconModelCommand
            {
                Name = "Change status",
                Icon = new BitmapImage(new Uri("/Hcai;component/Resources/Images/Blue/status-change-blue.png",
                    UriKind.Relative))
            };

        public IconModelCommand PrintCommand { get; } =
            new IconModelCommand
            {
                Name = "Print",
                Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/Blue/print-blue.png",
                    UriKind.Relative))
            };

        public IconModelCommand CopyNumberCommand { get; } =
            new IconModelCommand
            {
                Name = "Copy HCAI Number",
                Icon = new BitmapImage(new Uri("/Hcai;component/Resources/Images/Grey/copy-grey.png",
                    UriKind.Relative))
            };

        public ModelCommand CopyMessageCloseCommand { get; } = new ModelCommand();

        public ModelCommand LockChangeCommand { get; } = new ModelCommand();

        /// <summary>
        /// Shows the queue enum's name as text.
        /// </summary>
        public string QueueHeader => Queue.ToString();

        /// <summary>
        /// Starts Collapsed through the property metadata below. A copy sets it to Visible, and
        /// either the close command or the ten-second timer sets it back to Collapsed.
        /// </summary>
        public Visibility SuccessfullyCopyMessageVisibility
        {
            get { return (Visibility)GetValue(SuccessfullyCopyMessageVisibilityProperty); }
            set { SetValue(SuccessfullyCopyMessageVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CopyMessageVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SuccessfullyCopyMessageVisibilityProperty =
            DependencyProperty.Register("SuccessfullyCopyMessageVisibility", typeof(Visibility),
                typeof(AbstractPreviewViewModel), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// The item must be non-null with a non-null OCFType, because the constructor reads
        /// Item.OCFType directly.
        /// </summary>
        protected AbstractPreviewViewModel(Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager, HcaiTableLineItem item,
            HcaiQueue queue)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // This has to run first, since the invoice check on the next line reads Item.
            SetItem(item, queue);
            // Invoice detection is a case-insensitive prefix test: "ocf21b" becomes "OCF21B" and
            // counts as an invoice, while "OCF18" or "FORM1" does not.
            _isInvoice = Item.OCFType.ToUpper().StartsWith("OCF21");
            WindowTitle = $"HCAI {item.OCFType} {CommonData.LoggedInInformation}";
            HeaderTitle = item.OCFType;
            OwnerWindow.WindowState = WindowState.Normal;
            OwnerWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ViewLogCommand.Executed += ViewLogCommand_Executed;
            ChangeStatusCommand.Executed += ChangeStatusCommand_Executed;
            PrintCommand.Executed += PrintCommand_Executed;
            LockChangeCommand.Executed += LockChangeCommand_Executed;
            CopyNumberCommand.Executed += CopyNumberCommand_Executed;

            // The panel is emptied so that only the commands added below appear, in the order they
            // are added.
            HeaderPanelCommands.Clear();

            // Check if we need to show the change status control
            if (_isInvoice && CommonData.StatusInvoiceChangeEnabled ||
                !_isInvoice && CommonData.StatusDocumentChangeEnabled)
            {
                // Request status change button
                if (queue != HcaiQueue.Processing)
                {
                    // The change-status button is withheld while the item sits in the Processing
                    // queue, even when the feature flag is on.
                    HeaderPanelCommands.Add(ChangeStatusCommand);
                }
            }

            // Request view log
            if (CommonData.PreviewDocumentAuditLogEnabled)
            {
                HeaderPanelCommands.Add(ViewLogCommand);
            }

            // Request print button
            if (PrintCommand.IsEnabled)
            {
                // IsEnabled is read only here, so changing it later does not add or remove the
                // button.
                HeaderPanelCommands.Add(PrintCommand);
            }

            CopyMessageCloseCommand.Executed += CopyMessageCloseCommandOnExecuted;
        }


        /// <summary>
        /// The default label shares the ReadyToSubmit case, so Processing and any unlisted queue
        /// use the ReadyToSubmit template.
        /// </summary>
        private void SetItem(HcaiTableLineItem item, HcaiQueue queue)
        {
            Item = item;
            Queue = queue;
            switch (queue)
            {
                default:
                case HcaiQueue.ReadyToSubmit:
                    ViewTemplate = "ReadyToSubmitViewTemplate";
                    break;
                case HcaiQueue.SubmissionFailed:
                    ViewTemplate = "SubmissionFailedViewTemplate";
                    break;
                case HcaiQueue.SuccessfullyDelivered:
                    ViewTemplate = "SuccessfullyDeliveredViewTemplate";
                    break;
                case HcaiQueue.AdjusterResponse:
                    ViewTemplate = "AdjusterResponseViewTemplate";
                    break;
            }
        }

        /// <summary>
        /// Notification commands are deliberately ignored by this preview.
        /// </summary>
        protected override void OnObjectChanged(NotificationCommand command)
        {
        }


        #region Status Change

        /// <summary>
        /// This is passed to the status dialog. It is true only when the report model is a
        /// ReportOcfBase with a positive proposed amount; for example, TotalProposed 0 yields
        /// false.
        /// </summary>
        private bool AllowAdjudicated
        {
            get
            {
                var model = (GetReportModel() as ReportOcfBase);
                if (model == null)
                {
                    return false;
                }
                if (model.OcfType == "FORM1")
                {
                    var form1Model = model as ReportForm1;
                    // A "FORM1" type whose model is not a ReportForm1 yields false. FORM1 is
                    // judged on its monthly care benefit rather than TotalProposed.
                    return form1Model is ReportForm1 && form1Model.TotalProposedMonthlyCareBenefit > 0;
                }
                return model.TotalProposed > 0;
            }
        }

        private void ViewLogCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Opens the log for this item modally, owned by the preview window.
            var dlg = new LogDialog(Item)
            {
                Owner = OwnerWindow
            };
            dlg.ShowDialog();
        }
        
        private bool ConfirmUser()
        {
            // This is a second, explicit warning that the user must accept after the status
            // dialog. Returning false cancels the whole change.
            return CommonData.ConfirmWarningMessage(
                $"This action may cause irreversible consequences.{Environment.NewLine}USE AT YOUR OWN RISK.{Environment.NewLine}Are you sure you want to force HCAI Status Change?",
                "Warning! HCAI Status Change"
            );
        }

        private void CopyNumberCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Puts the item's HCAI number on the clipboard, then shows the transient confirmation.
            Clipboard.SetText(Item.HCAINumber);
            ViewSuccessfullyCopyMessage();
        }
        
        private void CopyMessageCloseCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            SuccessfullyCopyMessageVisibility = Visibility.Collapsed;
        }
        
        private void ViewSuccessfullyCopyMessage()
        {
            // Each copy gets a sequence number, so only the newest message's timer is allowed to
            // hide it.
            ++_counterCopy;
            SuccessfullyCopyMessageVisibility = Visibility.Visible;

            // The counter value is handed over as task state when the task is created, so every
            // task keeps its own number. For example, copies at 0 s and 3 s get 1 and 2. At 10 s
            // the first task sees 1 ≠ 2 and leaves the message visible, and at 13 s the second
            // task sees 2 = 2 and hides it.
            var task = new Task(counterCopy =>
            {
                // Blocks a thread-pool thread for ten seconds instead of the UI thread.
                Thread.Sleep(10*1000);
                var counter = (uint) counterCopy;

                // The dependency property must be set on the UI thread, so the comparison and the
                // hiding are posted to the dispatcher.
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    // Hide only last message, others hidden automatically when clicked
                    if (counter == _counterCopy)
                    {
                        SuccessfullyCopyMessageVisibility = Visibility.Collapsed;
                    }
                }));
            }, _counterCopy);
            task.Start();
        }

        /// <summary>
        /// The order is: dialog, confirmation, local database update for the queue transition,
        /// server update, and finally the local Item update. Any failed step returns before the
        /// following ones run.
        /// </summary>
        private void ChangeStatusCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var dlg = new ChangeStatusDialog(
                Item.OCFID,
                Item.OCFStatus,
                Item.OCFType,
                Item.HCAINumber,
                Item.LockStatus,
                AllowAdjudicated,
                _isInvoice
            )
            {
                Owner = OwnerWindow
            };
            // Cancelling or closing the dialog leaves everything unchanged.
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            if (!ConfirmUser())
            {
                return;
            }

            // The source queue comes from the item's stored status integer, cast to HcaiStatus.
            var oldQueue = HcaiQueueHelper.GetQueue((HcaiStatus)Item.OCFStatus);
            var newQueue = HcaiQueueHelper.GetQueue(dlg.NewStatus.Status);
            // The dialog's HCAI number is kept only for AdjusterResponse or SuccessfullyDelivered
            // targets. Any other target sends an empty string and later stores it in
            // Item.HCAINumber.
            var hcaiNumber = newQueue == HcaiQueue.AdjusterResponse || newQueue == HcaiQueue.SuccessfullyDelivered
                ? dlg.HcaiNumber
                : string.Empty;

            // Leaving AdjusterResponse resets the adjuster data in the database first. If that
            // fails, the method returns without contacting the server.
            if (oldQueue == HcaiQueue.AdjusterResponse && newQueue != HcaiQueue.AdjusterResponse)
            {
                using (var dbWork = new HcaiDbWork(DbContext))
                {
                    if (!dbWork.ResetAdjDocumentInDb(Item, hcaiNumber))
                    {
                        return;
                    }
                }
            }
            else if (newQueue == HcaiQueue.AdjusterResponse)
            {
                // When the target is AdjusterResponse, the exact new status decides which database
                // update runs. Other AdjusterResponse statuses skip the database and go straight
                // to the server.
                if (dlg.NewStatus.Status == HcaiStatus.AdjusterApprovedNotWithdraw)
                {
                    using (var dbWork = new HcaiDbWork(DbContext))
                    {
                        if (!dbWork.SetApprovedDocumentInDb(Item, hcaiNumber, dlg.NewDateTime.Date))
                        {
                            Refresh(null);
                            return;
                        }
                    }
                }
                else if (dlg.NewStatus.Status == HcaiStatus.AdjusterNotApprovedNotWithdrawn)
                {
                    using (var dbWork = new HcaiDbWork(DbContext))
                    {
                        if (!dbWork.SetNotApprovedDocumentInDb(Item, hcaiNumber, dlg.NewDateTime.Date))
                        {
                            Refresh(null);
                            return;
                        }
                    }
                }
                else if (dlg.NewStatus.Status == HcaiStatus.AdjusterPartialApprovedNotWithdrawn)
                {
                    // Partial approval needs a report model. Without one the method returns
                    // without refreshing.
                    var v = GetReportModel() as ReportOcfBase;
                    if (v == null)
                    {
                        return;
                    }

                    // Show form to edit amounts
                    bool? result = null;
                    // The amount editor is chosen by the upper-cased OCF type. Any other type
                    // leaves result null, which aborts below.
                    switch (Item.OCFType.ToUpper())
                    {
                        case "OCF18":
                            result = new PartApprovedOcf18Dialog
                            {
                                Owner = OwnerWindow, DataContext = new EditOcf18Vm(v as ReportOcf18)
                            }.ShowDialog();
                            break;
                        case "OCF23":
                            result = new PartApprovedOcf23Dialog
                            {
                                Owner = OwnerWindow, DataContext = new EditOcf23Vm(v as ReportOcf23)
                            }.ShowDialog();
                            break;
                        case "OCF21B":
                            result = new PartApprovedOcf21bDialog
                            {
                                Owner = OwnerWindow, DataContext = new EditOcf21bVm(v as ReportOcf21b)
                            }.ShowDialog();
                            break;
                        case "OCF21C":
                            result = new PartApprovedOcf21cDialog
                            {
                                Owner = OwnerWindow, DataContext = new EditOcf21cVm(v as ReportOcf21c)
                            }.ShowDialog();
                            break;
                        case "FORM1":
                            result = new PartApprovedForm1Dialog
                            {
                                Owner = OwnerWindow, DataContext = new EditForm1Vm(v as ReportForm1)
                            }.ShowDialog();
                            break;
                    }

                    // A cancelled or closed editor (false or null) aborts the change and refreshes
                    // the view.
                    if (result != true)
                    {
                        Refresh(null);
                        return;
                    }

                    // Check if modified amounts make the document
                    // completely approved and not approved 

                    if (v.CheckIsApproved())
                    {
                        // If the edited amounts amount to full approval, the status is upgraded to
                        // approved. That status is stored in the database and later sent to the
                        // server.
                        dlg.NewStatus.Status = HcaiStatus.AdjusterApprovedNotWithdraw;
                        using (var dbWork = new HcaiDbWork(DbContext))
                        {
                            if (!dbWork.SetApprovedDocumentInDb(Item, hcaiNumber, dlg.NewDateTime.Date))
                            {
                                Refresh(null);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the model is tested for full non-approval. If that holds, the
                        // status is downgraded so the server receives the not-approved status.
                        var isNotApproved = v.CheckIsNotApproved();
                        if (isNotApproved)
                        {
                            dlg.NewStatus.Status = HcaiStatus.AdjusterNotApprovedNotWithdrawn;
                        }

                        // The reply is built from the edited model before the branch. Only the
                        // partially approved path uses it.
                        var ar = ReportPrepare.PrepareReply(DbContext, v);

                        using (var dbWork = new HcaiDbWork(DbContext))
                        {
                            // A still partial approval updates the document with the prepared
                            // reply, while a fully not-approved result is stored as not approved.
                            // Either failure refreshes the view and stops.
                            if (!isNotApproved // Partially becomes not approved
                                    ? !dbWork.UpdateDocumentInDb(Item, ar)
                                    : !dbWork.SetNotApprovedDocumentInDb(Item, hcaiNumber, dlg.NewDateTime.Date)
                                )
                            {
                                Refresh(null);
                                return;
                            }
                        }
                    }
                }
            }
            else if (oldQueue != HcaiQueue.ReadyToSubmit &&
                     (newQueue == HcaiQueue.ReadyToSubmit || newQueue == HcaiQueue.Processing))
            {
                // This is reached when neither side is AdjusterResponse, for example moving from
                // SuccessfullyDelivered back to ReadyToSubmit. In that case the adjuster data is
                // reset.
                using (var dbWork = new HcaiDbWork(DbContext))
                {
                    if (!dbWork.ResetAdjDocumentInDb(Item, hcaiNumber))
                    {
                        return;
                    }
                }
            }

            // Locking is sent as true only when the new status falls in AdjusterResponse and the
            // dialog's lock box is checked. Database updates made above have already happened by
            // this point.
            var responce = UoServerClient.SetStatus(
                Item.OCFID,
                Item.OCFType,
                (int)dlg.NewStatus.Status,
                HcaiQueueHelper.GetQueue(dlg.NewStatus.Status) == HcaiQueue.AdjusterResponse && dlg.LockStatus,
                dlg.NewDateTime,
                hcaiNumber
            );
            if (responce.Error != null)
            {
                CommonData.ErrorMessage(responce.Error.ToString(), "Error");
                Refresh(null);
                return;
            }

            // Item is changed only after the server accepted the status.
            Item.OCFStatus = (int)dlg.NewStatus.Status;
            Item.LockStatus = dlg.LockStatus;
            Item.HCAINumber = hcaiNumber;
            Item.StatusDay = dlg.NewDateTime.Date;
            // The time of day is stored on a fixed 1900-01-01 date. For example, 14:30 becomes
            // 1900-01-01 14:30.
            Item.StatusTime = new DateTime(1900, 01, 01).Add(dlg.NewDateTime.TimeOfDay);

            // Resets the template for the new queue before refreshing the view.
            SetItem(Item, newQueue);
            Refresh(null);
        }

        private void LockChangeCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The target lock state is the opposite of the current one, and the confirmation
            // wording depends on that direction.
            var changedLock = !Item.LockStatus;
            if (changedLock)
            {
                if (!CommonData.Confirm(
                    "You are about to lock HCAI status sync and prevent future status updates for this document coming from HCAI. Are you sure you want to lock?",
                    "Lock to stop sync")
                )
                {
                    return;
                }
            }
            else
            {
                if (!CommonData.Confirm(
                    "You are about to unlock HCAI status sync and allow status updates for this document coming from HCAI. Are you sure you want to unlock?",
                    "Unlock to allow sync"))
                {
                    return;
                }
            }

            // Item.LockStatus changes only after the server reports no error.
            var responce = UoServerClient.SetLockStatus(Item.OCFID, Item.OCFType, changedLock);
            if (responce.Error != null)
            {
                CommonData.ErrorMessage(responce.Error.ToString(), "Error");
                Refresh(null);
                return;
            }

            Item.LockStatus = changedLock;
            Refresh(null);
        }

        #endregion

        #region Print

        private void PrintCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Prints the derived class's report model in Open mode, using the current type and
            // queue.
            PrintManager.PrintOcfDocument(
                GetReportModel(),
                Item.OCFType,
                Queue,
                ReportModeEnum.Open,
                OwnerWindow,
                true);
        }

        #endregion

        /// <summary>
        /// Derived classes supply the report model. AllowAdjudicated and the partial-approval path
        /// treat a result that is not a ReportOcfBase as unavailable.
        /// </summary>
        protected abstract object GetReportModel();
    }
}
