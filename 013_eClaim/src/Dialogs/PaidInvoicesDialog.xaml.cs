/*
 * Shows how one payment was spread over invoices. It displays the payment record named by
 * PaymentId, its paid-invoice relations and, for a chosen relation, the item details the payment
 * covered. Construction stores the id and wires ItemsDialogModeCommand before starting the
 * refresh, so both are ready when loading begins. OnRefresh reads the payment and its relations in
 * a short-lived context on a background task and publishes them on the UI thread; when exactly one
 * relation exists it is selected and its items are loaded at once. Otherwise, executing the
 * command with a relation loads that relation's items, and executing it with anything else clears
 * them.
 */
using Client.Base.Dialogs.AbstractLayer;
using Client.Base.Models;
using Veldenia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CustomElements.Commands;
using System.ComponentModel;
using System.Data.Entity;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for PaidInvoicesDialog.xaml
    /// </summary>
    public partial class PaidInvoicesDialog : AbstractDialog
    {
        /// <summary>
        /// Key used to look up the payment record with Find; it is fixed for the dialog's lifetime.
        /// </summary>
        public double PaymentId { get; }

        public PaidInvoicesDialog(double paymentId)
        {
            InitializeComponent();

            // Subscribed before the first refresh so a command fired by the view is handled from
            // the start.
            ItemsDialogModeCommand.Executed += ItemsDialogModeCommand_Executed;

            // Assigned before Refresh because OnRefresh reads PaymentId to find the payment.
            PaymentId = paymentId;

            base.Refresh(null);
        }

        /// <summary>
        /// Loads the item rows that one relation's payment covered on one invoice into
        /// InvoiceItemDetails. It creates and disposes its own context, so it does not depend on
        /// the context used by OnRefresh. Errors are captured and returned, null meaning success.
        /// </summary>
        private async Task<Exception> InvoiceItemDetailsRefresh(PaidInvoiceRelation relation)
        {
            Exception exception = null;
            var task = new Task(() =>
            {
                using (var context = new UniversalCPRContext())
                {
                    try
                    {

                        // Inner join of distribution rows to item details on RecordID, keeping
                        // only rows for this relation's invoice and payment, newest RecordID
                        // first. For example, matches with RecordID 7 and 9 come out as 9 then 7.
                        // ToList runs the query while the context is still open.
                        var result = (from itemDistributePayment in context.InvoiceItemDistributePayments
                                      join itemDetail in context.InvoiceItemDetails
                                      on itemDistributePayment.RecordID equals itemDetail.RecordID
                                      where itemDistributePayment.InvoiceID == relation.InvoiceID &&
                                            itemDistributePayment.PaymentID == relation.PaymentID
                                      orderby itemDetail.RecordID descending
                                      select new
                                      {
                                          itemDetail = itemDetail,
                                          itemDistributePayment = itemDistributePayment
                                      }).ToList();

                        // Reshapes the joined pairs in memory into the member names the UI-thread
                        // projection reads.
                        var details = (from item in result
                                       select new
                                       {
                                           InvoiceItemDetail = item.itemDetail,
                                           InvoiceItemDistributePayment = item.itemDistributePayment
                                       }
                                      ).ToList();

                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The wrapper objects are built on the UI thread and assigned in one
                            // step, replacing any details shown for a previously chosen relation.
                            InvoiceItemDetails = (from item in details
                                                  select new InvoiceItemDistributePaymentToInvoiceItemDetail()
                                                  {
                                                      InvoiceItemDetail = item.InvoiceItemDetail,
                                                      InvoiceItemDistributePayment = item.InvoiceItemDistributePayment
                                                  }
                                            ).ToList();
                        }));
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                }
            });
            task.Start();
            await task;
            return exception;
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            var task = new Task(() =>
            {
                using (var context = new UniversalCPRContext())
                {
                    try
                    {

                        // Find looks the payment up by primary key and yields null when no row
                        // matches. That null is turned into an exception below, so it reaches the
                        // caller like any other load error.
                        var paymentInfo = context.PaymentInfoes.Find(PaymentId);

                        if (paymentInfo == null)
                        {
                            throw new Exception(String.Format("PaymentIfo with Id=={0} is not found", PaymentId));
                        }

                        var client = paymentInfo.Client_Case.Client;

                        var relations = paymentInfo.PaidInvoiceRelations;

                        var invoiceGeneralInfoes = (from item in relations
                                                    select item.InvoceGeneralInfo).ToList();

                        // Assignments to dependency properties are queued to the dialog's thread;
                        // the background task does not wait for them to run.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            PaymentInfo = paymentInfo;
                            Relations = relations;
                            // With exactly one relation there is nothing to choose, so it is
                            // selected and its items are loaded right away. With zero or several
                            // relations, SelectedRelation and InvoiceItemDetails keep their values
                            // until the user executes the command.
                            if (relations.Count == 1)
                            {
                                SelectedRelation = relations.First();
                                InvoiceItemDetailsRefresh(relations.First());
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                }
            });

            task.Start();
            await task;
            return exception;
        }

        /// <summary>
        /// Handles ItemsDialogModeCommand; the event's Argument carries the relation whose items
        /// should be shown.
        /// </summary>
        private void ItemsDialogModeCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var relation = e.Argument as PaidInvoiceRelation;

            // A null argument, or one that is not a PaidInvoiceRelation, clears the item list
            // instead of loading.
            if (relation == null)
            {
                InvoiceItemDetails = null;
                return;
            }

            this.InvoiceItemDetailsRefresh(relation);
        }

        #region properties

        /// <summary>
        /// Command that loads the item details of the given paid invoice relation
        /// </summary>
        public ModelCommand ItemsDialogModeCommand { get; } = new ModelCommand();

        public PaymentInfo PaymentInfo
        {
            get { return (PaymentInfo)GetValue(PaymentInfoProperty); }
            set { SetValue(PaymentInfoProperty, value); }
        }

        public static readonly DependencyProperty PaymentInfoProperty =
            DependencyProperty.Register("PaymentInfo", typeof(PaymentInfo), typeof(PaidInvoicesDialog));

        /// <summary>
        /// Holds the payment's PaidInvoiceRelations collection as read from the entity, so the view
        /// binds directly to that collection.
        /// </summary>
        public IEnumerable<PaidInvoiceRelation> Relations
        {
            get { return (IEnumerable<PaidInvoiceRelation>)GetValue(RelationsProperty); }
            set { SetValue(RelationsProperty, value); }
        }

        public static readonly DependencyProperty RelationsProperty =
            DependencyProperty.Register("Relations", typeof(IEnumerable<PaidInvoiceRelation>), typeof(PaidInvoicesDialog));

        public PaidInvoiceRelation SelectedRelation
        {
            get { return (PaidInvoiceRelation)GetValue(SelectedRelationProperty); }
            set { SetValue(SelectedRelationProperty, value); }
        }

        public static readonly DependencyProperty SelectedRelationProperty =
            DependencyProperty.Register("SelectedRelation", typeof(PaidInvoiceRelation), typeof(PaidInvoicesDialog));

        /// <summary>
        /// Replaced as a whole by InvoiceItemDetailsRefresh and set to null by the command handler;
        /// nothing else writes it.
        /// </summary>
        public IEnumerable<InvoiceItemDistributePaymentToInvoiceItemDetail> InvoiceItemDetails
        {
            get { return (IEnumerable<InvoiceItemDistributePaymentToInvoiceItemDetail>)GetValue(InvoiceItemDetailsProperty); }
            set { SetValue(InvoiceItemDetailsProperty, value); }
        }

        public static readonly DependencyProperty InvoiceItemDetailsProperty =
            DependencyProperty.Register("InvoiceItemDetails", typeof(IEnumerable<InvoiceItemDistributePaymentToInvoiceItemDetail>), typeof(PaidInvoicesDialog));

        #endregion
    }
}
