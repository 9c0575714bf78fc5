/*
 * Scans one database's enabled notifications type by type and hands each to its type's queueing
 * logic, marking events as processed as it goes. The constructor seeds a static per-database error
 * table with one entry per type and channel, such as "X_Email" and "X_SMS". LoadNotifications uses
 * that table so a failure that repeats with the same message for the same type and channel is
 * registered and logged only once. An entry is cleared after a pass over its type ends with no
 * failure on that channel. Each public method opens and disposes its own UniversalCPR model.
 */
using BroadcastServiceLib.Agents;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using Veldenia.Models;
using BroadcastServiceLib.POCO.Notifications;


namespace BroadcastServiceLib.POCO
{
    public class NotificationService
    {
        #region Declaration
        private static readonly Logger _logger = BroadcastServiceAgent.Log;
        private static readonly object _locErrors = new object();
        /// <summary>
        /// Static, so every instance created for the same database name shares one inner table of
        /// last error messages.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _dbLastErrors = new Dictionary<string, Dictionary<string, string>>();
        private static Dictionary<string, Dictionary<string, string>> DbLastErrors { get { lock (_locErrors) { return _dbLastErrors; } } }
        private readonly string _serverName;
        private readonly string _dbName;
        #endregion

        public NotificationService(string serverName, string dbName)
        {
            _serverName = serverName;
            _dbName = dbName;

            // Add throws if two notification types share a Type value, since the same key would be
            // added twice.
            var keys = NotificationHelper.NotificationTypes
                .Select(t => t.Type)
                .ToArray();
            var dbErrors = new Dictionary<string, string>();
            foreach (var key in keys)
            {
                dbErrors.Add(key + "_Email", string.Empty);
                dbErrors.Add(key + "_SMS", string.Empty);
            }

            // Only the first instance for a database name stores its table; later instances reuse
            // the existing one and discard the one just built.
            if (!DbLastErrors.ContainsKey(dbName))
            {
                DbLastErrors.Add(dbName, dbErrors);
            }
        }

        #region Call notification
        public void LoadNotifications()
        {
            using (var model = UniversalCPR.Open(_serverName, _dbName))
            {
                #region Check subscription expiration!
                // An inactive database aborts the whole run before any notification is read, with
                // the exception reaching the caller.
                if (!model.IsDatabaseActive())
                {
                    throw new Exception($"NotificationService[{_dbName}]: Your subscription is expired!");
                }
                #endregion

                // Only status 1 with a LastEnabledDate set is loaded; ToList materialises it so
                // the grouping below runs in memory.
                var allNotifications = model.EM_Notification
                    .Where(notification => notification.Status == 1 && notification.LastEnabledDate != null)
                    .ToList();

                // Keeps only types that have at least one loaded notification, in
                // NotificationHelper's order.
                var notificationTypes = NotificationHelper
                    .NotificationTypes
                    .Where(t => allNotifications.Any(item => item.Type == t.Type))
                    .ToList();

                _logger?.Trace($"  {nameof(NotificationService)}({_serverName}, {_dbName}): {notificationTypes.Count} types");

                #region For each notification type...
                foreach (var type in notificationTypes)
                {
                    // Returning here leaves the method entirely and disposes the model, and it
                    // skips the error-table reset for the remaining types.
                    if (!BroadcastServiceAgent.IsRunning) { return; }
                    BroadcastServiceAgent.ServiceProcess.SetTimestamp(DateTime.Now);

                    // These flags record whether any notification of the current type failed on
                    // each channel during this pass.
                    var hasEmailYield = false;
                    var hasSMSYield = false;

                    foreach (var notification in allNotifications
                        .Where(not => not.Type == type.Type)
                        .ToList())
                    {
                        // Break only leaves the inner loop, so the error reset below still runs
                        // for the current type.
                        if (!BroadcastServiceAgent.IsRunning) { break; }

                        try
                        {
                            var events = new List<EM_Events>();

                            #region market events type
                            if (type is IEventNotification eventType)
                            {
                                // The processed check runs per delivery type, in memory, after the
                                // query result is materialised.
                                var allEvents = model.EM_Events
                                    .Where(item => (item.EventType == eventType.EventType) && (item.Module.ToUpper() == "CALENDAR"))
                                    .ToList()
                                    .Where(item => !item.GetProcessed(notification.EnumDeliveryType));

                                foreach (EM_Events evt in allEvents)
                                {
                                    var dtEvent = evt.EventDateTime;
                                    DateTime? lastEnabledDate = notification.LastEnabledDate;
                                    // Events at or after the enable time are queued, and older
                                    // ones are marked processed so later runs skip them; with
                                    // LastEnabledDate 10:00, an event at 09:30 is marked and one
                                    // at 10:00 is queued.
                                    if ((lastEnabledDate != null) && (dtEvent >= lastEnabledDate))
                                    {
                                        events.Add(evt);
                                    }
                                    else
                                    {
                                        evt.SetProcessed(true, notification.EnumDeliveryType);
                                    }
                                }

                                // Saving here keeps the processed flags even if the queueing call
                                // below throws.
                                model.SaveChanges();

                                if (events.Any())
                                {
                                    _logger?.Trace($" [{_dbName}] Notification '{notification.Type}|{notification.DeliveryType}|{notification.Description}' - call ({events.Count} events)");

                                    eventType.AddToEmailQueue(_serverName, _dbName, notification, events);
                                    model.SaveChanges();
                                }

                            }
                            #endregion

                            #region online booking events type
                            else if (type is INewOnlineBookingEventNotification eventOnlineBookingType)
                            {
                                // Unlike the calendar branch, Module is compared to "Online" as
                                // stored, without upper-casing.
                                var allEvents = model.EM_Events
                                    .Where(item =>
                                        (item.Module == "Online") && (item.EventType == eventOnlineBookingType.EventType))
                                    .ToList()
                                    .Where(item => !item.GetProcessed(notification.EnumDeliveryType));

                                foreach (EM_Events evt in allEvents)
                                {
                                    var dtEvent = evt.EventDateTime;
                                    DateTime? lastEnabledDate = notification.LastEnabledDate;
                                    if ((lastEnabledDate != null) && (dtEvent >= lastEnabledDate))
                                    {
                                        events.Add(evt);
                                    }
                                    else
                                    {
                                        evt.SetProcessed(true, notification.EnumDeliveryType);
                                    }
                                }

                                model.SaveChanges();

                                if (events.Any())
                                {
                                    eventOnlineBookingType.AddToEmailQueue(_serverName, _dbName, notification, events);
                                    model.SaveChanges();
                                }

                            }
                            #endregion

                            #region other types
                            else
                            {
                                // Types that match neither event interface are queued from the
                                // notification alone, with no event list.
                                type.AddToEmailQueue(_serverName, _dbName, notification);
                            }
                            #endregion
                        }
                        catch (Exception e)
                        {
                            // Any delivery type other than Email is counted as SMS.
                            if (notification.EnumDeliveryType == DeliveryType.Email)
                            { hasEmailYield = true; }
                            else { hasSMSYield = true; }

                            var errMessage = e.Message;
                            // Key example: type "X" with delivery type Email gives "X_Email"; only
                            // a message that differs from the one stored there is registered and
                            // logged.
                            if (DbLastErrors[_dbName][type.Type + "_" + notification.DeliveryType] !=
                                errMessage)
                            {
                                DbLastErrors[_dbName][type.Type + "_" + notification.DeliveryType] =
                                    errMessage;
                                BroadcastServiceAgent.ServiceProcess.RegisterException(e);
                                _logger?.Error($"NotificationAgent[{_dbName}] exception:{Environment.NewLine}", e);
                            }
                        }
                        finally
                        {
                            // Refreshes the timestamp after every notification, whether it
                            // succeeded or failed.
                            BroadcastServiceAgent.ServiceProcess.SetTimestamp(DateTime.Now);
                        }
                    }

                    // Clearing the stored message means the same error occurring again later is
                    // reported anew.
                    if (!hasEmailYield && !string.IsNullOrEmpty(DbLastErrors[_dbName][type.Type + "_Email"]))
                    { DbLastErrors[_dbName][type.Type + "_Email"] = string.Empty; }

                    if (!hasSMSYield && !string.IsNullOrEmpty(DbLastErrors[_dbName][type.Type + "_SMS"]))
                    { DbLastErrors[_dbName][type.Type + "_SMS"] = string.Empty; }
                }
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Marks one event processed for the given channel in a separate model; an unknown id
        /// returns quietly, and any exception is logged rather than rethrown.
        /// </summary>
        public void MarkEventAsProcessed(int eventId, DeliveryType deliveryType)
        {
            try
            {
                using (var model = Veldenia.Models.UniversalCPR.Open(_serverName, _dbName))
                {
                    var evt = model.EM_Events.FirstOrDefault(item => item.ID == eventId);
                    if (evt == null) return;

                    evt.SetProcessed(true, deliveryType);
                    model.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                _logger?.Error($"MarkEventAsProcessed error: {ex.ExtendedEfMessage()}");
            }
        }
    }
}
