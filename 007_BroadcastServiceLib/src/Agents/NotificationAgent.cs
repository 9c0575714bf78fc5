/*
 * Seeds each database with the TelemedicineInvitation notification for Email and SMS delivery,
 * then repeatedly processes notifications for all databases in parallel. The constructor seeds
 * only database names not yet present in a static last-error dictionary, which every instance
 * shares, so seeding happens once per name per process. ProcessNewEvents starts one task per
 * database that runs NotificationService.LoadNotifications, and waits for them all. The same
 * dictionary decides whether a failure is reported: only when its message differs from the one
 * stored for that database. After each database's attempt, the service process timestamp is set.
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
    public class NotificationAgent
    {
        private static readonly Logger Log = BroadcastServiceAgent.Log;
        private static readonly object LocErrors = new object();
        /// <summary>
        /// Static, unlike the lock-free per-instance fields, so error state and the "already
        /// seeded" check outlive any single agent.
        /// </summary>
        private static readonly Dictionary<string, string> _dbLastErrors = new Dictionary<string, string>();
        private Dictionary<string, string> DbLastErrors
        {
            get { lock (LocErrors) { return _dbLastErrors; } }
        }

        private readonly string _serverName;
        private readonly string[] _dbList;

        public NotificationAgent(string serverName, string[] dbList)
        {
            _serverName = serverName;
            _dbList = dbList;

            foreach (var d in _dbList)
            {
                bool added;
                lock (LocErrors)
                {
                    // Check-and-add happens under one lock, so two agents built at once cannot
                    // both seed the same database.
                    added = !DbLastErrors.ContainsKey(d);
                    if (added)
                        DbLastErrors.Add(d, string.Empty);
                }
                // The key was already added above, so if seeding below throws, later instances
                // will not retry it for this database name.
                if (added)
                {
                    try
                    {
                        using (var db = UniversalCPR.Open(_serverName, d))
                        {
                            // First throws when the type is absent from NotificationTypes; the
                            // catch below logs that and seeding for this database stops.
                            var ntTelemedicine =
                                NotificationHelper.NotificationTypes.First(n => n.Type == "TelemedicineInvitation");

                            // An existing Email notification is kept; only its body is replaced
                            // when it differs from the default, and Created is reset then.
                            var existNt = db.EM_Notification.FirstOrDefault(n => n.Type == ntTelemedicine.Type && n.DeliveryType == "Email");
                            if (existNt == null)
                            {
                                db.EM_Notification.Add(new EM_Notification
                                {
                                    Created = DateTime.Now,
                                    CreatedBy = "system",
                                    Type = ntTelemedicine.Type,
                                    DeliveryType = "Email",
                                    Status = 1,
                                    Description = ntTelemedicine.Description,
                                    EmailSubjectPlainText = ntTelemedicine.DefSubject,
                                    EmailBodyHtml = ntTelemedicine.DefEmailBody,
                                    Params = ntTelemedicine.EditParams.ToString(),
                                    LastEnabledDate = DateTime.Now
                                });

                                db.SaveChanges();
                            }
                            else
                            {
                                var newValue = ntTelemedicine.DefEmailBody;
                                if (existNt.EmailBodyHtml != newValue)
                                {
                                    existNt.EmailBodyHtml = newValue;
                                    existNt.Created = DateTime.Now;
                                    db.SaveChanges();
                                }
                            }

                            // Same lookup for SMS delivery. The SMS text is stored in the
                            // EmailBodyHtml column both on insert and when it is updated.
                            existNt = db.EM_Notification.FirstOrDefault(n => n.Type == ntTelemedicine.Type && n.DeliveryType == "SMS");
                            if (existNt == null)
                            {
                                db.EM_Notification.Add(new EM_Notification
                                {
                                    Created = DateTime.Now,
                                    CreatedBy = "system",
                                    Type = ntTelemedicine.Type,
                                    DeliveryType = "SMS",
                                    Status = 1,
                                    Description = ntTelemedicine.Description,
                                    EmailBodyHtml = ntTelemedicine.DefSmsBody,
                                    Params = ntTelemedicine.EditParams.ToString(),
                                    LastEnabledDate = DateTime.Now
                                });

                                db.SaveChanges();
                            }
                            else
                            {
                                var newValue = ntTelemedicine.DefSmsBody;
                                if (existNt.EmailBodyHtml != newValue)
                                {
                                    existNt.EmailBodyHtml = newValue;
                                    existNt.Created = DateTime.Now;
                                    db.SaveChanges();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Seeding errors are only logged; they are not registered with the service
                        // process and do not stop construction.
                        Log?.Error("check & create notifications", ex);
                    }
                }
            }

            Log?.Trace("NotificationAgent created");
        }

        public void ProcessNewEvents()
        {
            var tasks = new List<Task>();
            foreach (var dbName in _dbList)
            {
                // Stops scheduling further databases once the service is no longer running; tasks
                // already started are still awaited.
                if (!BroadcastServiceAgent.IsRunning)
                    break;

                tasks.Add(Task.Run(() =>
                {
                    // A fresh NotificationService is created for each database on each pass.
                    var proc = new NotificationService(_serverName, dbName);
                    try
                    {
                        proc.LoadNotifications();
                        // A success clears any stored error, so the same error recurring later is
                        // reported again. Every name in _dbList was added by the constructor, so
                        // the indexer cannot miss.
                        lock (LocErrors)
                        {
                            if (!string.IsNullOrEmpty(DbLastErrors[dbName]))
                            {
                                DbLastErrors[dbName] = string.Empty;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        var error = ex.Message;
                        bool changed;
                        lock (LocErrors)
                        {
                            // The comparison and update share one lock; registering and logging
                            // then happen outside it, and only when the message changed.
                            changed = DbLastErrors[dbName] != error;
                            if (changed)
                                DbLastErrors[dbName] = error;
                        }
                        if (changed)
                        {
                            BroadcastServiceAgent.ServiceProcess.RegisterException(ex, ServiceCommand.Actions.Restart);
                            Log?.Error("NotificationAgent[" + dbName + "] exception:" + Environment.NewLine, ex);
                        }
                    }

                    // Runs after every database's attempt, whether it succeeded or failed.
                    BroadcastServiceAgent.ServiceProcess.SetTimestamp(DateTime.Now);
                }));
            }

            Task.WaitAll(tasks.ToArray());
        }

    }
}
