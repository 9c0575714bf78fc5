/*
 * Windows service that starts a set of communication hosts, loads configured assemblies, and runs
 * configured plug-in processes created by reflection, then supervises them with a timer. OnStart
 * reads the check settings and hands the process list to a pool thread, which runs Init, starts
 * each process and then starts the timer. On each tick, every running process's checkpoint time is
 * compared with the allowed deviation, and configured thresholds decide whether it is stopped or
 * restarted. Remote clients use three transport handlers to read the serialized ServiceInfo, send
 * start/stop/restart commands or fetch logged errors. serviceInfo and _processes are shared by
 * handlers, timer ticks and start/stop tasks running on different threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using BaseCommunications.TCP.AbstractLayer;
using BaseInfrastructure.Log;
using UniversalInfrastructure;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using UniversalInfrastructure.ConfigurationModel;
using UniversalCommunications.Locking;
using UniversalCommunications.LongOperationChannel;
using UniversalCommunications.Notifications;
using UniversalCommunications.ReliableNotifications;
using UniversalCommunications.UniversalTransport;
using Process = UniversalInfrastructure.ConfigurationModel.Process;
using MailerSmtp;

namespace UniversalService
{
    public class Service : ServiceBase
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetLogger("Service");
        private static readonly NLog.Logger LogHosts = NLog.LogManager.GetLogger("Hosts");
        /// <summary>
        /// Declared as IEnumerable but always holds a List, which StartServiceProcess casts to in
        /// order to add instances; lookups are by Name and take the first match.
        /// </summary>
        private readonly IEnumerable<AbstractServiceProcess> _processes = new List<AbstractServiceProcess>();
        /// <summary>
        /// Holds one ProcessInfo per process that has been started at least once; it is serialized
        /// whole by GetServiceInfoHandler.
        /// </summary>
        private readonly ServiceInfo serviceInfo;
        private readonly DataDistributorItem[] DataDistributorItems;
        private System.Timers.Timer _queryTimer;
        private ServiceManager serviceManager;
        /// <summary>
        /// Milliseconds; used as the timer period and passed to each process's Start.
        /// </summary>
        private int _checkInterval;
        /// <summary>
        /// Milliseconds; the largest gap allowed between now and a process's last checkpoint before
        /// a tick counts a missed interval.
        /// </summary>
        private int _checkIntervalDeviation;
        private IContainer components;

        public Service()
        {
            // The handler writes a crash file into the logs folder beside the assembly.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            InitializeComponent();

            PostMarkHelper.PostMarkAccountToken = new ServerConfiguration(System.Reflection.Assembly.GetExecutingAssembly())
                .PostMarkAccountToken;

            // Must come after InitializeComponent, which is where ServiceName is assigned.
            serviceInfo = new ServiceInfo(ServiceName, new Checkpoint {CheckTime = DateTime.Now});

            DataDistributorItems = new[]
            {
                new DataDistributorItem("GetServiceInfo", GetServiceInfoHandler),
                new DataDistributorItem("SendServiceCommand", SendServiceCommandHandler),
                new DataDistributorItem("GetErrors", GetErrorsHandler)
            };

            // Adds a process-wide callback that accepts a server certificate only when there are
            // no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }

        private void Init()
        {
            // Guards against building a second ServiceManager and starting its hosts twice if Init
            // runs again.
            if (serviceManager != null)
            {
                return;
            }

            // Each host below gets its Log before Start, so the wrapper is in place from the
            // moment the host runs.
            serviceManager = new ServiceManager(ServiceName);

            ((UniversalCommunications.LongOperationChannel.Host) serviceManager.LongOperationManager).Log = new NLogWrapper(LogHosts);

            ((UniversalCommunications.LongOperationChannel.Host) serviceManager.LongOperationManager).Start();

            // The three handlers are registered before the transport host starts, so they exist
            // when it begins taking requests.
            DataDistributorItems.ToList().ForEach(item => { serviceManager.UniversalTransportManager.AddDistributorItem(item); });

            ((UniversalCommunications.UniversalTransport.Host) serviceManager.UniversalTransportManager).Log = new NLogWrapper(LogHosts);

            ((UniversalCommunications.UniversalTransport.Host) serviceManager.UniversalTransportManager).Start();

            ((UniversalCommunications.Notifications.Host) serviceManager.NotificationManager).Log = new NLogWrapper(LogHosts);

            ((UniversalCommunications.Notifications.Host) serviceManager.NotificationManager).Start();

            ((UniversalCommunications.ReliableNotifications.Host) serviceManager.ReliableNotificationManager).Log = new NLogWrapper(LogHosts);

            ((UniversalCommunications.ReliableNotifications.Host) serviceManager.ReliableNotificationManager).Start();

            ((UniversalCommunications.Locking.Host) serviceManager.LockingManager).Log = new NLogWrapper(LogHosts);

            ((UniversalCommunications.Locking.Host) serviceManager.LockingManager).Start();

            serviceManager.FileTransferHost.Start();

            // The configured assemblies are loaded only after every host has started; an empty
            // list returns early. Process types are loaded separately by path in
            // StartServiceProcess.
            var assembliesToLoad = ServerConfiguration.CurrConfig.Assemblies;
            if (!assembliesToLoad.Any())
            {
                return;
            }

            Log?.Debug("start load assemblies");
            foreach (var assembly in assembliesToLoad)
            {
                System.Reflection.Assembly.LoadFrom(assembly.Path);
            }

            Log?.Debug("end load assemblies");
        }

        protected override void OnStart(string[] args)
        {
            Log?.Debug("start OnStart");

            // Read here on the service thread, before the pool work item uses them for process
            // starts and the timer.
            _checkInterval = ServerConfiguration.CurrConfig.CheckInterval;
            _checkIntervalDeviation = ServerConfiguration.CurrConfig.CheckIntervalDeviation;

            var processes = ServerConfiguration.CurrConfig.Processes;
            // Thrown synchronously, so the service fails to start instead of running with nothing
            // to supervise.
            if (!processes.Any())
            {
                throw new Exception("The <ProcessSettings> section must be assigned in the config file");
            }

            // The heavy work runs on a pool thread so OnStart returns quickly; any failure in it
            // is logged and the service stops itself.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                try
                {
                    Init();

                    var processesToStart = (Process[]) obj;
                    Log?.Debug($"start StartServiceProcess({processesToStart.Length})");
                    foreach (var process in processesToStart)
                    {
                        // Each call only queues a start task, so processes may still be starting
                        // when the timer below begins.
                        StartServiceProcess(process);
                    }

                    Log?.Debug("end StartServiceProcess");

                    // The timer keeps firing every _checkInterval ms until it is stopped in OnStop
                    // or OnShutdown.
                    _queryTimer = new System.Timers.Timer(_checkInterval);
                    _queryTimer.Elapsed += OnQueryTimerElapsed;
                    _queryTimer.Start();
                }
                catch (Exception ex)
                {
                    Log?.Error("OnStart exception", ex);
                    Stop();
                }
            }, processes);

            Log?.Debug("end OnStart");
        }

        protected override void OnStop()
        {
            Log?.Debug("***** start OnStop");


            // The hosts are stopped first, then the timer, then every process.
            Log?.Trace(" LongOperationManager Stop()");
            ((UniversalCommunications.LongOperationChannel.Host) serviceManager.LongOperationManager).Stop();

            Log?.Trace(" Universal Transport Stop()");
            ((UniversalCommunications.UniversalTransport.Host) serviceManager.UniversalTransportManager).Stop();

            Log?.Trace(" NotificationManager Stop()");
            ((UniversalCommunications.Notifications.Host) serviceManager.NotificationManager).Stop();

            Log?.Trace(" LockingManager Stop()");
            ((UniversalCommunications.Locking.Host) serviceManager.LockingManager).Stop();

            Log?.Trace(" ReliableNotificationManager Stop()");
            ((UniversalCommunications.ReliableNotifications.Host) serviceManager.ReliableNotificationManager).Stop();

            Log?.Trace(" FileTransferHost Stop()");
            serviceManager.FileTransferHost.Stop();

            if (_queryTimer != null)
            {
                _queryTimer.Stop();
                _queryTimer.Elapsed -= OnQueryTimerElapsed;
                _queryTimer.Dispose();
            }

            Log?.Trace(" StopServiceProcess");

            // Parallel.ForEach blocks until every StopServiceProcess call has returned, so OnStop
            // ends only after all processes are stopped.
            Parallel.ForEach(serviceInfo.Processes, processInfo => { StopServiceProcess(processInfo); });

            Log?.Debug("***** end OnStop");
        }

        protected override void OnShutdown()
        {
            Log?.Debug("start OnShutdown");

            // Unlike OnStop, processes are stopped before the file transfer and other hosts.
            Parallel.ForEach(serviceInfo.Processes, processInfo => { StopServiceProcess(processInfo); });

            serviceManager.FileTransferHost.Stop();

            ((UniversalCommunications.LongOperationChannel.Host) serviceManager.LongOperationManager).Stop();
            ((UniversalCommunications.UniversalTransport.Host) serviceManager.UniversalTransportManager).Stop();
            ((UniversalCommunications.Notifications.Host) serviceManager.NotificationManager).Stop();
            ((UniversalCommunications.Locking.Host) serviceManager.LockingManager).Stop();
            ((UniversalCommunications.ReliableNotifications.Host) serviceManager.ReliableNotificationManager).Stop();

            if (_queryTimer != null)
            {
                _queryTimer.Stop();
                _queryTimer.Elapsed -= OnQueryTimerElapsed;
                _queryTimer.Dispose();
            }

            Log?.Debug("end OnShutdown");
            base.OnShutdown();
        }

        #region UniversalTransport

        private TransferResponseCommand GetServiceInfoHandler(TransferCommand command)
        {
            // Sends the whole shared state, including every ProcessInfo with its checkpoint and
            // state.
            var serviceInfoSerialized = AbstractCommunicator.ObjectToByteArray(serviceInfo);

            return new TransferResponseCommand(command.ChannelId, command.Descriptor, ChannelBehavior.transmitAndResponse,
                serviceInfoSerialized);
        }

        private TransferResponseCommand SendServiceCommandHandler(TransferCommand command)
        {
            // The as-cast yields null for any other payload type, which is reported as an
            // exception.
            var serviceCommand = AbstractCommunicator.ObjectFromByteArray(command.Data) as ServiceCommand;
            if (serviceCommand == null)
            {
                throw new Exception("Service Command is wrong");
            }

            // Commands are keyed by process name; names with no ProcessInfo are skipped.
            foreach (var processCommand in serviceCommand.ProcessCommands)
            {
                var processInfo = serviceInfo.Processes.FirstOrDefault(item => item.Name == processCommand.Key);
                if (processInfo == null)
                {
                    continue;
                }


                Task task = null;

                switch (processCommand.Value)
                {
                    case ServiceCommand.Actions.Start:
                    {
                        // Start is ignored for a process already Running.
                        if (processInfo.State != ProcessInfo.States.Running)
                        {
                            task = new Task(() => { StartServiceProcess(processInfo); });
                        }

                        break;
                    }
                    case ServiceCommand.Actions.Stop:
                    {
                        if (processInfo.State != ProcessInfo.States.Stoped)
                        {
                            task = new Task(() => { StopServiceProcess(processInfo); });
                        }
                    }
                        break;
                    case ServiceCommand.Actions.Restart:
                    {
                        // Restart is ignored for a Stoped process, so bringing one back needs a
                        // Start command.
                        if (processInfo.State != ProcessInfo.States.Stoped)
                        {
                            task = new Task(() =>
                            {
                                // Marking ToBeRestarted first makes StopServiceProcess leave the
                                // state alone instead of setting Stoped, before the delayed start.
                                processInfo.SetState(ProcessInfo.States.ToBeRestarted);
                                StopServiceProcess(processInfo);
                                Thread.Sleep(processInfo.RestartDelay);
                                StartServiceProcess(processInfo);
                            });
                        }
                    }
                        break;
                }

                // Tasks are started without waiting, so the empty response goes back before any
                // action finishes.
                task?.Start();
            }

            return new TransferResponseCommand(command.ChannelId, command.Descriptor, ChannelBehavior.transmitAndResponse, null);
        }

        private TransferResponseCommand GetErrorsHandler(TransferCommand command)
        {
            // Errors are ordered newest first before being serialized as a list.
            var errors = serviceManager.Log.GetErrors<ProcessErrorLogItem>()
                .OrderByDescending(item => item.TimeStamp);

            var errorsSerialized = AbstractCommunicator.ObjectToByteArray(errors.ToList());

            return new TransferResponseCommand(command.ChannelId, command.Descriptor, ChannelBehavior.transmitAndResponse,
                errorsSerialized);
        }

        #endregion

        #region Private

        private void StartServiceProcess(Process process)
        {
            var today = DateTime.Now;

            // Missing bounds mean no limit. For example, if EndUsing is yesterday, the check below
            // returns without creating a ProcessInfo, so the process never appears in serviceInfo.
            var start = process.StartUsing ?? DateTime.MinValue;
            var end = process.EndUsing ?? DateTime.MaxValue;

            if (today < start || today > end)
            {
                return;
            }

            var processInfo = serviceInfo.Processes.FirstOrDefault(item => item.Name == process.Name);

            // A name already known reuses the existing ProcessInfo and plug-in instance instead of
            // creating new ones.
            if (processInfo != null)
            {
                StartServiceProcess(processInfo);
                return;
            }

            processInfo = new ProcessInfo(process.Name, new Checkpoint());
            // A missing RestartDelay becomes 0 ms.
            processInfo.SetRestartDelay(process.RestartDelay.GetValueOrDefault());
            serviceInfo.AddProcessInfo(processInfo);

            // The type is created with a constructor taking the process name and the
            // ServiceManager.
            var serviceProcess =
                Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(process.Assembly).GetType(process.Type),
                        process.Name, serviceManager) as
                    AbstractServiceProcess;

            ((List<AbstractServiceProcess>) _processes).Add(serviceProcess);

            StartServiceProcess(processInfo, serviceProcess);
        }

        private void StartServiceProcess(ProcessInfo processInfo, bool isAuto = false)
        {
            // Finds the plug-in instance by name; an unknown name is logged to the event log as an
            // error and nothing starts.
            var serviceProcess = _processes.FirstOrDefault(item => item.Name == processInfo.Name);
            if (serviceProcess == null)
            {
                serviceManager.Log.WinLog("Detected an attempt to start a non existent process", EventLogEntryType.Error);
                return;
            }

            StartServiceProcess(processInfo, serviceProcess, isAuto);
        }

        private void StartServiceProcess(ProcessInfo processInfo, AbstractServiceProcess serviceProcess, bool isAuto = false)
        {
            // Reset runs on the task before Start, so each start begins from a reset checkpoint
            // state.
            Task task = new Task(() =>
            {
                processInfo.Reset();
                serviceProcess.Start(processInfo.Checkpoint, _checkInterval);
            });

            task.Start();

            // The continuation runs whether Start succeeded or threw; only the first inner
            // exception is written to the log.
            task.ContinueWith(t =>
            {
                if (t.Exception == null)
                {
                    processInfo.SetState(ProcessInfo.States.Running);
                    serviceManager.Log.WinLog("The process of \"" + processInfo.Name + "\" has been started" +
                                              (isAuto ? " automatically" : string.Empty));
                }
                else
                {
                    processInfo.SetState(ProcessInfo.States.Unknown);
                    serviceManager.Log.WinLog(
                        $"During a start of the \"{processInfo.Name}\" an exception has occurred:{Environment.NewLine}{t.Exception.InnerExceptions[0]}",
                        EventLogEntryType.Error);
                }
            });
        }

        private void StopServiceProcess(ProcessInfo processInfo, bool isAuto = false)
        {
            // A process already Stoped is left alone.
            if (processInfo.State == ProcessInfo.States.Stoped)
            {
                return;
            }

            var serviceProcess = _processes.FirstOrDefault(item => item.Name == processInfo.Name);
            if (serviceProcess == null)
            {
                return;
            }

            try
            {
                serviceProcess.Stop();
            }
            catch (Exception ex)
            {
                // On a failed stop, the state becomes Unknown and the missed count is cleared; no
                // stop message is logged.
                processInfo.SetState(ProcessInfo.States.Unknown);
                processInfo.ResetMissedIntervals();
                serviceManager.Log.WinLog(
                    $"During a stop of the \"{processInfo.Name}\" an exception has occurred:{Environment.NewLine}{ex}",
                    EventLogEntryType.Error);
                return;
            }

            // A ToBeRestarted process keeps that state through the stop; the later start sets it
            // to Running.
            if (processInfo.State != ProcessInfo.States.ToBeRestarted)
            {
                processInfo.SetState(ProcessInfo.States.Stoped);
            }

            // Automatic stops are logged as warnings, and manual ones as information.
            serviceManager.Log.WinLog("The process of \"" + processInfo.Name + "\" has been stopped" +
                                      (isAuto ? " automatically" : string.Empty),
                isAuto ? EventLogEntryType.Warning : EventLogEntryType.Information);
        }

        private void OnQueryTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Only Running processes are checked, so a process set to Unknown here drops out of
            // later ticks.
            foreach (var processInfo in serviceInfo.Processes.Where(item => item.State == ProcessInfo.States.Running))
            {
                var today = DateTime.Now;

                ServiceCommand.Actions? action = null;

                // An exception reported through the checkpoint takes precedence over the timing
                // check; with no action attached, the process is marked Unknown.
                if (processInfo.Checkpoint.DetectedException != null &&
                    processInfo.Checkpoint.DetectedException.Exception != null)
                {
                    action = processInfo.Checkpoint.DetectedException.Action;

                    if (!action.HasValue)
                    {
                        processInfo.SetState(ProcessInfo.States.Unknown);
                        serviceManager.Log.WinLog(
                            $"The process of \"{processInfo.Name}\" does not work properly. Process state is \"Unknown\"",
                            EventLogEntryType.Warning);
                    }
                }
                else
                {
                    // A process with no checkpoint time yet is stamped now, so its first check
                    // passes.
                    if (!processInfo.Checkpoint.CheckTime.HasValue)
                    {
                        processInfo.Checkpoint.CheckTime = DateTime.Now;
                    }

                    // For example, with a deviation of 5000 and a last checkpoint 7000 ms ago, the
                    // missed count goes up; at 3000 ms ago it is reset and the process is skipped
                    // for this tick.
                    if (Math.Abs(Convert.ToInt32(today.Subtract(processInfo.Checkpoint.CheckTime.Value).TotalMilliseconds)) >
                        _checkIntervalDeviation)
                    {
                        serviceManager.Log.WinLog(
                            $"The process of \"{processInfo.Name}\" has not passed checkpoint in assigned time",
                            EventLogEntryType.Warning);
                        processInfo.IncreaseMissedInterval();
                    }
                    else
                    {
                        processInfo.ResetMissedIntervals();
                        continue;
                    }

                    if (processInfo.MissedIntervals > 0)
                    {
                        var process = ServerConfiguration.CurrConfig.Processes.FirstOrDefault(item =>
                            item.Name == processInfo.Name);

                        if (process != null)
                        {
                            // A restart threshold takes precedence over a stop threshold. Because
                            // a passed check resets the count, a threshold of 3 acts after three
                            // consecutive misses. With neither threshold set, the process is
                            // marked Unknown.
                            if (process.NumberMissedIntervalsToRestart != null)
                            {
                                if (process.NumberMissedIntervalsToRestart.Value <= processInfo.MissedIntervals)
                                {
                                    action = ServiceCommand.Actions.Restart;
                                }
                            }
                            else if (process.NumberMissedIntervalsToStop != null)
                            {
                                if (process.NumberMissedIntervalsToStop.Value <= processInfo.MissedIntervals)
                                {
                                    action = ServiceCommand.Actions.Stop;
                                }
                            }
                            else
                            {
                                processInfo.SetState(ProcessInfo.States.Unknown);
                                serviceManager.Log.WinLog(
                                    $"The process of \"{processInfo.Name}\" does not work properly. Process state is \"Unknown\"",
                                    EventLogEntryType.Warning);
                            }
                        }
                    }
                }

                if (action != null)
                {
                    // Any other action, such as Start coming from a checkpoint exception, has no
                    // effect here.
                    switch (action)
                    {
                        case ServiceCommand.Actions.Stop:
                            // Runs on its own task so the tick is not blocked by a slow stop.
                            new Task(() => { StopServiceProcess(processInfo, true); }).Start();
                            break;
                        case ServiceCommand.Actions.Restart:
                            new Task(() =>
                            {
                                processInfo.SetState(ProcessInfo.States.ToBeRestarted);
                                StopServiceProcess(processInfo, true);
                                Thread.Sleep(processInfo.RestartDelay);
                                StartServiceProcess(processInfo, true);
                            }).Start();
                            break;
                        case ServiceCommand.Actions.Undefined:
                            // Undefined clears the reported exception so the next tick goes back
                            // to timing checks, and the process stays Running.
                            processInfo.Checkpoint.DetectedException = null;
                            processInfo.SetState(ProcessInfo.States.Running);
                            serviceManager.Log.WinLog(
                                $"The process of \"{processInfo.Name}\" had problems but it running still",
                                EventLogEntryType.Warning);
                            break;
                    }
                }
            }
        }

        private static string CurrentPath()
        {
            return Path.GetDirectoryName(typeof(Service).Assembly.Location);
        }

        /// <summary>
        /// The logs folder sits beside the service assembly.
        /// </summary>
        private static string LogsPath() => Path.Combine(CurrentPath(), "logs");

        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var exceptionString = unhandledExceptionEventArgs.ExceptionObject.ToString();
            // File.WriteAllText does not create the logs folder, so it must already exist. Names
            // have one-second resolution, so two crashes in the same second write to the same
            // file.
            File.WriteAllText(Path.Combine(LogsPath(), $"crash_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.error"), exceptionString, Encoding.UTF8);
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which is null unless components were added to it.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets ServiceName; the constructor depends on this having run before it builds
        /// serviceInfo.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = "Universal Office Service";
        }

        #endregion

    }
}
