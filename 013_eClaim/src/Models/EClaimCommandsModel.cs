/*
 * Builds the eClaim module's command lists and keeps their status counts current. The constructor
 * fills CreateCommands according to the user's create rights, adds one command per InvoiceStatus
 * to Commands and adds SystemCommands for audit trail and settings when enabled, then executes
 * RefreshCommand. Refresh runs RefreshCounters on a pool task. That method counts headers per
 * status in a short-lived database context and posts the relabelling of the status commands to the
 * dispatcher.
 */
using Client.Base.Models;
using Client.Base.Models.AbstractLayer;
using CustomElements.Commands;
using eClaim.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Veldenia.Models;

namespace eClaim.Models
{
    public class EClaimCommandsModel : AbstractServiceModel
    {
        public enum DocumentType
        {
            Invoice, Pred, Batch
        }

        public enum InvoiceStatus
        {
            Drafts, SubmissionFailed, Submitted, Adjudicated, Void, Batch, PaymentApplied
        }

        /// <summary>
        /// Replied-status texts the counters compare against; the failed and void texts also serve
        /// as the initial command names.
        /// </summary>
        public const string SubmissionFailedRepliedStatus = "Submission Failed";
        public const string SubmittedRepliedStatus = "Successfully Delivered";
        public const string VoidRepliedStatus = "Void";
        /// <summary>
        /// A sent header whose RepliedStatus equals any of these codes counts as adjudicated.
        /// </summary>
        public static IEnumerable<string> AdjudicatedRepliedStatuses { get; } = new List<string> { "AS", "AA", "AR" };
        public static string NewClaimName { get; } = "eClaims";

        public ModelCommand RefreshCommand { get; } = new ModelCommand();

        public enum SystemOparations
        {
            Settings, AuditTrail
        }
        public EClaimCommandsModel()
        {
            RefreshCommand.Executed += (object sender, DoWorkEventArgs e) => Refresh();

            if (CommonData.eClaimsUserRole.CreateClaim)
            {
                CreateCommands.Add(new LabeledModelCommand { Name = "Invoice", Label = DocumentType.Invoice });
            }
            if (CommonData.eClaimsUserRole.CreatePredermination)
            {
                CreateCommands.Add(new LabeledModelCommand { Name = "Predetermination", Label = DocumentType.Pred });
            }
            // The Batch create command is gated on the same CreateClaim right as Invoice.
            if (CommonData.eClaimsUserRole.CreateClaim)
            {
                CreateCommands.Add(new LabeledModelCommand { Name = "Batch", Label = DocumentType.Batch });
            }



            // All seven status commands are added unconditionally. RefreshCounters finds six of
            // them with First by label, so removing one would make that call throw, and Batch
            // keeps its fixed name because no counter updates it.
            Commands.Add(new LabeledModelCommand { Name = "Drafts", Label = InvoiceStatus.Drafts });
            Commands.Add(new LabeledModelCommand { Name = SubmissionFailedRepliedStatus, Label = InvoiceStatus.SubmissionFailed });
            Commands.Add(new LabeledModelCommand { Name = "Submitted", Label = InvoiceStatus.Submitted });
            Commands.Add(new LabeledModelCommand { Name = "Adjudicated", Label = InvoiceStatus.Adjudicated });
            Commands.Add(new LabeledModelCommand { Name = VoidRepliedStatus, Label = InvoiceStatus.Void });
            Commands.Add(new LabeledModelCommand { Name = "Batch Billing", Label = InvoiceStatus.Batch });
            Commands.Add(new LabeledModelCommand { Name = "Payment applied", Label = InvoiceStatus.PaymentApplied });


            if (CommonData.eClaimsUserRole.PreviewModuleAuditLog)
            {
                SystemCommands.Add(new IconModelCommand { Name = "Audit trail", Label = SystemOparations.AuditTrail, Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/White/audit-trail-white.png", UriKind.Relative)) });
            }
            if (CommonData.ConfigureSettingsEnabled)
            {
                SystemCommands.Add(new IconModelCommand { Name = "Settings", Label = SystemOparations.Settings, Icon = new BitmapImage(new Uri("/Client.Base;component/Resources/Images/White/setting-white.png", UriKind.Relative)) });
            }

            // Comes after every list is filled, so any refresh it sets off finds the status
            // commands that RefreshCounters relabels.
            RefreshCommand.Execute(null);
        }
        
        public override async Task Refresh()
        {
            // RefreshCounters runs on the thread pool; an exception it throws surfaces at the
            // await.
            Task task = new Task(new Action(RefreshCounters));
            task.Start();
            await task;
        }

        private void RefreshCounters()
        {
            int draftsCount;
            int submissionFailedCount;
            int submittedCount;
            int adjudicatedCount;
            int voidCount;
            int paymentAppliedCount;
            // Each refresh opens its own context and disposes it before the UI is touched; only
            // the captured integer counts cross over.
            using (UniversalCPRContext dbContext = new UniversalCPRContext())
            {
                // Headers with DocumentStatus 0 count only as drafts, and those above 0 are split
                // by RepliedStatus. Example: status 0 with no reply is a draft, status 2 with an
                // empty reply counts as submission failed, and status 2 with "AA" counts as
                // adjudicated. A header at status 0 whose reply is "Submission Failed" falls into
                // none of these counts.
                draftsCount = dbContext.eClaimInvoiceAndPredeterminationHeaders.Count(item => item.DocumentStatus == 0 && item.RepliedStatus != SubmissionFailedRepliedStatus);
                submissionFailedCount = dbContext.eClaimInvoiceAndPredeterminationHeaders.Count(item => item.DocumentStatus > 0 && (string.IsNullOrEmpty(item.RepliedStatus) || item.RepliedStatus == SubmissionFailedRepliedStatus));
                submittedCount = dbContext.eClaimInvoiceAndPredeterminationHeaders.Count(item => item.DocumentStatus > 0 && item.RepliedStatus == SubmittedRepliedStatus);
                adjudicatedCount = dbContext.eClaimInvoiceAndPredeterminationHeaders.Count(item => item.DocumentStatus > 0 && AdjudicatedRepliedStatuses.Any(status => status == item.RepliedStatus));
                voidCount = dbContext.eClaimInvoiceAndPredeterminationHeaders.Count(item => item.DocumentStatus > 0 && item.RepliedStatus == VoidRepliedStatus);
                // Payment applied counts every row of a separate table, with no filter.
                paymentAppliedCount = dbContext.PaymentAppliedHeaders.Count();
            }

            // Labels are changed through the dispatcher because counting runs off the UI thread;
            // for example, 3 drafts renames that command to "Drafts (3)".
            Dispatcher.BeginInvoke((Action)(() =>
            {
                Commands.First(command => command.Label.Equals(InvoiceStatus.Drafts)).Name = $"Drafts ({draftsCount})";
                Commands.First(command => command.Label.Equals(InvoiceStatus.SubmissionFailed)).Name = $"Submission Failed ({submissionFailedCount})";
                Commands.First(command => command.Label.Equals(InvoiceStatus.Submitted)).Name = $"Submitted ({submittedCount})";
                Commands.First(command => command.Label.Equals(InvoiceStatus.Adjudicated)).Name = $"Adjudicated ({adjudicatedCount})";
                Commands.First(command => command.Label.Equals(InvoiceStatus.Void)).Name = $"Void ({voidCount})";
                Commands.First(command => command.Label.Equals(InvoiceStatus.PaymentApplied)).Name = $"Payment applied ({paymentAppliedCount})";
            }));
        }
    }
}
