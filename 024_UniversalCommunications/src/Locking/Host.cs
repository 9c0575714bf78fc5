/*
 * Runs a TCP lock server that listens on all interfaces and reads one LockCommand per connection.
 * A lock request creates an entry when the object has none, refreshes the entry when the requester
 * already owns it, and otherwise leaves it unchanged. Every lock request gets a reply naming the
 * entry's current owner, and the caller compares that reply with its own identity. An unlock
 * removes only an exact owner match and sends no reply. A timer removes entries not refreshed
 * within the lifetime interval, and every access to the list is guarded by locking on the list
 * itself.
 */
using BaseCommunications.TCP.AbstractLayer;
using BaseInfrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Timers;
using UniversalCommunications.AbstractLayer;

namespace UniversalCommunications.Locking
{
    public class Host : AbstractCommunicator, ILockingManager
    {
        readonly string _errorPrefix;

        readonly int _port;

        readonly int _lockingLifetimeInterval;

        /// <summary>
        /// Fires every checkInterval ms to remove expired entries. The same interval also sets the
        /// listener's wait before restarting after a failure.
        /// </summary>
        readonly Timer _checkTimer;

        /// <summary>
        /// One entry per ObjectId; the lock branch searches by ObjectId alone before adding.
        /// </summary>
        readonly List<LockingItem> _lockingItems = new List<LockingItem>();

        public Host(int port, int checkInterval, int lockingLifetimeInterval)
        {
            _port = port;
            _lockingLifetimeInterval = lockingLifetimeInterval;
            _errorPrefix = $@"Locking Host Port={_port}:{Environment.NewLine}";

            _checkTimer = new Timer(checkInterval);
            _checkTimer.Elapsed += CheckTimer_Elapsed;
        }

        void CheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_lockingItems)
            {
                // An entry last refreshed at time t with a 10000 ms lifetime is removed at the
                // first tick whose SignalTime is later than t + 10 s.
                var expiredItems = _lockingItems.Where(item => item.LastLockingTime.AddMilliseconds(_lockingLifetimeInterval) < e.SignalTime).ToList();
                foreach (var expiredItem in expiredItems)
                {
                    _lockingItems.Remove(expiredItem);
                }
            }
        }

        public void Start()
        {
            // Not awaited: the listener loop runs on its own task and Start returns immediately.
            StartTcpListener();
            _checkTimer.Start();
        }

        public void Stop()
        {
            // Sends a stop command to this host's own port; that is what releases the blocking
            // AcceptTcpClient loop.
            StopTcpListener();
            _checkTimer.Stop();
            lock (_lockingItems)
            {
                // Stopping drops every held lock, so lockers must lock again after a restart.
                _lockingItems.Clear();
            }
        }

        async Task StartTcpListener()
        {
            var task = new Task(() =>
            {
                TcpListener tcpListener = null;
                try
                {
                    tcpListener = new TcpListener(IPAddress.Any, _port);
                    tcpListener.Start();
                    while (true)
                    {
                        // Each connection carries exactly one command; the using blocks close it
                        // after the optional reply.
                        using (var tcpClient = tcpListener.AcceptTcpClient())
                        using (var channelStream = tcpClient.GetStream())
                        {
                            try
                            {
                                var command = CommandFromChannel<LockCommand>(channelStream);
                                if (command == null)
                                {
                                    // A null command is skipped without a reply, and the
                                    // connection is still disposed.
                                    continue;
                                }

                                // Finish the host
                                if (command.IsStopHost)
                                {
                                    // Checked before Action, so the placeholder fields of the stop
                                    // command are never treated as a lock request.
                                    tcpListener.Stop();
                                    return;
                                }

                                switch (command.Action)
                                {
                                    case LockCommand.Actions.@lock:
                                        LockResponseCommand responseCommand;
                                        lock (_lockingItems)
                                        {
                                        var lockingItem = _lockingItems.FirstOrDefault(item => item.ObjectId == command.ObjectId);
                                        if (lockingItem == null)
                                        {
                                            lockingItem = new LockingItem(command.LockerId, command.ObjectId,
                                                command.ClientMachineName, command.UserName, command.AppId)
                                            { LastLockingTime = DateTime.Now };
                                            _lockingItems.Add(lockingItem);
                                        }
                                        else if (lockingItem.LockerId == command.LockerId && lockingItem.MachineName == command.ClientMachineName
                                            && lockingItem.UserName == command.UserName && lockingItem.AppId == command.AppId)
                                        {
                                            lockingItem.LastLockingTime = DateTime.Now;
                                        }

                                        responseCommand = new LockResponseCommand(lockingItem.LockerId, lockingItem.ObjectId,
                                            lockingItem.MachineName, lockingItem.UserName, lockingItem.AppId);
                                        }
                                        // Written after the list lock is released, so a slow
                                        // client does not block the expiry timer.
                                        CommandToChannel(responseCommand, channelStream);
                                        break;

                                    case LockCommand.Actions.unlock:
                                        lock (_lockingItems)
                                        {
                                        // All five identity fields must match, so an unlock from a
                                        // different owner removes nothing.
                                        var item = _lockingItems.FirstOrDefault(i => i.LockerId == command.LockerId && i.ObjectId == command.ObjectId
                                            && i.MachineName == command.ClientMachineName && i.UserName == command.UserName && i.AppId == command.AppId);
                                        if (item != null)
                                        {
                                            _lockingItems.Remove(item);
                                        }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log?.WriteToLog(ex, _errorPrefix);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On a listener failure, the old listener is stopped and the host waits one
                    // check interval. It then starts a new listener task, which is not awaited,
                    // and logs the error.
                    tcpListener?.Stop();
                    System.Threading.Thread.Sleep((int)_checkTimer.Interval);
                    StartTcpListener();
                    Log?.WriteToLog(ex, _errorPrefix);
                }
            });
            task.Start();
            await task;
        }

        async Task StopTcpListener()
        {
            // Connecting to this machine's own port wakes the blocked AcceptTcpClient. The empty
            // fields and the unlock action are irrelevant because the host checks IsStopHost
            // first.
            var task = new Task(() =>
            {
                // Create stop command
                var stopCommand = new LockCommand(string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty, LockCommand.Actions.unlock);
                stopCommand.MarkAsStopHostCommand();
                SendCommandToTcpChannel(stopCommand, Environment.MachineName, _port, timeout: 0);
            });
            task.Start();
            await task;
        }
    }
}
