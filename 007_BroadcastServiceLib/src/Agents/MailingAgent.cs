/*
 * Runs a background polling loop that works through each configured database. For each one it
 * deletes queued appointment reminders whose bookings are canceled or missing, then sends pending
 * SMS and email rows from EM_EmailQueue and stamps each handled row with ProcessedOn and any
 * ProcessingError. Start loops until Stop clears _isRunning, and every pass sleeps before visiting
 * the databases in order, sharing one SMS budget across them. Both senders pass appointment events
 * through CheckAppointmentOrStampError, then update completion progress and raise a notification
 * after any work. Error text lives in static per-database maps shared by all instances, so a
 * repeated message is registered and logged once until it changes or is cleared.
 */
using MailerSmtp.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Markup;
using BroadcastServiceLib.FileWork;
using BroadcastServiceLib.Model;
using BroadcastServiceLib.POCO;
using HTMLConverter;
using NLog;
using Veldenia.Communications;
using Veldenia.Models;
using Veldenia.Models.Enums;
using UniversalCommunications;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using BroadcastServiceLib.ApiHelpers;

namespace BroadcastServiceLib.Agents
{
    /// <summary>
    /// Keeps no queue state between passes: each step opens its own UniversalCPR context for the
    /// database, so each method sees the rows committed by the step before it.
    /// </summary>
    public class MailingAgent
    {
        /// <summary>
        /// Name of the assembly holding this code, passed as the source identifier on every
        /// notification that Notify sends.
        /// </summary>
        private static readonly string AppId = Assembly.GetExecutingAssembly().GetName().Name;
        /// <summary>
        /// Logger shared with BroadcastServiceAgent; every call uses ?. so logging is skipped when
        /// it is null.
        /// </summary>
        private static readonly Logger Log = BroadcastServiceAgent.Log;
        private readonly string _serverName;
        /// <summary>
        /// Deduplicated in the constructor, so each database is processed once per pass.
        /// </summary>
        private readonly string[] _dbList;
        /// <summary>
        /// Set by Start and cleared by Stop. It is checked between databases and between queue
        /// entries, so a stop takes effect after the entry being handled.
        /// </summary>
        private bool _isRunning;
        private readonly INotificationManager _notificationManager;
        private readonly IServiceProcess _serviceProcess;

        /// <summary>
        /// Guards the reference to _dbErrors, which maps a database name to the last general
        /// failure message recorded for it.
        /// </summary>
        private static readonly object LocErrors = new object();
        /// <summary>
        /// Static, so every MailingAgent instance reads and writes the same entries.
        /// </summary>
        private static readonly Dictionary<string, string> _dbErrors = new Dictionary<string, string>();

        /// <summary>
        /// Guards the reference to _dbLastErrors, which maps a database name and a delivery type
        /// (Email or SMS) to the last send exception message.
        /// </summary>
        private static readonly object LocLastErrors = new object();
        private static readonly Dictionary<string, Dictionary<DeliveryType, string>> _dbLastErrors = new Dictionary<string, Dictionary<DeliveryType, string>>();

        /// <summary>
        /// True while a pass works through the database list. Start skips a tick while it is set,
        /// and Stop waits for it to clear.
        /// </summary>
        private bool IsWorking { get; set; }
        
        /// <summary>
        /// Returns the shared static map; the lock is held while the field reference is read, and
        /// callers index and change the returned dictionary afterwards.
        /// </summary>
        private static Dictionary<string, string> DbErrors { get { lock (LocErrors) { return _dbErrors; } } }
        private static Dictionary<string, Dictionary<DeliveryType, string>> DbLastErrors { get { lock (LocLastErrors) { return _dbLastErrors; } } }

        /// <summary>
        /// Seeds both static error maps with empty text for every distinct database, so later
        /// lookups by dbName find a key. An entry already added by another instance keeps its
        /// current text.
        /// </summary>
        public MailingAgent(string serverName, string[] dbList, IServiceProcess serviceProcess)
        {
            Log?.Trace("MailingAgent created");
            _serverName = serverName;
            // For example, {"A","B","A"} becomes {"A","B"}.
            _dbList = dbList.Distinct().ToArray();
            foreach (string db in _dbList)
            {
                // A new dictionary is built for each database so no two databases share one. The
                // senders index it by entry.EnumDeliveryType and expect one of these two keys.
                Dictionary<DeliveryType, string> deliveryErrors = new Dictionary<DeliveryType, string>
                {
                    {DeliveryType.Email, string.Empty},
                    {DeliveryType.SMS, string.Empty}
                };

                if (!DbLastErrors.ContainsKey(db))
                {
                    DbLastErrors.Add(db, deliveryErrors);
                }

                if (!DbErrors.ContainsKey(db))
                {
                    DbErrors.Add(db, string.Empty);
                }
            }

            _serviceProcess = serviceProcess;
            // serviceProcess and its ServiceManager must be non-null here; the notification
            // manager is kept for Notify.
            _notificationManager = serviceProcess.ServiceManager.NotificationManager;
        }

        /// <summary>
        /// Runs on the caller's thread through the first sleep and up to the first await that does
        /// not complete at once. A second call while the loop is running returns immediately.
        /// </summary>
        public async void Start()
        {
            if (_isRunning)
            {
                return;
            }
            _isRunning = true;
            Log?.Debug("MailingAgent started");
            while (_isRunning)
            {
                // Read again on every pass, so a configuration change applies from the next sleep
                // on.
                var interval = BroadcastServiceAgent.LocConfiguration.MailingAgentPeriodInSec;
                // Positive values below 180 seconds are raised to 210, and zero or negative values
                // sleep 120 seconds. For example, 60 gives 210 s, 300 stays 300 s, and 0 gives 120
                // s with no sending afterwards.
                if (interval > 0 && interval < 180)
                {
                    interval = 210;
                }
                _serviceProcess.SleepWithTimestamp(1000 * (interval > 0 ? interval : 120), 1000); //interval is in seconds
                // Leaves the loop once Stop has run or the hosting service process is no longer
                // active.
                if (!_isRunning || !_serviceProcess.IsActive) break;
                // An interval of 0 keeps the loop polling without sending. A negative interval
                // still sends, after a 120 s sleep. A pass still marked IsWorking is not
                // overlapped.
                if (interval == 0 || IsWorking)
                {
                    continue;
                }
                IsWorking = true;

                // SMS budget for the whole pass, shared across databases in list order. If
                // database A sends 30, database B may send at most 20. Once the budget reaches 0,
                // later databases skip SMS but still send email.
                int restSmsCount = 50;
                
                foreach (string dbName in _dbList)
                {
                    if (!_isRunning)
                    {
                        break;
                    }
                    try
                    {
                        // One cutoff per database, so rows created while this pass runs wait for
                        // the next pass.
                        var now = DateTime.Now;
                        // Runs before the subscription check below, so canceled reminders are
                        // pruned even for an inactive database.
                        RemoveAppRemainders(dbName, now);

                        using (var db = UniversalCPR.Open(_serverName, dbName))
                        {
                            // Throwing here skips SMS and email for this database; the catch below
                            // records the message.
                            if (!db.IsDatabaseActive()) throw new Exception($"MailingAgent[{dbName}]: Your subscription is expired!");
                        }

                        if (restSmsCount > 0)
                        {
                            int sentSms = SendQueuedSms(dbName, restSmsCount, now);
                            // Only SMS rows queued successfully reduce the budget. Failed or
                            // skipped rows do not, although SendQueuedSms still fetches at most
                            // the remaining budget.
                            restSmsCount -= sentSms;
                        }
                       
                        // Awaited, so databases are handled one after another within a pass.
                        await SendQueuedEmails(dbName, now);
                    }
                    catch (Exception ex)
                    {
                        string err = ex.Message;
                        // A message equal to the one already stored is neither registered nor
                        // logged again, so a persistent failure logs once per change.
                        if (DbErrors[dbName] != err)
                        {
                            DbErrors[dbName] = err;
                            BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.ProcessException);
                            Log?.Error($"MailingAgent[{dbName}] exception:{Environment.NewLine}", ex);
                        }
                    }
                }
                // Cleared after the whole list so that Stop, which waits on this flag, can return.
                IsWorking = false;
            }
            _isRunning = false;
            Log?.Debug("MailingAgent stopped");
        }

        /// <summary>
        /// Deletes unprocessed "Appointment Reminder" rows created before now whose booking is
        /// canceled or missing. A row with RefID is checked against that single booking. A row with
        /// AppIds is deleted when any listed id has no booking for the client or any of them is
        /// canceled. Rows with neither are left here for AppointmentCheck. Each deletion is saved
        /// at once.
        /// </summary>
        private void RemoveAppRemainders(string dbName, DateTime now)
        {
            try
            {
                using (var dbContext = UniversalCPR.Open(_serverName, dbName))
                {
                    var appointments = dbContext.EM_EmailQueue.Where(item =>
                        item.Created < now && item.ProcessedOn == null && item.EventType == "Appointment Reminder")
                        .OrderBy(m => m.Created).ToArray();
                    for (int i = 0; i < appointments.Length; i++)
                    {
                        var entry = appointments[i];
                        if (entry.RefID != null)
                        {
                            // The booking must match both the id and the row's client, so a
                            // booking that belongs to another client counts as missing.
                            var sb = dbContext.Schedule_Book.FirstOrDefault(b => b.book_id == entry.RefID && b.client_id == entry.ClientID);
                            if (sb != null)
                            {
                                if (sb.status == (int)AptStatus.Canceled)
                                {
                                    dbContext.EM_EmailQueue.Remove(entry);
                                    dbContext.SaveChanges();
                                }
                            }
                            else
                            {
                                dbContext.EM_EmailQueue.Remove(entry);
                                dbContext.SaveChanges();
                            }
                        }
                        else if (!string.IsNullOrEmpty(entry.AppIds))
                        {
                            // AppIds is a "|"-separated id list. A non-numeric piece makes
                            // int.Parse throw, which the catch below records, and the remaining
                            // rows for this database are not examined. For example, "12|15" gives
                            // {12,15}.
                            int[] ids = entry.AppIds.Split(new [] {"|"}, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                            var sbs = dbContext.Schedule_Book.Where(b => ids.Any(id => id == b.book_id) && b.client_id == entry.ClientID).ToArray();
                            // For "12|15" where only booking 12 is found, the lengths 2 and 1
                            // differ and the row is deleted. A repeated id such as "12|12" also
                            // gives 2 against at most 1 and deletes the row.
                            if (ids.Length != sbs.Length || sbs.Any(sb => sb.status == (int)AptStatus.Canceled))
                            {
                                dbContext.EM_EmailQueue.Remove(entry);
                                dbContext.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Recorded and logged once per distinct message, like the loop in Start. Entity
                // validation failures also log the detailed EF message.
                string err = ex.Message;
                if (DbErrors[dbName] != err)
                {
                    DbErrors[dbName] = err;
                    BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.ProcessException);
                    Log?.Error($"MailingAgent-RemoveAppRemainders[{dbName}] exception:{Environment.NewLine}", ex);
                    if (ex is System.Data.Entity.Validation.DbEntityValidationException)
                    {
                        Log?.Error($"MailingAgent-RemoveAppRemainders[{dbName}] details:{Environment.NewLine}", ex.ExtendedEfMessage());
                    }
                }
            }
        }

        /// <summary>
        /// Sends due email rows for one database, trying each once per pass. A row that fails with
        /// a retryable error is marked processed but is selected again on later passes while it is
        /// under 12 hours old. All of its state lives in this call's context.
        /// </summary>
        private async Task SendQueuedEmails(string dbName, DateTime now)
        {
            try
            {
                using (var dbContext = UniversalCPR.Open(_serverName, dbName))
                {
                    // Only rows from the last 24 hours are considered, and failed rows are retried
                    // only within the last 12.
                    var dtCheck = DateTime.Now.AddHours(-24);
                    var dtBadCheck = DateTime.Now.AddHours(-12);
                    // Picks rows that were never processed. It also picks processed rows whose
                    // error is neither a TTL error nor an invalid-recipient error, as long as they
                    // were created in the last 12 hours. Rows are ordered by ProcessedOn, then
                    // Created.
                    var items = dbContext.EM_EmailQueue.Where(item =>
                        item.Created < now && item.Created > dtCheck && item.DeliveryType == "Email" &&
                        (item.ProcessedOn == null || item.ProcessedOn != null &&
                                                  (!string.IsNullOrEmpty(item.ProcessingError) &&
                                                  !item.ProcessingError.Contains("TTL Limit") &&
                                                  !item.ProcessingError.Contains("recipient emails empty or not valid") &&
                                                  item.Created > dtBadCheck))).OrderBy(m => m.ProcessedOn).ThenBy(m => m.Created).ToArray();
                    if (!items.Any())
                    {
                        Log?.Trace($"{dbName}: Nothing Email to send. Sleeping...");
                        return;
                    }

                    Log?.Trace($"MailingAgent: SendQueuedEmails({_serverName}, {dbName})");
                    
                    int sentCount = 0;
                    int tryCount = 0;

                    // Only the first settings row is used. With none, the method returns without
                    // stamping anything, so the rows stay queued for the next pass.
                    var emailSettings = dbContext.EM_Settings.FirstOrDefault();
                    if (emailSettings == null)
                    {
                        Log?.Trace($"{dbName}: No Email settings");
                        return;
                    }
                    // Checked once per call; the result decides every row below.
                    int settingsCheck = emailSettings.CheckMailServerSettings();
                    // postMarkReady carries separate flags for broadcast and system mail, and
                    // postMarkError is the text stamped on a row whose flag is false.
                    var postMarkReady = Mailer.CheckPostMark(dbContext, emailSettings, out var postMarkError);

                    // One merge service per call, reused for every broadcast row in this database.
                    var mmService = new MailMergeService(_serverName, dbName);
                    foreach (var entry in items)
                    {
                        if (!_isRunning)
                        {
                            break;
                        }
                        // All changes are written through locEntry, which is loaded by ID in this
                        // context.
                        var locEntry = dbContext.EM_EmailQueue.First(e => e.ID == entry.ID);
                        // TTL is in hours and is enforced only above 1. For example, with TTL 6
                        // and a row created 7 hours ago, it is stamped "TTL Limit exceeded (6h)",
                        // or wraps the earlier error. That text excludes it from retry, and it
                        // counts toward tryCount.
                        if (entry.TTL > 1)
                        {
                            if ((now - entry.Created).TotalHours > entry.TTL)
                            {
                                // A row already carrying the TTL text is not wrapped a second
                                // time.
                                if (locEntry.ProcessingError == null || !locEntry.ProcessingError.Contains("TTL Limit exceeded"))
                                {
                                    locEntry.ProcessingError = string.IsNullOrEmpty(locEntry.ProcessingError)
                                        ? $"TTL Limit exceeded ({entry.TTL}h)"
                                        : $"TTL Limit exceeded (last error: '{locEntry.ProcessingError}')";
                                }
                                locEntry.ProcessedOn = DateTime.Now;
                                dbContext.SaveChanges();
                                tryCount++;
                                continue;
                            }
                        }
                        // Returns 1 when the row was deleted or closed for appointment reasons,
                        // and the row is then skipped but counted.
                        int appRemains = CheckAppointmentOrStampError(dbContext, entry, locEntry);
                        tryCount += appRemains;
                        if (appRemains > 0) continue;

                        try
                        {
                            if (settingsCheck == (int)EMSettingsCheckResult.SettingsCorrect)
                            {
                                // && binds tighter than ||, so broadcast rows need the broadcast
                                // flag and all other rows need the system flag. The error text
                                // stamped here is not on the excluded list, so such rows are
                                // retried within 12 hours.
                                if (entry.IsBroadcast && !postMarkReady.useForBroadcast || !entry.IsBroadcast && !postMarkReady.useForSystem)
                                {
                                    locEntry.ProcessingError = postMarkError;
                                }
                                else
                                {
                                    var emails = entry.SendTo?.Split(new[] {";", ","}, StringSplitOptions.RemoveEmptyEntries)
                                        .Where(m => !string.IsNullOrEmpty(m.Trim())).ToArray();
                                    if (!(emails?.Any() ?? false))
                                    {
                                        // This phrase is excluded by the selection query, so the
                                        // row is never retried. The row is saved here because
                                        // continue skips the save at the end of the loop.
                                        locEntry.ProcessingError = $"recipient emails empty or not valid: {entry.SendTo}";
                                        locEntry.ProcessedOn = DateTime.Now;
                                        dbContext.SaveChanges();
                                        continue;
                                    }

                                    // For broadcast rows, RefID holds the broadcast ID. A null
                                    // becomes 0, which skips the lookup.
                                    int idBroadcast = entry.RefID ?? 0;
                                    var broadcast = entry.IsBroadcast && idBroadcast > 0
                                        ? dbContext.EM_Broadcast.FirstOrDefault(item => item.ID == idBroadcast)
                                        : null;
                                    
                                    AttachmentInfo[] attachments = null;
                                    // Broadcast rows take their files from the broadcast. All
                                    // other rows, including broadcast rows whose broadcast was not
                                    // found, use the row's own attachments.
                                    if (entry.IsBroadcast && broadcast != null)
                                    {
                                        var broadcastFiles = broadcast.EM_BroadcastFiles.ToList();
                                        if (broadcastFiles.Any())
                                        {
                                            attachments = broadcastFiles
                                                .Select(item =>
                                                {
                                                    var attachment = new AttachmentInfo
                                                    {
                                                        FileContent = item.FileContent,
                                                        FileName = item.FileName
                                                    };
                                                    
                                                    // An empty but non-null content means the bytes are
                                                    // stored outside the row, so they are loaded through
                                                    // FileDocument keyed by the broadcast ID. Null
                                                    // content is not loaded and is dropped below.
                                                    if (attachment.FileContent != null && !attachment.FileContent.Any())
                                                    {
                                                        var fileDoc = new FileDocument(dbContext, FileTypeEnum.Broadcast, broadcast.ID, item.FileName);
                                                        attachment.FileContent = fileDoc.FileHandler.FileLoad(out var loadError);
                                                        if (attachment.FileContent == null && !string.IsNullOrEmpty(loadError))
                                                        {
                                                            Log?.Error($"Failed on load file {fileDoc.SvnPathTemplate}: {loadError}");
                                                        }
                                                    }

                                                    // Attachments that still have no content are
                                                    // filtered out, so the email goes out with the rest
                                                    // instead of failing.
                                                    return attachment.FileContent != null ? attachment : null;
                                                })
                                                .Where(attachment => attachment != null).ToArray();
                                        }
                                    }
                                    else
                                    {
                                        var ea = entry.EM_EmailAttachments;
                                        if (ea.Any())
                                        {
                                            attachments = ea
                                                .Select(item =>
                                                {
                                                    var attachment = new AttachmentInfo
                                                    {
                                                        FileContent = item.FileContent,
                                                        FileName = item.FileName
                                                    };
                                                    if (attachment.FileContent != null && !attachment.FileContent.Any())
                                                    {
                                                        // Same loading rule as for broadcasts, but the file
                                                        // is keyed by the queue row's ID and the EMail file
                                                        // type.
                                                        var fileDoc = new FileDocument(dbContext, FileTypeEnum.EMail, (int)entry.ID, item.FileName);
                                                        attachment.FileContent = fileDoc.FileHandler.FileLoad(out var loadError);
                                                        if (attachment.FileContent == null && !string.IsNullOrEmpty(loadError))
                                                        {
                                                            Log?.Error($"Failed on load file {fileDoc.SvnPathTemplate}: {loadError}");
                                                        }
                                                    }
                                                    return attachment.FileContent != null ? attachment : null;
                                                })
                                                .Where(attachment => attachment != null).ToArray();
                                        }
                                    }
                                    
                                    Log?.Trace($"[{dbName}] Sending email. To: {entry.SendTo}, Subject: {entry.EmailSubject}, Attachments: {attachments?.Length ?? 0} (EM_EmailQueue.ID={entry.ID})");
                                    // For a broadcast, the body is merged per client from the
                                    // broadcast template, with a null ClientID becoming 0. Other
                                    // rows send the stored body.
                                    string entryHtml = broadcast != null ? mmService
                                            .MergeToHtml(broadcast.EmailBodyHtml, (long)(entry.ClientID ?? 0), null, broadcast.InvoiceID, broadcast.ReportId) :
                                            entry.EmailBody;

                                    // Passed to SendEmail as true only for plain broadcasts,
                                    // meaning not invoice or report broadcasts, that have more
                                    // than one recipient.
                                    bool isBroadcast = entry.IsBroadcast && broadcast != null && !broadcast.IsInvoiceBroadcast && !broadcast.IsReportBroadcast 
                                    && broadcast.EM_BroadcastRecipients.Count > 1;
                                    var sendResult = await Mailer.SendEmail(emailSettings, entry.SendTo,
                                        entry.EmailSubject, entryHtml,
                                        isBroadcast, attachments);
                                    // Success clears the row's error and the stored send error,
                                    // and records on the broadcast the sender address used. That
                                    // change is saved together with the row below.
                                    if (!sendResult.IsError)
                                    {
                                        sentCount++;
                                        locEntry.ProcessingError = null;
                                        if (!string.IsNullOrEmpty(DbLastErrors[dbName][entry.EnumDeliveryType]))
                                        {
                                            DbLastErrors[dbName][entry.EnumDeliveryType] = string.Empty;
                                        }

                                        if (broadcast != null)
                                        {
                                            broadcast.EmailFrom = sendResult.FromEmail;
                                        }
                                    }
                                    else
                                    {
                                        locEntry.ProcessingError = sendResult.Error;
                                    }
                                }
                            }
                            else
                            {
                                // Any result other than correct settings is stamped on the row.
                                // These messages are retryable, so the row is picked up again
                                // within 12 hours once the settings are fixed.
                                locEntry.ProcessingError = settingsCheck == (int)EMSettingsCheckResult.NotConfigured ? "Mail Server settings are not configured" : "Mail Server settings are not valid";
                            }
                        }
                        catch (Exception ex)
                        {
                            string err = ex.Message;
                            // Logged and registered only when the message differs from the last
                            // one stored for this database and delivery type. The row gets the
                            // message either way.
                            if (DbLastErrors[dbName][entry.EnumDeliveryType] != err)
                            {
                                DbLastErrors[dbName][entry.EnumDeliveryType] = err;
                                BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.ProcessException);
                                Log?.Error($"{dbName}: Failed to send {entry.EnumDeliveryType} exception:{Environment.NewLine}", ex);
                            }
                            locEntry.ProcessingError = ex.Message;
                        }
                        // Every path that reaches this point marks the row processed, even on
                        // failure. Whether it is retried depends only on its error text and age in
                        // the selection query.
                        locEntry.ProcessedOn = DateTime.Now;
                        dbContext.SaveChanges();
                    }

                    // Progress is updated and a notification sent when anything was sent or
                    // closed. The general error for the database is cleared only after a real
                    // send.
                    if (sentCount > 0 || tryCount > 0)
                    {
                        if (!string.IsNullOrEmpty(DbErrors[dbName]) && sentCount > 0)
                        {
                            DbErrors[dbName] = string.Empty;
                        }
                        EmailQueueHelper.UpdateCompletionProgress(dbContext);
                        Notify(dbName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside a single row, such as the query or settings lookup, are
                // recorded per database and logged once per distinct message.
                string err = ex.Message;
                if (DbErrors[dbName] != err)
                {
                    DbErrors[dbName] = err;
                    BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.ProcessException);
                    Log?.Error($"MailingAgent-Email[{dbName}] exception:{Environment.NewLine}", ex);
                    if (ex is System.Data.Entity.Validation.DbEntityValidationException)
                    {
                        Log?.Error($"MailingAgent-Email[{dbName}] details:{Environment.NewLine}", ex.ExtendedEfMessage());
                    }
                }
            }
        }
        
        /// <summary>
        /// Sends up to maxCount unprocessed SMS rows from the last 24 hours, oldest first, and
        /// returns how many the SMS service queued. Failed rows are marked processed and are not
        /// retried, because selection requires a null ProcessedOn. If an outer exception occurs,
        /// the count reached so far is returned.
        /// </summary>
        private int SendQueuedSms(string dbName, int maxCount, DateTime now)
        {
            int sentCount = 0;
            try
            {
                using (var dbContext = UniversalCPR.Open(_serverName, dbName))
                {
                    var dtCheck = DateTime.Now.AddHours(-24);
                    var items = dbContext.EM_EmailQueue.Where(item =>
                        item.Created < now && item.Created > dtCheck && item.DeliveryType == "SMS" && item.ProcessedOn == null).
                        OrderBy(m => m.Created).Take(maxCount).ToArray();
                    if (!items.Any())
                    {
                        Log?.Trace($"{dbName}: Nothing SMS to send. Sleeping...");
                        return 0;
                    }

                    Log?.Trace($"MailingAgent: SendQueuedSms({_serverName}, {dbName})");

                    int tryCount = 0;
                    int skippedCount = 0;

                    var smsSettings = dbContext.EM_SmsSettings.FirstOrDefault();

                    foreach (var entry in items)
                    {
                        if (!_isRunning)
                        {
                            break;
                        }

                        // Quiet hours run from 21:00 to 07:00, judged by now. Broadcast rows still
                        // go out. Other rows are skipped unless they are New or Canceled
                        // Appointment for an online booking. Skipped rows stay unprocessed for a
                        // later pass but still use up part of this call's Take(maxCount). For
                        // example, at 22:30 a reminder waits.
                        if (now.Hour < 7 || now.Hour >= 21)
                        {
                            if (!entry.IsBroadcast)
                            {
                                if (entry.EventType != "New Appointment" && entry.EventType != "Canceled Appointment") continue;
                                // The booking is looked up by RefID alone, without the client
                                // check used elsewhere.
                                var book = dbContext.Schedule_Book.FirstOrDefault(b => b.book_id == entry.RefID);
                                if (book == null || book.isOnlineBooking != true) continue;
                            }
                        }

                        var locEntry = dbContext.EM_EmailQueue.First(e => e.ID == entry.ID);
                        if (entry.TTL > 1)
                        {
                            if ((now - entry.Created).TotalHours > entry.TTL)
                            {
                                if (locEntry.ProcessingError == null || !locEntry.ProcessingError.Contains("TTL Limit exceeded"))
                                {
                                    locEntry.ProcessingError = string.IsNullOrEmpty(locEntry.ProcessingError)
                                        ? $"TTL Limit exceeded ({entry.TTL}h)"
                                        : $"TTL Limit exceeded (last error: '{locEntry.ProcessingError}')";
                                }
                                locEntry.ProcessedOn = DateTime.Now;
                                dbContext.SaveChanges();
                                // Counted so that progress and notification still run when nothing
                                // was attempted.
                                skippedCount++;
                                continue;
                            }
                        }

                        int appRemains = CheckAppointmentOrStampError(dbContext, entry, locEntry);
                        skippedCount += appRemains;
                        if (appRemains > 0) continue;

                        try
                        {
                            // Counts every attempt, including failures and missing settings; a
                            // nonzero count clears the general database error below.
                            tryCount++;
                            // An account key is required. Without one, every row in this call is
                            // stamped as not configured and closed.
                            if (!string.IsNullOrEmpty(smsSettings?.AccountKey))
                            {
                                var swifter = new SwiftSMSSoapClient();
                                // The stored body is HTML. It is turned into a XAML FlowDocument,
                                // and its text range is taken as the plain SMS text.
                                var entryHtml = System.Windows.Markup.XamlReader
                                    .Parse(HtmlToXamlConverter.ConvertHtmlToXaml(entry.EmailBody, true))
                                    as FlowDocument;
                                string entryText = new TextRange(entryHtml?.ContentStart, entryHtml?.ContentEnd).Text;
                                Log?.Trace($" [{dbName}] Sending SMS. To: {entry.SendTo} (EM_EmailQueue.ID={locEntry.ID})");
                                var result = swifter.Send(smsSettings.AccountKey, entry.SendTo, entryText);
                                // A rejected message stores the service's error text; a queued one
                                // stores the returned message ID.
                                locEntry.ProcessingError = result.QueuedSuccessfully ? null : result.ErrorMessage;
                                if (result.QueuedSuccessfully)
                                {
                                    sentCount++;
                                    locEntry.MessageIdSms = result.MessageID;
                                }
                                // Cleared after any call that returned without throwing, even when
                                // the service did not queue the message.
                                if (!string.IsNullOrEmpty(DbLastErrors[dbName][entry.EnumDeliveryType]))
                                {
                                    DbLastErrors[dbName][entry.EnumDeliveryType] = string.Empty;
                                }
                            }
                            else
                            {
                                locEntry.ProcessingError = "SMS settings are not configured";
                            }
                        }
                        catch (Exception ex)
                        {
                            string err = ex.Message;
                            if (DbLastErrors[dbName][entry.EnumDeliveryType] != err)
                            {
                                DbLastErrors[dbName][entry.EnumDeliveryType] = err;
                                BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.ProcessException);
                                Log?.Error($"{dbName}: Failed to send {entry.EnumDeliveryType} exception:{Environment.NewLine}", ex);
                            }
                            locEntry.ProcessingError = ex.Message;
                        }
                        locEntry.ProcessedOn = DateTime.Now;
                        dbContext.SaveChanges();
                    }

                    // Unlike the email path, any attempt clears the general database error, even
                    // one that failed.
                    if (tryCount > 0 || skippedCount > 0)
                    {
                        if (!string.IsNullOrEmpty(DbErrors[dbName]) && tryCount > 0)
                        {
                            DbErrors[dbName] = string.Empty;
                        }
                        EmailQueueHelper.UpdateCompletionProgress(dbContext);
                        Notify(dbName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Recorded per database and logged once per distinct message; entity validation
                // failures also log the detailed EF message.
                string err = ex.Message;
                if (DbErrors[dbName] != err)
                {
                    DbErrors[dbName] = err;
                    BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.ProcessException);
                    Log?.Error($"MailingAgent-SMS[{dbName}] exception:{Environment.NewLine}", ex);
                    if (ex is System.Data.Entity.Validation.DbEntityValidationException)
                    {
                        Log?.Error($"MailingAgent-SMS[{dbName}] details:{Environment.NewLine}", ex.ExtendedEfMessage());
                    }
                }
            }

            return sentCount;
        }

        /// <summary>
        /// AppointmentCheck, where an entry whose appointment data can't be read (e.g. a missing
        /// app_date) is stamped with the error and counts as closed, so the other entries still go out.
        /// </summary>
        private static int CheckAppointmentOrStampError(UniversalCPR dbContext, EM_EmailQueue entry, EM_EmailQueue locEntry)
        {
            try
            {
                return AppointmentCheck(dbContext, entry, locEntry);
            }
            catch (Exception ex)
            {
                // The row is closed with the exception text and saved, and returning 1 makes both
                // senders skip and count it.
                locEntry.ProcessingError = ex.Message;
                locEntry.ProcessedOn = DateTime.Now;
                dbContext.SaveChanges();
                return 1;
            }
        }

        /// <summary>
        /// Returns 0 to let the row be sent, or 1 after deleting or closing it. Only Appointment
        /// Reminder and New Appointment rows are checked. A row with RefID needs a booking for that
        /// id and client: canceled or missing means deleted, and starting within 10 minutes means
        /// closed. A null app_date or app_start_time makes .Value throw, which the wrapper stamps
        /// on the row.
        /// </summary>
        private static int AppointmentCheck(UniversalCPR dbContext, EM_EmailQueue entry, EM_EmailQueue locEntry)
        {
            if (entry.EventType != "Appointment Reminder" && entry.EventType != "New Appointment")
            {
                return 0;
            }

            var now = DateTime.Now;
            if (entry.RefID != null)
            {
                var sb = dbContext.Schedule_Book.FirstOrDefault(b => b.book_id == entry.RefID && b.client_id == entry.ClientID);
                if (sb != null)
                {
                    if (sb.status == (int)AptStatus.Canceled)
                    {
                        dbContext.EM_EmailQueue.Remove(locEntry);
                        dbContext.SaveChanges();
                        return 1;
                    }

                    // For example, an appointment at 14:00 checked at 13:55 gives 14:00 < 14:05,
                    // so the row is closed as "TTL Limit exceeded" instead of being sent.
                    if (sb.app_date.Value.Add(sb.app_start_time.Value.TimeOfDay) < now.AddMinutes(10))
                    {
                        locEntry.ProcessingError = "TTL Limit exceeded";
                        locEntry.ProcessedOn = DateTime.Now;
                        dbContext.SaveChanges();
                        return 1;
                    }
                }
                else
                {
                    dbContext.EM_EmailQueue.Remove(locEntry);
                    dbContext.SaveChanges();
                    return 1;
                }
            }
            else if (entry.EventType == "Appointment Reminder" && !string.IsNullOrEmpty(entry.AppIds))
            {
                // Multi-appointment reminders are deleted only when none of the listed bookings
                // exist for the client or all are canceled, which is looser than
                // RemoveAppRemainders.
                int[] ids = entry.AppIds.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                var sbs = dbContext.Schedule_Book.Where(b => ids.Any(id => id == b.book_id) && b.client_id == entry.ClientID).ToArray();
                if (!sbs.Any() || sbs.All(sb => sb.status == (int)AptStatus.Canceled))
                {
                    dbContext.EM_EmailQueue.Remove(locEntry);
                    dbContext.SaveChanges();
                    return 1;
                }

                // The row is closed only when every listed booking, canceled ones included, starts
                // within 10 minutes. If one is later, the reminder is sent.
                if (sbs.All(sb => sb.app_date.Value.Add(sb.app_start_time.Value.TimeOfDay) < now.AddMinutes(10)))
                {
                    locEntry.ProcessingError = "TTL Limit exceeded";
                    locEntry.ProcessedOn = DateTime.Now;
                    dbContext.SaveChanges();
                    return 1;
                }

            }
            else
            {
                // Reached for New Appointment rows without RefID, and for reminders with neither
                // RefID nor AppIds; such rows are deleted.
                dbContext.EM_EmailQueue.Remove(locEntry);
                dbContext.SaveChanges();
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Clears the flag, then blocks, polling every 500 ms, until the current pass finishes its
        /// entry and database loops. If Start is only sleeping, IsWorking is false and this returns
        /// at once; the loop ends when the sleep wakes.
        /// </summary>
        public void Stop()
        {
            Log?.Trace("MailingAgent stopping");
            _isRunning = false;
            while (IsWorking)
            {
                System.Threading.Thread.Sleep(500);
            }
        }

        private void Notify(string dbName)
        {
            // Each notification gets a fresh GUID id and goes to the per-database "Broadcasts-"
            // channel with an empty body.
            _notificationManager.Notify(Guid.NewGuid().ToString(), $"Broadcasts-{dbName}", string.Empty, AppId);
        }
    }
}
