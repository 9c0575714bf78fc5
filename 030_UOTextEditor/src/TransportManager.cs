using CrossDomainCommunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UOTextEditor
{
    /// <summary>
    /// Defines a manager of a cross domain transport. 
    /// Handles a specified data transfer with a given transport Id value.
    /// </summary>
    internal class TransportManager
    {
        /// <summary>
        /// Gets or sets a reference to the destination application domain.
        /// The property is a service structure and is used for a correct cross domain access.
        /// Is set right after the AppDomain.CreateDomain method call 
        /// and cannot be changed after any transport takes place.
        /// Defines the destination domain for all transports. 
        /// </summary>
        internal static AppDomain DestinationDomain { get; set; }

        /// <summary>
        /// Gets or sets an action to pass an error message.
        /// The property is a service structure and is used for an external reporting after a transport error happened.
        /// Is set right after the AppDomain.CreateDomain method call 
        /// and cannot be changed after any transport takes place.
        /// </summary>
        internal static Action<string> ErrorAction { get; set; }

        /// <summary>
        /// The textControl transport current id value. 
        /// The id values are used to distinguish different transports between 
        /// each other and response values which come from the destination application domain.
        /// The values start is 0.
        /// </summary>
        private static uint currentTransportId;

        /// <summary>
        /// Sends a value to the destination application domain.
        /// </summary>
        /// <param name="valueName">Name of the object</param>
        /// <param name="value">Value of the object</param>
        /// <param name="waitingTime">A time interval in milliseconds which defines 
        /// the longest time to wait while a response value to come with.</param>
        /// <returns>The text control response value</returns>
        internal static object SendValue(string valueName, object value, int waitingTime)
        {
            // A null result means either that the reply was null or that no reply came within the
            // waiting time; callers cannot tell these apart, so OpenTxControlDoc treats a timeout
            // as success.
            object responseValue = null;
            // Ids start at 1, because the pre-increment runs before the first use. The counter is
            // a uint and wraps around from uint.MaxValue back to 0. The counter and the
            // managers list are accessed only while holding a lock on the managers list.
            TransportManager transportManager;
            lock (managers)
            {
                transportManager = new TransportManager(++currentTransportId);
                // The manager must be registered before DoCallBack. A reply that arrives before
                // registration finds no manager in GetValue and is dropped.
                managers.Add(transportManager);
            }
            transportManager.waitHandler.Reset();
            // The transport carries the id so that the reply can be matched back to this manager
            // in GetValue.
            CrossDomainTransport transport = new CrossDomainTransport(valueName, value, transportManager.transportId);
            // DoCallBack runs transport.SendValue inside the destination domain. The wait below is
            // what pairs this request with its reply.
            DestinationDomain.DoCallBack(transport.SendValue);

            // Wait with timeout.
            if (transportManager.waitHandler.WaitOne(waitingTime))
            {
                // Response has been received within the waiting time period.
                responseValue = transportManager.value;
            }
            else
            {
                // Response hasn't been received within the waiting time period.
                ErrorAction?.Invoke(string.Format("For the \"{0}\" the response is not received within {1} ms.{2}Value={3}",
                     valueName, waitingTime, Environment.NewLine, value));
            }

            // The handle is disposed only after the manager has been removed. A late reply for
            // this id may still find the manager and call Set on a disposed handle.
            transportManager.waitHandler.Dispose();
            // After removal, a reply that arrives late for this id is ignored: GetValue returns
            // false for it.
            lock (managers)
            {
                managers.Remove(transportManager);
            }
            return responseValue;
        }

        /// <summary>
        /// Receives a value from the destination application domain.
        /// </summary>
        /// <param name="value">Value from the destination domain</param>
        /// <param name="transportId">Id of the transport that value comes to</param>
        internal static bool GetValue(object value, uint transportId)
        {
            // A lookup by id that matches nothing means the sender has already timed out and
            // removed its manager, or the id was never issued.
            TransportManager transportManager;
            lock (managers)
            {
                transportManager = managers.FirstOrDefault(item => item.transportId == transportId);
            }
            if (transportManager == null)
            {
                return false;
            }
            else
            {
                // The value must be stored before Set. The awakened thread reads it immediately
                // after WaitOne returns true.
                transportManager.value = value;
                // Awake a  thread that is waiting for response.
                transportManager.waitHandler.Set();
                return true;
            }
        }

        /// <summary>
        /// The wait handle is used for awaiting values from the destination application domain.
        /// </summary>
        private readonly ManualResetEvent waitHandler = new ManualResetEvent(false);

        /// <summary>
        /// A transport module id that is used to distinguish between 
        /// each other when they are transmitting data across application domains.
        /// </summary>
        private readonly uint transportId;

        /// <summary>
        /// The value to be sent to the destination domain.
        /// </summary>
        private object value;

        /// <summary>
        /// Initializes an instance of the class.
        /// </summary>
        /// <param name="transportId">Id value of the transport</param>
        private TransportManager(uint transportId)
        {
            this.transportId = transportId;
        }

        /// <summary>
        /// The textControl transport managers that are waiting for response value
        /// from the destination application domain.
        /// </summary>
        private static readonly List<TransportManager> managers = new List<TransportManager>();
    }
}
