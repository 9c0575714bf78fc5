/*
 * Runs the broadcast service's main loop, with state in static fields shared by Start, Stop and
 * the loop. Start waits until a server has been assigned. StartAgents then calls
 * Mailer.CheckPostMarkOnReset for each database, starts a MailingAgent on its own thread and waits
 * 30 seconds. After that it repeats rounds of notification processing, broadcast sending and
 * MailChimp syncing, sleeping between rounds, until stopped or deactivated. Stop clears the
 * running flag and blocks until the loop's cleanup has released the mailing thread.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Data.SqlClient;
using System.IO.Compression;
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
    public static class BroadcastServiceAgent
    {
        public static readonly Logger Log = LogManager.GetLogger("Broadcast");
        public static readonly LocalConfiguration LocConfiguration = new LocalConfiguration();
        private static Thread _mailAgentThread;
        private static MailingAgent _mailingAgent;

        public static IServiceProcess ServiceProcess { get; } =
            AbstractServiceProcess.GetInstance("eBroadcast");

        private static PelterelLocalMachine PelterelLocalMachine { get; set; }
        /// <summary>
        /// Read by BroadcastAgent through IsRunning to stop between databases and between
        /// broadcasts.
        /// </summary>
        private static bool _isRunning;
        private static NotificationAgent _notifications;
        public static bool IsRunning => _isRunning;

        public static void SetPelterelLocalMachine(PelterelLocalMachine pelterelLocalMachine) =>
            PelterelLocalMachine = pelterelLocalMachine;
        
        [STAThread]
        public static void Start()
        {
            // Blocks until a server has been assigned through SetPelterelLocalMachine, polling
            // once a second, and gives up if the service is deactivated while waiting.
            while (PelterelLocalMachine.ServerPresent == null && ServiceProcess.IsActive)
                ServiceProcess.SleepWithTimestamp(1000, 0);

            // Agents start only if the service was not deactivated while waiting for a server.
            if (ServiceProcess.IsActive)
                StartAgents();
        }

        private static void StartAgents()
        {
            // A second call while the loop is running returns at once.
            if (_isRunning) return;
            _isRunning = true;

            // Aggregate without a seed needs DatabaseList to hold at least one name.
            Log?.Debug("BroadcastServiceAgent starting agents\r\n\tfor {0} - {1}",
                PelterelLocalMachine.ServerPresent.ServerName,
                PelterelLocalMachine.ServerPresent.DatabaseList.Aggregate((x, y) => x + ", " + y));

            foreach (var db in PelterelLocalMachine.ServerPresent.DatabaseList)
                Mailer.CheckPostMarkOnReset(PelterelLocalMachine.ServerPresent.ServerName, db);

            // The mailing agent and its thread are created once per run; ClearOnStopping nulls
            // them, so a later run creates new ones.
            if (_mailingAgent == null)
            {
                _mailingAgent = new MailingAgent(PelterelLocalMachine.ServerPresent.ServerName,
                    PelterelLocalMachine.ServerPresent.DatabaseList, ServiceProcess);
                _mailAgentThread = new Thread(_mailingAgent.Start);
                _mailAgentThread.Start();
            }

            ServiceProcess.SetTimestamp(DateTime.Now);

            BroadcastAgent broadcastAgent = null;
            MailChimpAgent mailChimpAgent = null;
            // A 30-second delay before the first round.
            ServiceProcess.SleepWithTimestamp(30000, 1000);

            // If the service was deactivated during the delay, the loop is skipped and cleanup
            // runs straight away.
            _isRunning = _isRunning && ServiceProcess.IsActive;

            while (_isRunning)
            {
                // The period is reread every round, so a configuration change applies to the next
                // round. Zero or less skips all three steps and sleeps 60 seconds; for example,
                // 120 sleeps 120000 ms.
                var period = LocConfiguration.NotificationAgentPeriodInSec;
                if (period > 0)
                {
                    try
                    {
                        // Agents are created lazily on the first round that runs and reused
                        // afterwards.
                        if (_notifications == null)
                            _notifications = new NotificationAgent(PelterelLocalMachine.ServerPresent.ServerName,
                                PelterelLocalMachine.ServerPresent.DatabaseList);
                        _notifications.ProcessNewEvents();
                        ServiceProcess.SetTimestamp(DateTime.Now);

                        // Checks between the steps let Stop skip the rest of a round.
                        if (!_isRunning) break;
                        if (broadcastAgent == null)
                            broadcastAgent = new BroadcastAgent(PelterelLocalMachine.ServerPresent.ServerName,
                                PelterelLocalMachine.ServerPresent.DatabaseList, ServiceProcess.ServiceManager);
                        broadcastAgent.SendAll();
                        ServiceProcess.SetTimestamp(DateTime.Now);

                        if (!_isRunning) break;
                        if (mailChimpAgent == null)
                            mailChimpAgent = new MailChimpAgent(PelterelLocalMachine.ServerPresent.ServerName,
                                PelterelLocalMachine.ServerPresent.DatabaseList);
                        mailChimpAgent.SyncAll();
                    }
                    catch (Exception exc)
                    {
                        // An exception in any step abandons the rest of the round; the loop
                        // continues after the usual sleep.
                        ServiceProcess.RegisterException(exc, ServiceCommand.Actions.Execute);
                    }
                }

                if (_isRunning)
                ServiceProcess.SleepWithTimestamp(1000 * (period > 0 ? period : 60), 1000);

                // Deactivation ends the loop even while _isRunning is still true.
                if (!ServiceProcess.IsActive) break;
            }

            ClearOnStopping();

            Log?.Debug("BroadcastServiceAgent stopped");
        }

        /// <summary>
        /// Stops the mailing agent and aborts its thread. Nulling _mailAgentThread is what lets a
        /// waiting Stop return.
        /// </summary>
        private static void ClearOnStopping()
        {
            _isRunning = false;

            if (_mailingAgent != null)
            {
                _mailingAgent.Stop();
                _mailingAgent = null;
            }

            if (_mailAgentThread != null)
            {
                _mailAgentThread.Abort();
                _mailAgentThread = null;
            }
        }

        /// <summary>
        /// Does not end the loop directly; it clears the flag the loop checks and waits for the
        /// loop's cleanup.
        /// </summary>
        public static void Stop()
        {
            Log?.Trace("BroadcastServiceAgent stopping");
            _isRunning = false;
            // Polls every 500 ms until ClearOnStopping has nulled the thread; returns at once if
            // no mailing thread was started.
            while (_mailAgentThread != null)
                Thread.Sleep(500);
        }
    }
}
