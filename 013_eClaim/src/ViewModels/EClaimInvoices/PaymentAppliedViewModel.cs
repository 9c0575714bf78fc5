/*
 * Lists applied payments with paging and search, deletes a payment together with its distribution
 * and invoice links, and opens a dialog of the invoices a payment paid. Each refresh opens its own
 * context, runs the filter, page and count as database queries on a worker task, and then updates
 * the bound properties on the UI thread. The previously selected payment is selected again by
 * PaymentID after a reload. RefreshCommand, ExternalRefreshCommand and object-change notifications
 * all lead to the same refresh, which also updates the table-of-contents counter. Deletion goes
 * through the base class's remove flow, which calls OnRemove with the chosen header.
 */
namespace eClaim.ViewModels.EClaimInvoices
{
    using eClaim.Resources;
    using System.ComponentModel;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using CustomElements.Commands;
    using Dialogs;
    using Veldenia.Models;
    using Client.Base.Models;
    using Client.Base.ViewModels;
    using Client.Base.ViewModels.AbstractLayer;
    using Client.Base.ViewModels.Interfaces;

    /// <summary>
    /// View model for listing.
    /// </summary>
    public class PaymentAppliedViewModel : TableOfContentsNavigatedViewModel, IRefreshable
    {
        /// <summary>
        /// Deleted payment event type.
        /// </summary>
        public const string PaymentEventTypeDeleted = "DELETED";

        /// <summary>
        /// E-Claims constant.
        /// </summary>
        public const string EClaimsVersion = "eClaims";

        /// <summary>
        /// Search view type.
        /// </summary>
        private const string SearchViewTemplate = "PaymentAppliedSearchViewTemplate";

        /// <summary>
        /// Search no results view type.
        /// </summary>
        private const string SearchNoResultsViewTemplate = "PaymentAppliedSearchNoResultsViewTemplate";

        /// <summary>
        /// The payments applied property.
        /// </summary>
        public static readonly DependencyProperty PaymentsAppliedProperty = DependencyProperty.Register("PaymentsApplied", typeof(System.Collections.Generic.IEnumerable<PaymentAppliedHeader>), typeof(PaymentAppliedViewModel), null);

        /// <summary>
        /// The selected payment applied property.
        /// </summary>
        public static readonly DependencyProperty SelectedPaymentAppliedProperty = DependencyProperty.Register("SelectedPaymentApplied", typeof(PaymentAppliedHeader), typeof(PaymentAppliedViewModel), null);

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        /// <param name="tableOfContentViewModelViewManager">Table of content view model manager.</param>
        public PaymentAppliedViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // ConfirmationItemName also names the item in the error message OnRemove shows when
            // deletion fails.
            this.ConfirmationItemName = "payment";
            this.TemplatesResourceDictionary = "EClaimInvoices/PaymentAppliedView.xaml";
            this.ViewTemplate = "PaymentAppliedViewTemplate";
            this.SearchWatermarkText = "Search TELUS Payment Applied";
            ((NamedModelCommand)this.RemoveCommand).Name = "Delete";
            this.RefreshCommand.Executed += this.RefreshCommand_Executed;
            // Both commands share one handler, so a refresh started from outside the view works
            // the same way as the button.
            this.ExternalRefreshCommand.Executed += this.RefreshCommand_Executed;
            this.EditOrPreviewCommand.Executed += this.EditOrPreviewCommand_Executed;
            // A loading template is shown until the first refresh's UI update sets the list or
            // no-results template.
            this.ModelTemplate = ResourceHelper.GetViewModelTemplate(this.TemplatesResourceDictionary, "EclaimsInvoicesViewLoadingTemplate");
            this.Refresh(this.SearchObject);
        }

        /// <summary>
        /// Edit or preview command.
        /// </summary>
        public ModelCommand EditOrPreviewCommand { get; } = new ModelCommand();

        /// <summary>
        /// External refresh command.
        /// </summary>
        public ModelCommand ExternalRefreshCommand { get; } = new ModelCommand();

        /// <summary>
        /// Refresh command.
        /// </summary>
        public IconModelCommand RefreshCommand { get; } = new IconModelCommand
        {
            Name = "Refresh",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Client.Base;component/Resources/Images/DarkBlue/refresh-dark-blue.png", System.UriKind.Relative))
        };

        /// <summary>
        /// Gets or sets the payments applied.
        /// </summary>
        /// <value>The payments applied collection.</value>
        public System.Collections.Generic.IEnumerable<PaymentAppliedHeader> PaymentsApplied
        {
            get => (System.Collections.Generic.IEnumerable<PaymentAppliedHeader>)this.GetValue(PaymentsAppliedProperty);
            set => this.SetValue(PaymentsAppliedProperty, value);
        }

        /// <summary>
        /// Gets or sets the selected payment applied.
        /// </summary>
        /// <value>Selected payment applied.</value>
        public PaymentAppliedHeader SelectedPaymentApplied
        {
            get => (PaymentAppliedHeader)this.GetValue(SelectedPaymentAppliedProperty);
            set => this.SetValue(SelectedPaymentAppliedProperty, value);
        }

        /// <summary>
        /// Refreshes the list of payments applied.
        /// </summary>
        /// <param name="search">Object with search information.</param>
        /// <returns>Exception</returns>
        protected override async Task<System.Exception> OnRefresh(object search)
        {
            System.Exception exception = null;

            // Getting search and page information
            var selectedPaymentId = this.SelectedPaymentApplied?.PaymentID ?? 0;
            var searchText = (search as string ?? string.Empty).TrimStart().TrimEnd();
            int.TryParse(searchText, out var searchNumber);
            var from = this.From - 1;
            var totalCount = 0;
            var pageSize = this.PageListSize;
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
            {
                using (var dbContext = new UniversalCPRContext())
                {
                    // These queries stay IQueryable, so the filter, Skip, Take and Count run in
                    // the database; LINQ to Entities needs the ordering for Skip to be allowed.
                    var paymentsAppliedQuery = dbContext.PaymentAppliedHeaders.OrderByDescending(item => item.PaymentID);
                    // Text that parses as a number is matched as a prefix of the payment id, so
                    // "12" finds 12, 120 and 1234; any other text is matched as a prefix of the
                    // patient name.
                    var sortedPaymentsAppliedQuery = double.TryParse(searchText, out var paymentNumber)
                        ? paymentsAppliedQuery.Where(item => item.PaymentID.ToString().StartsWith(searchText)).OrderByDescending(item => item.PaymentID)
                        : paymentsAppliedQuery.Where(item => item.PatientName.StartsWith(searchText)).OrderByDescending(item => item.PaymentID);
                    try
                    {
                        if (dbContext.Disposing)
                        {
                            return;
                        }

                        IQueryable<PaymentAppliedHeader> query;
                        // With no search text every payment is listed, newest id first; both query
                        // variants are built above but neither runs until it is paged or counted.
                        if (string.IsNullOrEmpty(searchText))
                        {
                            query = paymentsAppliedQuery;
                            if (dbContext.Disposing)
                            {
                                return;
                            }
                        }
                        else
                        {
                            query = sortedPaymentsAppliedQuery;
                            if (dbContext.Disposing)
                            {
                                return;
                            }
                        }

                        if (dbContext.Disposing)
                        {
                            return;
                        }

                        // The page is fetched before the total is counted, so these are two
                        // separate database round trips on the same context.
                        var paymentsApplied = query.Skip(from).Take(pageSize).ToList();
                        if (dbContext.Disposing)
                        {
                            return;
                        }

                        totalCount = query.Count();
                        if (dbContext.Disposing)
                        {
                            return;
                        }

                        // Bound properties must be set on the UI thread; the worker only passes
                        // the loaded list and the count to the dispatcher.
                        this.Dispatcher.BeginInvoke(
                            new System.Action(() =>
                            {
                                this.SearchHeader = this.SearchResultText;
                                this.PaymentsApplied = paymentsApplied;
                                // Restores the earlier selection only if that payment is on the
                                // new page; otherwise the selection becomes null.
                                this.SelectedPaymentApplied = this.PaymentsApplied.FirstOrDefault(item => item.PaymentID == selectedPaymentId);
                                this.TotalCount = totalCount;
                                // To is the last row number shown: with from = 20, a page size of
                                // 20, a full page and 55 rows in total, To = 40; on the last page
                                // from = 40 and 15 rows give 55.
                                this.To = from + this.PaymentsApplied.Count() < totalCount ? from + pageSize : totalCount;
                                // A search with results keeps the normal list template, and a
                                // search with no results uses the no-results template; without
                                // search text the list template is used as well.
                                this.ModelTemplate = !string.IsNullOrEmpty(searchText) ? ResourceHelper.GetViewModelTemplate(this.TemplatesResourceDictionary, this.PaymentsApplied.Any() ? this.ViewTemplate : SearchNoResultsViewTemplate) : ResourceHelper.GetViewModelTemplate(this.TemplatesResourceDictionary, this.ViewTemplate);
                                this.OnLoaded();
                            }),
                            System.Array.Empty<object>());
                    }
                    catch (System.Exception ex)
                    {
                        // The exception is returned rather than thrown; the using block still
                        // disposes the context, and the list keeps its earlier contents.
                        exception = ex;
                    }
                }
            });
            task.Start();

            await task;
            return exception;
        }

        /// <summary>
        /// Event that triggers on remove command.
        /// </summary>
        /// <param name="commandParameter">Command parameter.</param>
        protected override void OnRemove(object commandParameter)
        {
            // Only a PaymentAppliedHeader can be removed; any other parameter is ignored.
            if (!(commandParameter is PaymentAppliedHeader selectedPaymentApplied))
            {
                return;
            }

            try
            {
                using (var dbContext = new UniversalCPRContext())
                {
                    // The header's PaymentID is looked up in PaymentInfoes; if that payment no
                    // longer exists, nothing is deleted and the counter is not refreshed.
                    var payment = dbContext.PaymentInfoes.Find(selectedPaymentApplied.PaymentID);
                    if (payment == null)
                    {
                        return;
                    }

                    // Deferred query of the distribution rows tied to this payment; it is read
                    // when RemoveRange runs below.
                    var paidRecordsToDelete = dbContext.InvoiceItemDistributePayments.Where(item => item.PaymentID == payment.PaymentID);

                    // logging the deletion of payment
                    foreach (var invoice in payment.PaidInvoiceRelations.Select(item => item.InvoceGeneralInfo).Where(item => item.Version == EClaimsVersion).ToList())
                    {
                        // Only invoices whose Version is "eClaims" get an EClaimsLog row; the
                        // linked invoices are materialized first, so the removals below do not
                        // change the collection being looped over. The amount uses the current
                        // culture's currency format with two decimals.
                        var paymentItemToBeLogged = new EClaimsLog
                        {
                            Name = "Payment",
                            What = "Payment deleted",
                            DocumentType = "Invoice",
                            InvoiceId = invoice.InvoiceID,
                            When = System.DateTime.Now,
                            Who = eClaim.Resources.CommonData.User.UserName,
                            ErrorDescription = string.Format("PaymentId: {0}, Amt: {1:C2}", payment.PaymentID, payment.PmtAmount)
                        };

                        _ = dbContext.EClaimsLogs.Add(paymentItemToBeLogged);   // log written to EClaimsLog table
                    }

                    // Distribution rows and invoice links are removed together with the payment,
                    // and the single SaveChanges below writes every removal and the new log rows
                    // in one call.
                    dbContext.InvoiceItemDistributePayments.RemoveRange(paidRecordsToDelete);
                    _ = dbContext.PaidInvoiceRelations.RemoveRange(payment.PaidInvoiceRelations);
                    _ = dbContext.PaymentInfoes.Remove(payment);
                    // A second record of the deletion goes to the general log, using the base
                    // class's category and LogAction text.
                    _ = LogManager.AddItemToLog("Payment", string.Format("{0}", payment.PaymentID), this.GeneralLogCategory, EClaimsVersion,
                                                         string.Format("Payment No {0} is {1}.", payment.PaymentID, this.LogAction), false);
                    _ = dbContext.SaveChanges();
                }

                // The counter is refreshed only after the save succeeds; any exception skips it
                // and goes to the handler below.
                this.TableOfContentViewModelManager?.RefreshDocumentCounter();
            }
            catch (System.Exception ex)
            {
                // The message names the item through ConfirmationItemName, so it reads "Error of
                // deleting payment".
                eClaim.Resources.CommonData.ErrorMessage(ex, "Error of deleting " + this.ConfirmationItemName, 5);
            }
        }

        /// <summary>
        /// Handles the <see cref="Client.Base.ViewModels.AbstractLayer.AbstractObjectViewModel.ObjectChanged" /> event.
        /// </summary>
        /// <param name="command">Notification command.</param>
        protected override void OnObjectChanged(UniversalCommunications.Notifications.NotificationCommand command)
        {
            // Change notifications can arrive off the UI thread, so the refresh command is run
            // through the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                this.RefreshCommand.Execute(null);
            });
        }

        /// <summary>
        /// Event that triggers when Refresh Command is executed.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">DoWorkEventArgs</param>
        private void RefreshCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Unlike the audit trail refresh, From is not reset, so the current page is reloaded
            // in place.
            this.TableOfContentViewModelManager?.RefreshDocumentCounter();
            this.Refresh(this.SearchObject);
        }

        /// <summary>
        /// Event that triggers when Preview Command is executed.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">DoWorkEventArgs</param>
        private void EditOrPreviewCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The command argument must be the header to open; any other value does nothing.
            if (!(e.Argument is PaymentAppliedHeader paymentApplied))
            {
                return;
            }

            var window = new PaidInvoicesDialog(paymentApplied.PaymentID)
            {
                Owner = this.OwnerWindow
            };
            // The dialog is modal and its result is ignored; the list is not reloaded after it
            // closes.
            _ = window.ShowDialog();
        }
    }
}
