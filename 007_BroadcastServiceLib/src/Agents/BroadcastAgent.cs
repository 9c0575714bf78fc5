/*
 * Turns due scheduled broadcasts in each configured database into email queue entries, and runs a
 * daily cleanup and shrink of that queue. SendAll starts one task per distinct database and waits
 * for all of them. Each task opens a connection and may clean up or shrink the queue, depending on
 * the per-database state kept in _dbArchive. It then merges subject and body for each recipient,
 * queues them, marks the broadcast as processing and sends a notification. Each database's last
 * error message is kept in DbLastErrors, so an identical repeated error is reported only once,
 * until a different error or a successful broadcast replaces it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BroadcastServiceLib.Model;
using BroadcastServiceLib.POCO;
using NLog;
using RestSharp;
using RestSharp.Authenticators;
using SqlExtensions;
using SqlExtensions.MS;
using Veldenia.Models;
using UniversalCommunications;
using UniversalInfrastructure;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using ElteBex.Api;

namespace BroadcastServiceLib.Agents
{
    /// <summary>
    /// Maintenance progress for one database: State goes Ready, then ClearedEmailQueue, then
    /// Shrinked, then back to Ready across SendAll calls, and LastDate holds when cleanup last ran,
    /// with DateTime.MinValue meaning not yet in this instance.
    /// </summary>
    internal class DbServiceStatus
    {
        public DbServiceState State { get; set; }
        public DateTime LastDate { get; set; }
    }

    public class BroadcastAgent
    {
        private static readonly Logger Log = BroadcastServiceAgent.Log;
        private readonly string _appId = Assembly.GetExecutingAssembly().GetName().Name;
        private readonly string _serverName;
        private readonly string[] _dbList;
        /// <summary>
        /// Filled once in the constructor for every name in _dbList, so indexing by any of those
        /// names succeeds; each task reads and writes only its own key.
        /// </summary>
        private readonly Dictionary<string, DbServiceStatus> _dbArchive = new Dictionary<string, DbServiceStatus>();
        /// <summary>
        /// Last reported error message per database, empty when the last broadcast succeeded; used
        /// to suppress repeated reports of the same message.
        /// </summary>
        private readonly Dictionary<string, string> _dbLastErrors = new Dictionary<string, string>();
        private Dictionary<string, string> DbLastErrors { get { lock (LocErrors) { return _dbLastErrors; } } }
        private readonly INotificationManager _notificationManager;
        private static readonly object LocErrors = new object();

        public BroadcastAgent(string serverName, string[] dbList, ServiceManager serviceManager)
        {
            _serverName = serverName;
            // Distinct keeps a repeated name from making the Dictionary.Add calls below throw on a
            // duplicate key and from starting two tasks against one database.
            _dbList = dbList.Distinct().ToArray();
            _notificationManager = serviceManager.NotificationManager;
            foreach (var dbName in _dbList)
            {
                _dbArchive.Add(dbName, new DbServiceStatus(){State = DbServiceState.Ready, LastDate = DateTime.MinValue});
                DbLastErrors.Add(dbName, string.Empty); 
            }
            Log?.Trace("BroadcastAgent created");
        }

        public void SendAll()
        {
            var tasks = new List<Task>();
            foreach (var dbName in _dbList)
            {
                // A stop request stops further databases from being scheduled; tasks already
                // started are still awaited by WaitAll.
                if (!BroadcastServiceAgent.IsRunning) break;

                tasks.Add(Task.Run(() =>
                {
                    try
                    {
                        var nowDate = DateTime.Now;

                        // Shrinking happens only during the 23:00 hour and only after cleanup has
                        // set ClearedEmailQueue, so it falls on a later SendAll call than the
                        // cleanup.
                        if (_dbArchive[dbName].State == DbServiceState.ClearedEmailQueue && nowDate.Hour == 23)
                        {
                            EmailQueueHelper.ShrinkDb(_serverName, dbName);
                            _dbArchive[dbName].State = DbServiceState.Shrinked;
                        }

                        using (var cpr = UniversalCPR.Open(_serverName, dbName))
                        {
                            var mergeService = new MailMergeService(_serverName, dbName);

                            // Cleanup runs on the first pass after construction at any hour, or
                            // during the 23:00 hour, and only from Ready. Example: at 23:05 Ready
                            // becomes ClearedEmailQueue; at 23:06 the shrink above makes it
                            // Shrinked and this branch does nothing; at 00:05 the hour is not 23
                            // and LastDate is set, so the else branch restores Ready for the next
                            // night.
                            if (_dbArchive[dbName].LastDate == DateTime.MinValue || nowDate.Hour == 23)
                            {
                                if (_dbArchive[dbName].State == DbServiceState.Ready)
                                {
                                    EmailQueueHelper.QueryArchiveCleanUp(cpr);
                                    EmailQueueHelper.QueryCleanUp(cpr);
                                    EmailQueueHelper.EmEventsCleanUp(cpr);
                                    _dbArchive[dbName].State = DbServiceState.ClearedEmailQueue;
                                    _dbArchive[dbName].LastDate = DateTime.Now;
                                }
                            }
                            else if (_dbArchive[dbName].State == DbServiceState.Shrinked)
                                _dbArchive[dbName].State = DbServiceState.Ready;

                            // The check follows maintenance, so cleanup still runs for an inactive
                            // database; the thrown message goes through the catch below and is
                            // reported once.
                            if (!cpr.IsDatabaseActive())
                                throw new Exception($"BroadcastAgent[{dbName}]: Your subscription is expired!");

                            Log?.Trace($"BroadcastAgent start SendAll({_serverName}, {dbName})");
                            // Only Schedule or Pending broadcasts that have schedule text qualify;
                            // ToList loads them before the loop saves status changes to the same
                            // set.
                            foreach (var item in cpr.EM_Broadcast.Where(item =>
                                (item.Status == (byte)BroadcastStatus.Schedule || item.Status == (byte)BroadcastStatus.Pending) &&
                                !string.IsNullOrEmpty(item.Schedule)).ToList())
                            {
                                if (!BroadcastServiceAgent.IsRunning) break;

                                // Schedule text that cannot be parsed gives null and the broadcast
                                // is skipped without changing its status.
                                var schedule = Schedule.CreateFromText(item.Schedule);
                                if (schedule == null)
                                    continue;

                                var broadcastDate = schedule.StartDateTime;
                                // A start time still in the future gives negative minutes, so the
                                // broadcast waits for a later call.
                                if ((DateTime.Now - broadcastDate).TotalMinutes < 0)
                                    continue;

                                var recipients = item.EM_BroadcastRecipients.ToArray();
                                if (!recipients.Any())
                                    continue;

                                foreach (var recipient in recipients)
                                {
                                    // A missing PatientID is merged as 0, but the nullable value
                                    // itself goes into the external id and the queue entry.
                                    var patientId = recipient.PatientID ?? 0;
                                    var htmlBody = mergeService.MergeToHtml(item.EmailBodyHtml, patientId, null, item.InvoiceID, item.ReportId);
                                    var subj = mergeService.MergeToText(item.EmailSubjectPlainText, patientId, true, null, item.InvoiceID, item.ReportId);
                                    // The key combines the broadcast day (not the time), broadcast
                                    // ID, address and patient, and is hashed to an int that is
                                    // passed as invariant-culture text.
                                    var externalId = $"Broadcast_{broadcastDate:yyyy-MM-dd}_{item.ID}_{recipient.SendTo}_{recipient.PatientID}".GetHashCode();
                                    // Invoice and report broadcasts are queued with the label
                                    // "Invoice", others with "Broadcast".
                                    var id = (item.IsInvoiceBroadcast || item.IsReportBroadcast) ? "Invoice":"Broadcast";
                                    // Only email delivery gets the merged HTML body; other
                                    // delivery types are queued with a null body. The return value
                                    // only decides whether the trace is written.
                                    if (EmailQueueHelper.AddToEmailQueue(cpr, recipient.SendTo, item.EnumDeliveryType,
                                        item.EnumDeliveryType == DeliveryType.Email ? htmlBody : null, subj,
                                        externalId.ToString(CultureInfo.InvariantCulture), "Broadcast",
                                        item.ID, id, recipient.PatientID, null, broadcastDate))
                                    {
                                        Log?.Trace($" added broadcast {item.EnumDeliveryType} to queue" + $" {(item.EnumDeliveryType == DeliveryType.Email ? "with" : "without")} body for {recipient.SendTo}");
                                    }
                                }

                                // Setting Processing takes the broadcast out of the
                                // Schedule/Pending filter, so later calls do not queue it again.
                                var br = cpr.EM_Broadcast.FirstOrDefault(b => b.ID == item.ID);
                                if (br != null)
                                {
                                    br.Status = (byte)BroadcastStatus.Processing;
                                    br.LastRunDate = DateTime.Now;
                                    br.EmailFrom = "";
                                    EmailQueueHelper.SaveBroadcastMaster(cpr, br);
                                }
                                
                                // One notification with a fresh id per processed broadcast, under
                                // the topic "Broadcasts-" plus the database name.
                                Notify(dbName);

                                // Clearing the stored error after a success lets the same error be
                                // reported again if it comes back.
                                if (!string.IsNullOrEmpty(DbLastErrors[dbName])) 
                                    DbLastErrors[dbName] = string.Empty;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        var msg = ex.Message;
                        // Only a message that differs from the stored one is registered and
                        // logged.
                        if (DbLastErrors[dbName] != msg)
                        {
                            DbLastErrors[dbName] = msg;
                            BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.Execute);
                            Log?.Error($"BroadcastAgent[{dbName}] exception:{Environment.NewLine}", ex);
                        }
                    }
                }));
            }
            // Blocks until every database task has finished; each task catches its own exceptions.
            Task.WaitAll(tasks.ToArray());
        }
        
        private void Notify(string dbName)
            => _notificationManager.Notify(Guid.NewGuid().ToString(), $"Broadcasts-{dbName}", string.Empty, _appId);
    }
}
