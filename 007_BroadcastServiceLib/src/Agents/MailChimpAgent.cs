/*
 * Runs one MailChimp sync pass for every configured database, each in its own task, and blocks
 * until all of them finish. For each database it reads the first MailChimp settings row and checks
 * the API key. If the sync interval has passed, it builds a queue through EmailQueueHelper, pushes
 * it with MailChimpService, writes per-item and invalid-recipient results back, and stamps the
 * settings with the time and outcome. Two per-database dictionaries on the instance persist
 * between passes: the last reported error message, so each distinct failure is reported once, and
 * a failed-attempt counter that picks the flag used when building the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BroadcastServiceLib.POCO;
using NLog;
using Veldenia.Models;
using UniversalInfrastructure.Communication;

namespace BroadcastServiceLib.Agents
{
    public class MailChimpAgent
    {
        private static readonly Logger Log = BroadcastServiceAgent.Log;
        /// <summary>
        /// The lock object is static, so every MailChimpAgent shares it, even though the
        /// dictionaries below belong to a single instance.
        /// </summary>
        private static readonly object LocErrors = new object();
        private readonly Dictionary<string, string> _dbLastErrors = new Dictionary<string, string>();
        /// <summary>
        /// Counts consecutive failed SyncMailChimpQueue calls per database; it is reset to 0 on
        /// success and wraps back to 0 on the 20th failure.
        /// </summary>
        private readonly Dictionary<string, int> _dbAttempts = new Dictionary<string, int>();
        private Dictionary<string, string> DbLastErrors
        {
            get { lock (LocErrors) { return _dbLastErrors; } }
        }

        private readonly string _serverName;
        private readonly string[] _dbList;

        public MailChimpAgent(string serverName, string[] dbList)
        {
            _serverName = serverName;
            // Duplicates are dropped so the Add calls below cannot throw on a repeated key, and
            // each database gets exactly one task per pass.
            _dbList = dbList.Distinct().ToArray();

            foreach (var d in _dbList)
            {
                DbLastErrors.Add(d, string.Empty);
                _dbAttempts.Add(d, 0);
            }

            Log?.Trace("MailChimpAgent created");
        }

        public void SyncAll()
        {
            var tasks = new List<Task>();
            foreach (var dbName in _dbList)
            {
                // Once the service reports it is not running, no further databases are scheduled;
                // tasks already started still run and are awaited below.
                if (!BroadcastServiceAgent.IsRunning)
                    break;

                tasks.Add(Task.Run(() =>
                {
                    try
                    {
                        using (var db = UniversalCPR.Open(_serverName, dbName))
                        {
                            var settings = db.EM_SettingsMailChimp.FirstOrDefault();

                            // A missing row, Status 0, or an empty key or list id skips the
                            // database silently, without touching LastSyncDate.
                            if (settings == null || settings.Status == 0 || string.IsNullOrEmpty(settings.ApiKey) || string.IsNullOrEmpty(settings.ListId)) { return; }

                            var lib = new MailChimpService(null);
                            var checkResult = lib.CheckApiKey(settings.ApiKey);

                            if (!checkResult.IsSuccess)
                            {
                                Log?.Trace($"Mailchimp[{dbName}]. Bad CheckApiKey...");

                                // Only an unauthorized key disables the integration; Status 0
                                // makes the guard above skip it on later passes. Other check
                                // failures just record the message and are retried next pass.
                                if (checkResult.Unauthorized)
                                {
                                    settings.Status = 0;
                                    Log?.Trace($"MailChimp[{dbName}] status was reseted: Bad CheckApiKey.");
                                }

                                settings.LastSyncDate = DateTime.Now;
                                settings.LastSyncMessage = "Bad CheckApiKey";
                                db.SaveChanges();
                                return;
                            }

                            // SyncFrequency is in hours and defaults to 24. Example: a last sync
                            // 10 hours ago with SyncFrequency null gives 10 < 24, so the pass
                            // returns. The key check runs before this gate, so a failed check's
                            // LastSyncDate also holds back the next real sync.
                            if (settings.LastSyncDate != null && (DateTime.Now - settings.LastSyncDate.Value).TotalHours < (settings.SyncFrequency ?? 24))
                                return;

                            // The flag is true only when the attempt counter is 0, which happens
                            // on the first run, after a success, or after 20 straight failures
                            // wrap the counter.
                            var queueReport = EmailQueueHelper.CreateMailChimpQueue(db, _dbAttempts[dbName] == 0).ToArray();

                            Log?.Trace($"CreateMailChimpQueue[{dbName}]: {queueReport.Length} items");

                            var strResult = "No items!";

                            if (queueReport.Any())
                            {
                                var invalidEmailRecipients = new Dictionary<string, string>();
                                var queueItemResultList = new List<Model.MailChimpSyncItem>();

                                try
                                {
                                    Log?.Trace($"SyncMailChimpQueue[{dbName}]");

                                    strResult = lib.SyncMailChimpQueue(settings, queueReport, ref queueItemResultList, ref invalidEmailRecipients);

                                    _dbAttempts[dbName] = 0;
                                    DbLastErrors[dbName] = string.Empty;
                                }
                                catch (Exception)
                                {
                                    // Example: 19 failures leave the counter at 19, so queues are
                                    // built with false. The 20th failure sets it to 0, so the next
                                    // pass builds with true.
                                    _dbAttempts[dbName]++;
                                    if (_dbAttempts[dbName] == 20)
                                    {
                                        _dbAttempts[dbName] = 0;
                                    }
                                    throw;
                                }
                                finally
                                {
                                    // This runs on success and on failure, so any item and
                                    // invalid-address results the service filled before throwing
                                    // are still written back.
                                    foreach (var result in queueItemResultList)
                                    {
                                        EmailQueueHelper.UpdateMailChimpQueueItem(db, result);
                                    }

                                    foreach (var recipient in invalidEmailRecipients.Keys)
                                    {
                                        EmailQueueHelper.UpdateMailChimpInvalidItem(db, recipient, invalidEmailRecipients[recipient]);
                                    }
                                }
                            }

                            // Reached with "No items!" when the queue is empty. After a rethrown
                            // failure this step is skipped, so LastSyncDate is unchanged and the
                            // interval gate does not delay the next try.
                            settings.LastSyncDate = DateTime.Now;
                            settings.LastSyncMessage = strResult;
                            EmailQueueHelper.SaveSettings(db, settings);
                        }
                    }
                    catch (Exception ex)
                    {
                        var error = ex.Message;
                        // A message is registered with the service process and logged only when it
                        // differs from the last one stored for this database. Repeats of the same
                        // error stay silent until a success clears the entry.
                        if (DbLastErrors[dbName] != error)
                        {
                            DbLastErrors[dbName] = error;
                            BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.Restart);
                            Log?.Error("MailChimpAgent[" + dbName + "] exception:" + Environment.NewLine, ex);
                        }
                    }
                }));
            }

            Task.WaitAll(tasks.ToArray());
        }
    }
}
