/*
 * Builds the HCAI queue navigation model. It holds five queue commands whose display names carry
 * live item counts, plus system commands that are added only when the matching CommonData flags
 * are enabled. The constructor wires RefreshCommand to Refresh and runs it once, so counts load as
 * soon as the model exists. Refresh reads CurrentMode on the calling thread, runs the database
 * count on a background task, and then pushes the new names back through the Dispatcher. Refresh
 * finds each queue command by its HcaiQueue label, so the labels added here must match the ones it
 * looks up.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Pelterel.HcaiPms.Client.Enums;
using Client.Base.Models;
using Client.Base.Models.AbstractLayer;
using CustomElements.Commands;
using Hcai.Resources;
using Veldenia.Models;

namespace Hcai.Models
{
    public class HcaiCommandsModel:AbstractServiceModel
    {
        public ModelCommand RefreshCommand { get; } = new ModelCommand();

        public HcaiCommandsModel()
        {
            // The handler does not await the task that Refresh returns, so executing the command
            // only starts a refresh.
            RefreshCommand.Executed += (sender, e) =>
            {
                Refresh();
            };

            // Each queue command's Label is the HcaiQueue value that Refresh uses in
            // Commands.First to find it. Removing or relabeling one of these makes that lookup
            // throw. The Name given here is only shown until the first refresh finishes.
            Commands.Add(new LabeledModelCommand{Name = "Drafts",Label = HcaiQueue.Draft});
            Commands.Add(new LabeledModelCommand { Name = "Ready to Submit", Label = HcaiQueue.ReadyToSend });
            Commands.Add(new LabeledModelCommand { Name = "Submission Failed", Label = HcaiQueue.SendFailed });
            Commands.Add(new LabeledModelCommand { Name = "Successfully Delivered", Label = HcaiQueue.Delivered });
            Commands.Add(new LabeledModelCommand { Name = "Adjudicated", Label = HcaiQueue.AdjusterResponse });
            
            // System commands are appended in the order of these checks, and only for flags that
            // are enabled.
            if (CommonData.PreviewModuleAuditLogEnabled)
            {
                SystemCommands.Add(new IconModelCommand()
                {
                    Name = "Audit trail",
                    Label = SystemOperations.AuditTrail,
                    Icon = new BitmapImage(new Uri($"/Client.Base;component/Resources/Images/White/audit-trail-white.png", UriKind.Relative))
                });
            }
            if (CommonData.SyncOcfsInBulkEnabled)
            {
                SystemCommands.Add(new IconModelCommand()
                {
                    Name = "Status Sync",
                    Label = SystemOperations.SynchronizeBulk,
                    Icon = new BitmapImage(new Uri($"/Client.Base;component/Resources/Images/White/refresh-white.png", UriKind.Relative))
                });
            }
            if (CommonData.ConfigureSettingsEnabled)
            {
                SystemCommands.Add(new IconModelCommand()
                {
                    Name = "Settings",
                    Label = SystemOperations.Settings,
                    Icon = new BitmapImage(new Uri($"/Client.Base;component/Resources/Images/White/setting-white.png", UriKind.Relative))
                });
            }

            // Starts the first count at construction. The constructor returns before the counts
            // arrive, because the refresh work runs on a background task.
            RefreshCommand.Execute(null);
        }

        /// <summary>
        /// Registered with null metadata, so the default is default(ModeAdjustEnum) and no change
        /// callback exists. Changing the mode does not recount until Refresh runs again.
        /// </summary>
        public static readonly DependencyProperty CurrentModeProperty = DependencyProperty.Register(
            "CurrentMode", typeof(ModeAdjustEnum), typeof(HcaiCommandsModel), null);

        public ModeAdjustEnum CurrentMode
        {
            get => (ModeAdjustEnum) GetValue(CurrentModeProperty);
            set => SetValue(CurrentModeProperty, value);
        }

        public enum SystemOperations
        {
            Settings,
            AuditTrail,
            SynchronizeBulk
        }

        public override async Task Refresh()
        {
                // Snapshot taken here because GetValue on a DependencyObject must run on its
                // owning thread. The background task below uses only this copy.
                var adjMode = CurrentMode;
                // A cold task that is started and awaited below. It keeps the database query off
                // the calling thread.
                var task = new Task(() =>
                {
                    int draftsCount = 0;
                    int readyToSubmitCount = 0;
                    int submissionFailedCount = 0;
                    int successfullyDeliveredCount = 0;
                    int adjusterResponseCount = 0;


                    using (var context = new UniversalCPRContext())
                    {
                        // Keeps current-status rows whose status is one of the WorkStatuses and
                        // that link to an existing MVA invoice or to an OCF18, OCF23 or FORM1
                        // report. Rows with both ids null are dropped. A null Archived value
                        // counts as not archived, and rows are grouped by raw status in the query.
                        var flags = context.HCAIStatusLogs.Where(s =>
                            s.IsCurrentStatus
                            && HcaiStatusHelper.WorkStatuses.Any(ws => (int) ws == s.OCFStatus)
                            && (s.InvoiceID != null && context.MVAInvoices.Any(m => m.InvoiceID == s.InvoiceID)
                                || (s.ReportID != null && (context.OCF18.Any(m => m.ReportID == s.ReportID)
                                || context.OCF23.Any(m => m.ReportID == s.ReportID)
                                || context.FORM1.Any(m => m.ReportID == s.ReportID))))
                            ).Select(s => new
                        {
                            status = s.OCFStatus,
                            archived=s.Archived==true
                        }).GroupBy(s=>s.status);
                        
                        // ToArray runs the query; the rest happens in memory. Several raw statuses
                        // can map to the same queue, so the groups are grouped again by queue.
                        var groupedStatuses =flags.ToArray().Select(g=> new StatusGroup
                        {
                            Status = HcaiQueueHelper.GetQueue((HcaiStatus)g.Key),
                            CountActive = g.Count(e=>!e.archived),
                            CountArchive = g.Count(e=>e.archived)
                        }).GroupBy(g=>g.Status).ToArray();
                        // Walks every HcaiQueue value, so each queue gets an entry, with zero
                        // counts when no rows match it.
                        var statuses =((HcaiQueue[])Enum.GetValues(typeof(HcaiQueue))).ToArray();
                        var finalGroup = new List<StatusGroup>();
                        foreach (var hcaiQueue in statuses)
                        {
                            var statusGroup = groupedStatuses.Where(g => g.Key == hcaiQueue).ToArray();
                            // Adds up all status groups that map to this queue. For example, if
                            // two statuses fall into SendFailed with 3 and 2 active rows,
                            // countActive is 5.
                            int countActive = statusGroup.Any() ? 
                                statusGroup
                                    .Select(g=>g.Sum(q=>q.CountActive))
                                    .Sum():0;
                            
                            int countArchive = statusGroup.Any() ? 
                                statusGroup
                                    .Select(g=>g.Sum(q=>q.CountArchive))
                                    .Sum():0;
                            finalGroup.Add(new StatusGroup{Status = hcaiQueue,CountActive =countActive, CountArchive = countArchive});
                        }

                        // These four queues show only non-archived rows.
                        draftsCount = finalGroup.FirstOrDefault(g=>g.Status==HcaiQueue.Draft)?.CountActive ?? 0;
                        readyToSubmitCount = finalGroup.FirstOrDefault(g=>g.Status==HcaiQueue.ReadyToSend)?.CountActive ?? 0;
                        submissionFailedCount = finalGroup.FirstOrDefault(g=>g.Status==HcaiQueue.SendFailed)?.CountActive ?? 0;
                        successfullyDeliveredCount = finalGroup.FirstOrDefault(g=>g.Status==HcaiQueue.Delivered)?.CountActive ?? 0;
                        var adjusterResponse = finalGroup.FirstOrDefault(g => g.Status == HcaiQueue.AdjusterResponse);
                        if (adjusterResponse != null)
                        {
                            // The Adjudicated count follows the mode snapshot: Active gives
                            // non-archived rows, Inactive gives archived rows, and any other mode
                            // gives both. For example, 4 active and 6 archived rows give 10 in a
                            // third mode.
                            adjusterResponseCount = adjMode == ModeAdjustEnum.Active ? adjusterResponse.CountActive
                                : adjMode == ModeAdjustEnum.Inactive ? adjusterResponse.CountArchive
                                : (adjusterResponse.CountActive + adjusterResponse.CountArchive);
                        }
                        
                    }

                    // Names are set on the Dispatcher thread, which owns the command objects.
                    // BeginInvoke is not awaited, so Refresh's task can finish before the new
                    // names are applied.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                       
                        ((NamedModelCommand)Commands.First(command => command.Label.Equals(HcaiQueue.Draft))).Name =
                            $"Drafts ({draftsCount})";
                        ((NamedModelCommand) Commands.First(command => command.Label.Equals(HcaiQueue.ReadyToSend)))
                                .Name =
                            $"Ready to Submit ({readyToSubmitCount})";
                        ((NamedModelCommand) Commands.First(command => command.Label.Equals(HcaiQueue.SendFailed)))
                                .Name =
                            $"Submission Failed ({submissionFailedCount})";
                        ((NamedModelCommand) Commands.First(command => command.Label.Equals(HcaiQueue.Delivered)))
                                .Name =
                            $"Successfully Delivered ({successfullyDeliveredCount})";
                        ((NamedModelCommand) Commands.First(command => command.Label.Equals(HcaiQueue.AdjusterResponse)))
                            .Name =
                            $"Adjudicated ({adjusterResponseCount})";
                    }));
                });
                task.Start();
                await task;
            
        }
    }
}
