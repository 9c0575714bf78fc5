/*
 * Acquires and keeps a lock on a network object through the locking host. Lock sends a LockCommand
 * and succeeds only when the reply names this locker on all five identity fields. A timer then
 * resends the same command, refreshing the host's timestamp, because the host drops entries that
 * are not refreshed within its lifetime interval. If a check fails, the locker unlocks and raises
 * VerificationErrorFound. Unlock stops the timer and sends an unlock command.
 */
using BaseCommunications.TCP.AbstractLayer;
using System;
using System.IO;
using System.Timers;
using UniversalCommunications.Errors;
using BaseInfrastructure;
using System.Net.Sockets;

namespace UniversalCommunications.Locking
{
    public class Locker : AbstractCommunicator
    {
        readonly string _networkAddress;

        readonly int _hostPort;

        readonly int _timeout;

        readonly Timer _checkTimer;

        public event ErrorEventHandler VerificationErrorFound;

        public bool IsLocked { get; private set; }

        /// <summary>
        /// The input locking command to check or lock the object on the network
        /// </summary>
        public LockCommand LockCommand { get; private set; }

        public Delegate VerificationErrorCallback { get; set; }

        public Locker(string networkAddress, int port, int checkInterval, int timeout = 0)
        {
            _networkAddress = networkAddress;
            _hostPort = port;
            _timeout = timeout;
            _checkTimer = new Timer(checkInterval);
            _checkTimer.Elapsed += _checkTimer_Elapsed;
        }

        /// <summary>
        /// Try to lock the object on the network
        /// </summary>
        public Exception Lock(string lockerId, string objectId, string clientMachineName, string userName, string appId)
        {
            if (IsLocked)
            {
                return new Exception("Lock already started");
            }

            // Stored before checking, so the timer and Unlock reuse this exact identity.
            LockCommand = new LockCommand(lockerId, objectId, clientMachineName, userName, appId, LockCommand.Actions.@lock);
            return LockByInternalLockCommand();
        }

        /// <summary>
        /// Try to lock the object on the network with InternalLockCommand
        /// </summary>
        public Exception LockByInternalLockCommand()
        {
            if (IsLocked)
            {
                return new Exception("Lock already started");
            }

            if (LockCommand == null)
            {
                return new Exception("InternalLockCommand is not assigned");
            }

            // The first check is also the lock request, since the host creates the entry when none
            // exists.
            var error = CheckLocking(LockCommand);
            if (error != null)
            {
                return error;
            }

            IsLocked = true;
            _checkTimer.Start();
            return null;
        }

        /// <summary>
        /// Unlock the object on the network
        /// </summary>
        public void Unlock()
        {
            if (!IsLocked)
            {
                return;
            }

            _checkTimer.Stop();
            IsLocked = false;

            // When checking was not success then we just finish locking
            if (LockCommand.ChannelError != null)
            {
                return;
            }

            // The host removes only an entry matching all five fields, so the identity is copied
            // from the stored command.
            var lockCommand = new LockCommand(LockCommand.LockerId, LockCommand.ObjectId,
                    LockCommand.ClientMachineName, LockCommand.UserName, LockCommand.AppId, LockCommand.Actions.unlock);
            PushCommandToTcpChannel(lockCommand, _networkAddress, _hostPort, _timeout);
        }

        /// <summary>
        /// Check on the network, that the object is locked
        /// </summary>
        Exception CheckLocking(LockCommand lockCommand)
        {
            var response = SendCommandToTcpChannel<LockCommand, LockResponseCommand>(lockCommand, _networkAddress, _hostPort, _timeout);
            if (lockCommand.ChannelError != null)
            {
                return lockCommand.ChannelError;
            }

            // Success only when the host reports this locker as the holder; a newly created or
            // refreshed entry both pass.
            if (response.LockerId == lockCommand.LockerId && response.ObjectId == lockCommand.ObjectId
                && response.ClientMachineName == lockCommand.ClientMachineName && response.UserName == lockCommand.UserName
                && response.AppId == lockCommand.AppId)
            {
                return null;
            }

            // Returned, not thrown; the attached reply lets the caller see who holds the object.
            return new LockingException($@"The other locker locks object ""{response.ObjectId}""", response);
        }

        void RaiseVerificationErrorFound(Exception ex)
        {
            VerificationErrorFound?.Invoke(this, new ErrorEventArgs(ex));
        }

        void _checkTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each check also refreshes the lock on the host, keeping it from expiring.
            var result = CheckLocking(LockCommand);
            if (result == null)
            {
                return;
            }

            // Unlocks before raising the event, so handlers see IsLocked false. After a
            // LockingException, the unlock still reaches the host, but it does not match the other
            // owner's entry.
            Unlock();
            RaiseVerificationErrorFound(result);
        }
    }
}
