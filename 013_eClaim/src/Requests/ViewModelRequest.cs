namespace eClaim.Requests
{
    #region Using Derectives
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    using Client.Base.Models;

    using eClaim.Dialogs;
    using eClaim.Resources;

    using UniversalInfrastructure.AbstractLayer;
    using UniversalInfrastructure.Communication.EClaimsProcess;
    using UniversalInfrastructure.Communication.EClaimsProcess.AbstractLayer;
    #endregion

    /// <summary>
    /// Sends the eClaims commands of the claim screens to the service through EClaimsLibRequest,
    /// showing a progress dialog over the owner window while the service answers.
    /// </summary>
    public static class ViewModelRequest
    {
        /// <summary>
        /// Sends one command of type T for the invoice (or predetermination) and returns the
        /// service's answer. The reason is passed only to the nullify commands.
        /// </summary>
        public static async Task<T> Request<T>(Window owner, SubmissionProgressDialog.Headings heading, double invoiceId, string messageId, string reason = null)
            where T : AbstractEClaimCommand
        {
            var dialog = new SubmissionProgressDialog(heading) { Owner = owner };
            dialog.Show();
            try
            {
                return (T)await Send<T>(invoiceId, messageId, reason);
            }
            finally
            {
                dialog.StopProgress();
                dialog.Close();
            }
        }

        /// <summary>
        /// Sends every claim of the batch in one batch command. The dialog counts the answers as
        /// they come and, at the end, shows how many claims were accepted and how many failed.
        /// </summary>
        public static async Task<BatchCommand<RequestCommand>> RequestBatch<T>(Window owner, int batchN)
            where T : RequestCommand
        {
            List<RequestCommand> commands;
            using (var dbContext = new UniversalCPRContext())
            {
                commands = dbContext.InvoceGeneralInfoes
                    .Where(invoice => invoice.eClaimsBatchNo == batchN)
                    .Select(invoice => new { invoice.InvoiceID, invoice.EHCInvoice.EClaimsEHCInvoice.MessageId })
                    .ToList()
                    .Select(invoice => Communicator.CreateCommand<RequestCommand>(invoice.InvoiceID, invoice.MessageId, Environment.MachineName,
                        CommonData.User.UserName, CommonData.SelectedDbDescription.ConnectionString))
                    .ToList();
            }

            var dialog = new BatchProgressDialog { Owner = owner, MaximumValue = commands.Count };
            dialog.CalculateProgressInfo(0);
            dialog.Show();

            var processed = 0;
            var communicator = new Communicator();
            communicator.CommandReceived += (sender, e) => dialog.Dispatcher.Invoke(() => dialog.CalculateProgressInfo(++processed));

            var result = await EClaimsLibRequest.EClaimBatchRequest(communicator, commands);

            // The closing stop command of the service is no claim.
            var answers = result.ChannelError == null
                ? result.Commands.Where(command => command.Action != AbstractProcessCommand.Actions.stopWaiting).ToArray()
                : new RequestCommand[0];
            var success = answers.Count(command => string.IsNullOrEmpty(command.SubmittionErrors) && string.IsNullOrEmpty(command.ExceptionMessage));
            dialog.CalculateProgressInfo(success, commands.Count - success);
            if (result.ChannelError != null)
            {
                CommonData.ErrorMessage(result.ChannelError);
            }

            return result;
        }

        private static async Task<AbstractEClaimCommand> Send<T>(double invoiceId, string messageId, string reason)
        {
            if (typeof(T) == typeof(RequestCommand))
                return await EClaimsLibRequest.EClaimRequest(invoiceId, messageId);
            if (typeof(T) == typeof(NullifyRequestCommand))
                return await EClaimsLibRequest.NullifyEClaimRequest(invoiceId, messageId, reason);
            if (typeof(T) == typeof(PredeterminationRequestCommand))
                return await EClaimsLibRequest.PredeterminationEClaimRequest(invoiceId, messageId);
            if (typeof(T) == typeof(RestoreResponseCommand))
                return await EClaimsLibRequest.EClaimRestoreResponse(invoiceId, messageId);
            if (typeof(T) == typeof(RestoreNullifyResponseCommand))
                return await EClaimsLibRequest.EClaimRestoreNullifyResponse(invoiceId, messageId, reason);
            if (typeof(T) == typeof(RestorePredeterminationResponseCommand))
                return await EClaimsLibRequest.EClaimRestorePredeterminationResponse(invoiceId, messageId);
            throw new NotSupportedException($"{typeof(T).Name} is not an eClaims request");
        }
    }
}
