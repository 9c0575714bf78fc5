/*
 * Shows every payment distribution log entry, newest first, in a dialog. The constructor requests
 * a refresh. OnRefresh reads the logs on a worker task and passes the list to the UI thread, which
 * sets the bindable PaymentDistributionLogs property. Discarding just closes the window.
 */
using Client.Base.Dialogs.AbstractLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    public partial class AutoPaymentDistributionLogDialog : AbstractDialog
    {
        /// <summary>
        /// Registered with no metadata, so the value starts as null and no change callback runs;
        /// bindings see data only once a refresh posts the list.
        /// </summary>
        public static readonly DependencyProperty PaymentDistributionLogsProperty = DependencyProperty.Register("PaymentDistributionLogs", typeof(IEnumerable<PaymentDistributionLog>), typeof(AutoPaymentDistributionLogDialog), null);
        public AutoPaymentDistributionLogDialog()
        {
            InitializeComponent();
            Refresh(null);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // Created unstarted and run on the thread pool by Start, so the database read stays
            // off the UI thread; errors are caught inside and returned rather than faulting the
            // task, and BeginInvoke only queues the assignment, so it may land after this method
            // returns.
            Task task = new Task(() =>
            {
                try
                {
                    List<PaymentDistributionLog> paymentDistributionLogs = DbContext.PaymentDistributionLogs.OrderByDescending(logItem => logItem.ChangeDate).ToList();
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        PaymentDistributionLogs = paymentDistributionLogs;
                    }));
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

        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }

        public IEnumerable<PaymentDistributionLog> PaymentDistributionLogs
        {
            get { return (IEnumerable<PaymentDistributionLog>)GetValue(PaymentDistributionLogsProperty); }
            set { SetValue(PaymentDistributionLogsProperty, value); }
        }
    }
}
