/*
 * Builds the communication hosts that a service runs: universal transport, long operations,
 * notifications, reliable notifications, locking and file transfer, each with its own logger, plus
 * a LogManager named after the service. Port values and intervals that are not declared here
 * resolve through the static import of AbstractProcessCommunicator. The constructor also starts a
 * background check on the local-machine object and sets ServiceId from company information that is
 * read once per type.
 */
using SqlExtensions.MS;
using System;
using System.Globalization;
using System.Threading.Tasks;
using BaseInfrastructure.Log;
using BaseCommunications.Log;
using BaseCommunications.TCP;
using FileTransfer;
using FileTransfer.Interfaces;
using FileTransfer.Log;
using UniversalInfrastructure.ElteBex;
using static UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator;
using UniversalCommunications;
using UniversalCommunications.UniversalTransport;

namespace UniversalInfrastructure.Communication
{
	public class ServiceManager
	{
		public PelterelLocalMachine PelterelLocalMachine { get; } = new PelterelLocalMachine();

		public ServiceManager(string serviceName)
		{
			Log = new LogManager(serviceName);
			UniversalTransportManager = new UniversalCommunications.UniversalTransport.Host(
				port: UniversalTransportHostPort,
				transportPorts: UniversalTransportChannelPorts)
			{
				Log = new WindowsLog("Universal Transport Host", "UO Communications")
			};
			LongOperationManager = new UniversalCommunications.LongOperationChannel.Host(
				serviceBasePort: 48660,
				clientPortsRange: ClientHandlerPorts)
			{
				Log = new WindowsLog("Long Operations Host", "UO Communications")
			};
			// The plain and reliable notification hosts both take NotificationHandlerPorts for
			// their client ports and use the same log source name.
			NotificationManager = new UniversalCommunications.Notifications.Host(
				serviceBasePort: 48661, 
				clientPortsRange: NotificationHandlerPorts, 
				timeConnectionTimeout: 8000, 
				timeConnectionLatency: 8000)
			{
				Log = new WindowsLog("Notification Host", "UO Communications")
			};
			ReliableNotificationManager = new UniversalCommunications.ReliableNotifications.Host(
				port: ReliableNotificationsHostPort,
				notificationPorts: NotificationHandlerPorts,
				checkInterval: NotificationsHostCheckInterval)
			{
				Log = new WindowsLog("Notification Host", "UO Communications")
			};
			LockingManager = new UniversalCommunications.Locking.Host(
				port: LockingHostPort,
				checkInterval: LockerCheckInterval,
				lockingLifetimeInterval: LockingLifetimeInterval)
			{
				Log = new WindowsLog("Locking Host", "UO Communications")
			};
			FileTransferHost = new FileTransfer.Host { Log = new NLogWrapper() };
			FileTransferCommunicator = FileTransferHost;
			// The returned task is discarded, so the constructor does not wait for the server
			// check to finish.
			_ = SetPelterelServer();
			SetServiceId();
		}

		public ILongOperationManager LongOperationManager { get; }

		public IUniversalTransportManager UniversalTransportManager { get; }

		public INotificationManager NotificationManager { get; }

		public UniversalCommunications.ILockingManager LockingManager { get; }

		public IReliableNotificationManager ReliableNotificationManager { get; }

		/// <summary>
		/// Runs SetServerPresent on a thread-pool task, then rethrows any exception that the
		/// local-machine object recorded in LastException, so a failure surfaces through the
		/// returned task.
		/// </summary>
		private async Task SetPelterelServer()
		{
			var task = new Task(() => { PelterelLocalMachine.SetServerPresent(); });
			task.Start();
			await task;
			if (PelterelLocalMachine.LastException != null)
			{
				throw PelterelLocalMachine.LastException;
			}
		}

		private static readonly CompanyInfoReader Company = CompanyInfoReader.Read();

		public string ServiceId { get; private set; }

		private void SetServiceId()
		{
			// Falls back to "unknown" when the company reader is null or its key is null.
			ServiceId = Company?.CompanyKey ?? "unknown";
		}

		public static readonly CultureInfo Culture = new CultureInfo("en-CA");

		public LogManager Log { get; }
		public readonly FileTransfer.Host FileTransferHost;
		public readonly ICommunicator FileTransferCommunicator;
	}
}
