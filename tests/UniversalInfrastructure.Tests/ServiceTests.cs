/*
 * Tests the service process plumbing. One ServiceManager builds each communication host. A
 * process's checkpoint keeps moving while it runs and records the exceptions it reports.
 * ServiceInfo survives the byte-array round trip used to hand it to clients. IdleProcess adds
 * nothing to AbstractServiceProcess, so only the base behavior is exercised. Manager is static and
 * shared by every test here, so process names carry a Guid to stay distinct in the registry that
 * GetInstance reads.
 */
using System;
using System.Threading;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication;
using Xunit;

namespace UniversalInfrastructure.Tests
{
    internal class IdleProcess : AbstractServiceProcess
    {
        public IdleProcess(string name, ServiceManager serviceManager) : base(name, serviceManager)
        {
        }
    }

    public class ServiceTests
    {
        /// <summary>
        /// Static, so every test in the class uses the same manager and the hosts it built.
        /// </summary>
        private static readonly ServiceManager Manager = new ServiceManager("UniversalInfrastructure.Tests");

        [Fact]
        public void ServiceManagerCreatesEveryHostWithoutCompanyOrSqlServer()
        {
            Assert.IsType<UniversalCommunications.UniversalTransport.Host>(Manager.UniversalTransportManager);
            Assert.IsType<UniversalCommunications.LongOperationChannel.Host>(Manager.LongOperationManager);
            Assert.IsType<UniversalCommunications.Notifications.Host>(Manager.NotificationManager);
            Assert.IsType<UniversalCommunications.ReliableNotifications.Host>(Manager.ReliableNotificationManager);
            Assert.IsType<UniversalCommunications.Locking.Host>(Manager.LockingManager);
            // The file transfer host doubles as the communicator, so both properties return one
            // object.
            Assert.Same(Manager.FileTransferHost, Manager.FileTransferCommunicator);
            Assert.Equal("unknown", Manager.ServiceId);
            // The cast is needed because UniversalTransportManager is not typed as Host; Port is
            // read from the concrete host.
            Assert.Equal(48655, ((UniversalCommunications.UniversalTransport.Host)Manager.UniversalTransportManager).Port);
        }

        [Fact]
        public void ProcessLifeCycleKeepsTheCheckpointForTheWatchdog()
        {
            // The Guid suffix keeps the name unique, since GetInstance looks a process up by name
            // on a shared manager.
            var process = new IdleProcess("idle-" + Guid.NewGuid(), Manager);
            Assert.Same(process, AbstractServiceProcess.GetInstance(process.Name));

            var info = new ProcessInfo(process.Name, new Checkpoint());
            // Start takes the checkpoint it must keep updating and an interval of 50, short enough
            // that the 300 ms sleep below sees CheckTime advance.
            process.Start(info.Checkpoint, 50);
            Assert.True(process.IsActive);
            // CheckTime is nullable; Start must already have set it, or Value would throw.
            var started = info.Checkpoint.CheckTime.Value;
            Thread.Sleep(300);
            Assert.True(info.Checkpoint.CheckTime > started);

            var error = new InvalidOperationException("broken");
            // RegisterException puts the exception and the requested action on the live
            // checkpoint, and ProcessInfo exposes the same exception through LastBadCheckpoint.
            process.RegisterException(error, ServiceCommand.Actions.Restart);
            Assert.Same(error, info.Checkpoint.DetectedException.Exception);
            Assert.Equal(ServiceCommand.Actions.Restart, info.Checkpoint.DetectedException.Action);
            Assert.Same(error, info.LastBadCheckpoint.DetectedException.Exception);

            // Reset clears both the detected exception and the last bad checkpoint.
            info.Reset();
            Assert.Null(info.Checkpoint.DetectedException);
            Assert.Null(info.LastBadCheckpoint);

            process.Stop();
            Assert.False(process.IsActive);
            // After Stop the checkpoint is no longer updated, so CheckTime stays the same through
            // the 200 ms sleep.
            var stopped = info.Checkpoint.CheckTime;
            Thread.Sleep(200);
            Assert.Equal(stopped, info.Checkpoint.CheckTime);
        }

        [Fact]
        public void ServiceInfoTravelsToClientsWithItsProcesses()
        {
            var service = new ServiceInfo("svc", new Checkpoint { CheckTime = DateTime.Now });
            var info = new ProcessInfo("p", new Checkpoint());
            info.SetState(ProcessInfo.States.Running);
            service.AddProcessInfo(info);
            // A second ProcessInfo with a name already present does not add an entry; the asserts
            // show the single copy still carries the first object's state and exception.
            service.AddProcessInfo(new ProcessInfo("p", new Checkpoint()));
            // The exception is set after AddProcessInfo and directly on Checkpoint, yet it still
            // shows up in the copy's LastBadCheckpoint.
            info.Checkpoint.DetectedException = new ProcessException(new Exception("e"), ServiceCommand.Actions.Stop);

            // This is the same serialize and deserialize pair the service tests use to read
            // GetServiceInfo answers.
            var copy = (ServiceInfo)BaseCommunications.TCP.AbstractLayer.AbstractCommunicator.ObjectFromByteArray(
                BaseCommunications.TCP.AbstractLayer.AbstractCommunicator.ObjectToByteArray(service));
            var process = Assert.Single(copy.Processes);
            Assert.Equal(ProcessInfo.States.Running, process.State);
            Assert.Equal("e", process.LastBadCheckpoint.DetectedException.Exception.Message);
        }
    }
}
