/*
 * Lists the claims of one batch in a separate window and opens the chosen one for editing or
 * preview. The constructor hooks the command, listens on the key that EClaimPredEditViewModel also
 * builds its NotifyCommand from, and starts the first load. Each notification reloads through
 * OnObjectChanged. The command handler locks the document before opening a window and hands that
 * locker on.
 */
using System;
using Client.Base.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using eClaim.Models;
using eClaim.Resources;
using GeneralLogInfrastructure;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Shows the claims of one batch in its own window; a claim opens in its preview, or in its
    /// editor while it is an unsent draft.
    /// </summary>
    public class EClaimBatchPreViewViewModel : SeparateWindowViewModel
    {
        /// <summary>
        /// Backs Invoices for binding; as a dependency property it may only be set on the window's
        /// thread, which is why OnRefresh marshals the assignment.
        /// </summary>
        public static readonly DependencyProperty InvoicesProperty = DependencyProperty.Register(
            nameof(Invoices), typeof(IEnumerable<eClaimInvoiceAndPredeterminationHeader>), typeof(EClaimBatchPreViewViewModel));

        private readonly int _batchN;

        public EClaimBatchPreViewViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, int batchN)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            _batchN = batchN;
            GeneralLogCategory = GeneralLogManager.LogCategories.Delete;
            WindowTitle = $"Batch No {batchN} " + CommonData.LoggedInInformation;
            HeaderTitle = $"Batch No {batchN}";
            TemplatesResourceDictionary = "EClaimInvoices/EclaimBatchPreView.xaml";
            ViewTemplate = "EclaimBatchPreViewTemplate";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            EditOrPreviewCommand.Executed += EditOrPreviewCommand_Executed;
            StartModificationListener(EClaimCommandsModel.NewClaimName + "-InvoceGeneralInfo/PaperWork");
            // Starts the first load without waiting for it, so Invoices stays empty until the rows
            // reach the UI thread.
            Refresh(SearchObject);
        }

        public IEnumerable<eClaimInvoiceAndPredeterminationHeader> Invoices
        {
            get => (IEnumerable<eClaimInvoiceAndPredeterminationHeader>)GetValue(InvoicesProperty);
            set => SetValue(InvoicesProperty, value);
        }

        public ModelCommand EditOrPreviewCommand { get; } = new ModelCommand();

        /// <summary>
        /// Takes a claim out of its batch: an unsent draft is deleted, with its charges released;
        /// a sent claim stays and false is returned.
        /// </summary>
        public static bool RemoveClaim(eClaimInvoiceAndPredeterminationHeader invoice)
        {
            // Null input, any status other than 0, or any RequestType other than exactly "Claim"
            // returns false without touching the database.
            if (invoice == null || invoice.DocumentStatus != 0 || invoice.RequestType != "Claim")
                return false;
            EClaimViewModel.DeleteEClaimDraft(invoice.Id);
            return true;
        }

        /// <summary>
        /// Deletes the batch row; its claims are not touched.
        /// </summary>
        public static void DeleteBatch(decimal? batchN)
        {
            using (var dbContext = new UniversalCPRContext())
            {
                // Takes the first row with this number; if there is none, the method returns
                // without saving.
                var batch = dbContext.EClaimsBatches.FirstOrDefault(item => item.BatchN == batchN);
                if (batch == null)
                    return;
                dbContext.EClaimsBatches.Remove(batch);
                dbContext.SaveChanges();
            }
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            var task = new Task(() =>
            {
                try
                {
                    // Claims are matched on BatchNo and ordered by Id, so the order stays the same
                    // across reloads.
                    var invoices = DbContext.eClaimInvoiceAndPredeterminationHeaders.Where(item => item.BatchNo == _batchN).OrderBy(item => item.Id).ToList();
                    // BeginInvoke queues the assignment without waiting, so the awaited task can
                    // finish before Invoices changes.
                    Dispatcher.BeginInvoke((Action)(() => Invoices = invoices));
                }
                catch (Exception e)
                {
                    exception = e;
                }
            });
            task.Start();
            await task;
            return exception;
        }

        protected override void OnObjectChanged(UniversalCommunications.Notifications.NotificationCommand command)
        {
            // The reload is started through the dispatcher so it runs on the window's thread,
            // whatever thread delivers the notification.
            Dispatcher.Invoke(() => Refresh(SearchObject));
        }

        private void EditOrPreviewCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // A null result from GetDocumentCurrentStatus reloads the list instead of opening a
            // window.
            var selectedItem = ECalimCommonMethods.GetDocumentCurrentStatus(e.Argument as eClaimInvoiceAndPredeterminationHeader);
            if (selectedItem == null)
            {
                Refresh(SearchObject);
                return;
            }

            var locker = CreateLocker();
            // A non-null result from Lock means the document could not be locked, so nothing
            // opens; on success the same locker goes to the new window.
            if (Lock(locker, CommonData.CreateDocumentId(selectedItem.RequestType, $"{selectedItem.Id}"), true) != null)
                return;

            // An unsent draft (status 0) opens in EClaimEditViewModel unless its reply status
            // marks a failed submission; anything else opens in EclaimPreviewViewModel. The cast
            // gives both branches one type.
            OwnerWindow.CreateSeparateWindow(window => selectedItem.DocumentStatus == 0 && selectedItem.RepliedStatus != EClaimCommandsModel.SubmissionFailedRepliedStatus
                ? new EClaimEditViewModel(window, TableOfContentViewModelManager, selectedItem.Id) { Locker = locker }
                : (SeparateWindowViewModel)new EclaimPreviewViewModel(window, TableOfContentViewModelManager, selectedItem.Id) { Locker = locker })?.Show();
        }
    }
}
