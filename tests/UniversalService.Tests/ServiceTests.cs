/*
 * Runs the Windows service in process and drives it over the universal transport on loopback port
 * 48655. WriteConfig puts a config next to the service assembly listing five processes built from
 * this assembly's Worker and Stalled types, with a check interval of 300 and restart or stop
 * rules. The test calls OnStart through reflection, then uses WaitFor to poll GetServiceInfo until
 * each expected state appears. It sends stop and start commands, reads the error log, and finally
 * calls OnStop. Worker registers an exception on start when it is named Failing; Stalled never
 * passes its checkpoint and counts its starts so that restarts can be seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using BaseCommunications.TCP.AbstractLayer;
using BaseInfrastructure.Log;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using Xunit;
using States = UniversalInfrastructure.Communication.ProcessInfo.States;

namespace UniversalService.Tests
{
    /// <summary>
    /// Starts like any process, except that under the name Failing it registers an exception with
    /// no action right after starting.
    /// </summary>
    public class Worker : AbstractServiceProcess
    {
        public Worker(string name, ServiceManager serviceManager) : base(name, serviceManager) { }

        public override void Start(Checkpoint checkpoint, int checkpointInterval)
        {
            // The base Start runs first so the checkpoint exists before the exception is recorded
            // on it.
            base.Start(checkpoint, checkpointInterval);
            if (Name == "Failing")
                RegisterException(new InvalidOperationException("no database"));
        }
    }

    /// <summary>A process that never passes its checkpoint after the start.</summary>
    public class Stalled : AbstractServiceProcess
    {
        /// <summary>
        /// Static, so it counts the starts of both the Restarted and the Stopped process across
        /// restarts; Interlocked because starts may come from different threads.
        /// </summary>
        public static int Starts;
        public Stalled(string name, ServiceManager serviceManager) : base(name, serviceManager) { }

        public override void Start(Checkpoint checkpoint, int checkpointInterval)
        {
            Interlocked.Increment(ref Starts);
            base.Start(checkpoint, checkpointInterval);
        }

        /// <summary>
        /// The empty override keeps CheckTime from advancing, so the watchdog sees missed
        /// intervals.
        /// </summary>
        protected override void OnCheckpointElapsed(object sender, ElapsedEventArgs e) { }
    }

    public class ServiceTests
    {
        /// <summary>
        /// The service assembly's directory, where UniversalService.exe.config is written.
        /// </summary>
        private static string Dir => Path.GetDirectoryName(typeof(Service).Assembly.Location);

        private static void WriteConfig()
        {
            // Each process names this test assembly by full path, so the service loads the Worker
            // and Stalled types from it.
            var self = typeof(Worker).Assembly.Location;
            File.WriteAllText(Path.Combine(Dir, "UniversalService.exe.config"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""ProcessSettings"" type=""UniversalInfrastructure.ConfigurationModel.ProcessSection, UniversalInfrastructure"" />
  </configSections>
  <ProcessSettings>
    <Process Name=""Worker"" Assembly=""{self}"" Type=""UniversalService.Tests.Worker"" />
    <Process Name=""Failing"" Assembly=""{self}"" Type=""UniversalService.Tests.Worker"" />
    <Process Name=""Restarted"" Assembly=""{self}"" Type=""UniversalService.Tests.Stalled"" RestartDelay=""100"" NumberMissedIntervalsToRestart=""2"" />
    <Process Name=""Stopped"" Assembly=""{self}"" Type=""UniversalService.Tests.Stalled"" NumberMissedIntervalsToStop=""2"" />
    <Process Name=""Expired"" Assembly=""{self}"" Type=""UniversalService.Tests.Worker"" EndUsing=""2001-01-01"" />
  </ProcessSettings>
  <appSettings>
    <add key=""CheckInterval"" value=""300"" />
    <add key=""CheckIntervalDeviation"" value=""1500"" />
  </appSettings>
</configuration>");
        }

        // One channel for all calls: the service's answers keep it open.
        private static readonly UniversalCommunications.UniversalTransport.Client Client = new UniversalCommunications.UniversalTransport.Client("127.0.0.1", 48655);

        private static byte[] Call(string descriptor, object data = null)
        {
            // Opens the channel on first use and again whenever it is not open.
            if (!Client.IsOpen)
                Assert.Null(Client.OpenChannel(60000, 5000));
            // The data is serialized even when null; the reply is raw bytes for the caller to
            // deserialize.
            return Client.SendData(descriptor, AbstractCommunicator.ObjectToByteArray(data));
        }

        /// <summary>
        /// Maps each process name to its state; ToDictionary throws if two processes share a name.
        /// </summary>
        private static Dictionary<string, States> States() =>
            ((ServiceInfo)AbstractCommunicator.ObjectFromByteArray(Call("GetServiceInfo"))).Processes.ToDictionary(p => p.Name, p => p.State);

        /// <summary>
        /// CallerLineNumber fills line with the caller's line, so a timeout names the condition
        /// that failed.
        /// </summary>
        private static void WaitFor(Func<Dictionary<string, States>, bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            // The hosts start on the thread pool after OnStart returns: until then a call is refused.
            var deadline = DateTime.Now.AddSeconds(30);
            Exception error = null;
            while (DateTime.Now < deadline)
            {
                try
                {
                    if (condition(States()))
                        return;
                }
                catch (Exception e)
                {
                    // Only the last exception is kept, to be shown if the deadline passes.
                    error = e;
                }
                Thread.Sleep(200);
            }
            Assert.True(false, $"condition at line {line}: {error}");
        }

        [Fact]
        public void ServiceHostsItsProcessesAndAnswersRemoteCommands()
        {
            WriteConfig();
            // Old error logs are deleted so that GetErrors reflects only this run.
            if (Directory.Exists(BaseInfrastructure.Log.ConfigurationHelper.ErrorLogPath))
                Directory.Delete(BaseInfrastructure.Log.ConfigurationHelper.ErrorLogPath, true);
            var service = new Service();
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // OnStart is protected on ServiceBase, so it is invoked by reflection with an empty
            // argument array instead of through the service control manager.
            typeof(ServiceBase).GetMethod("OnStart", flags).Invoke(service, new object[] { new string[0] });
            try
            {
                // GetServiceInfo: every process in use is loaded and started; one past its EndUsing date is not.
                WaitFor(s => s.Count == 4 && s["Worker"] == ProcessInfo.States.Running);
                // Four of the five processes load: Expired's EndUsing date lies in the past.
                Assert.DoesNotContain("Expired", States().Keys);

                // A process that reported an exception with no action to take is marked Unknown by the watchdog.
                WaitFor(s => s["Failing"] == ProcessInfo.States.Unknown);

                // The watchdog restarts a process that misses its checkpoints, or stops it, as its settings say.
                WaitFor(s => s["Stopped"] == ProcessInfo.States.Stoped);
                // Restarted and Stopped each start once, giving two starts, so a count of three or
                // more means the watchdog restarted Restarted at least once.
                WaitFor(s => Stalled.Starts >= 3 && s["Restarted"] != ProcessInfo.States.Stoped);

                // SendServiceCommand stops and starts a named process, and answers.
                var command = new ServiceCommand();
                // The same command object is reused: its Worker entry is overwritten from Stop to
                // Start below.
                command.ProcessCommands["Worker"] = ServiceCommand.Actions.Stop;
                Call("SendServiceCommand", command);
                WaitFor(s => s["Worker"] == ProcessInfo.States.Stoped);
                command.ProcessCommands["Worker"] = ServiceCommand.Actions.Start;
                Call("SendServiceCommand", command);
                WaitFor(s => s["Worker"] == ProcessInfo.States.Running);

                // GetErrors returns what a process registered.
                var errors = (List<ProcessErrorLogItem>)AbstractCommunicator.ObjectFromByteArray(Call("GetErrors"));
                Assert.Contains(errors, e => e.ProcessName == "Failing" && e.Message == "no database");
            }
            finally
            {
                // OnStop runs even when an assertion fails, so the service is stopped whatever the
                // outcome.
                typeof(ServiceBase).GetMethod("OnStop", flags).Invoke(service, null);
            }
        }
    }
}
