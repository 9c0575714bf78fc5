/*
 * Reads and changes Windows services. Lookups go through ServiceController, while removal uses the
 * native service-manager calls declared at the end of the class. Uninstall calls StopService first
 * and deletes only after it succeeds; it then opens the manager with Connect rights and the
 * service with Delete rights, and closes each handle it opened. The public methods report failure
 * through their return value and, where present, an error text taken from InnerMessage, rather
 * than by throwing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace ElteBex.Api.Utils
{
    /// <summary>
    /// Queries of the local Windows service manager.
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// False when the service is not installed or the service manager cannot be read.
        /// </summary>
        public static bool ServiceIsInstalled(string serviceName)
        {
            try
            {
                // Names compare case-insensitively, so "uoserver" matches "UOServer". Any
                // exception from enumerating the services is swallowed by the catch below.
                return ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// NotFound when the service is not installed; Unknown, with the reason in error, when the
        /// service manager cannot be read.
        /// </summary>
        public static ServiceState GetServiceStatus(string serviceName, out string error)
        {
            error = string.Empty;
            try
            {
                // The existence check comes first because reading Status for a name that is not
                // installed throws. That exception would end in the catch as Unknown instead of
                // NotFound.
                if (!ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase)))
                    return ServiceState.NotFound;
                using (var sc = new ServiceController(serviceName))
                {
                    // The cast passes the ServiceControllerStatus number through unchanged, so
                    // ServiceState has to use the same values (for example, Running is 4).
                    return (ServiceState)(int)sc.Status;
                }
            }
            catch (Exception ex)
            {
                error = ex.InnerMessage();
                return ServiceState.Unknown;
            }
        }

        /// <summary>
        /// Unless noWait is set, waits up to a minute for the service to stop.
        /// </summary>
        public static bool StopService(string serviceName, bool noWait, out string error)
        {
            error = string.Empty;
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    // Stop is sent only when the service is neither stopped nor stopping, because
                    // Stop on a stopped service throws. A stop already in progress is simply
                    // waited for.
                    if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                        sc.Stop();
                    // WaitForStatus throws after one minute, and the catch turns that into false
                    // with its message. With noWait the method returns true as soon as the stop
                    // has been requested.
                    if (!noWait)
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.InnerMessage();
                return false;
            }
        }

        /// <summary>
        /// Stops the service, then deletes it from the service manager.
        /// </summary>
        public static bool Uninstall(string serviceName, bool noWait, out string error)
        {
            if (!StopService(serviceName, noWait, out error))
                return false;
            // Null machine and database names open the active service database of the local
            // machine.
            var scm = OpenSCManager(null, null, ScmAccessRights.Connect);
            if (scm == IntPtr.Zero)
            {
                // new Win32Exception() with no arguments reads the last Win32 error recorded
                // through SetLastError, so it is built right after the failing call.
                error = $"Can`t open the service manager: {new Win32Exception().Message}";
                return false;
            }
            try
            {
                var service = OpenService(scm, serviceName, ServiceAccessRights.Delete);
                // A failed OpenService leaves service as zero, and the short-circuit then skips
                // DeleteService. Either failure sets error, so an error that is still empty
                // afterwards means success.
                if (service == IntPtr.Zero || !DeleteService(service))
                    error = $"Can`t remove service {serviceName}: {new Win32Exception().Message}";
                if (service != IntPtr.Zero)
                    CloseServiceHandle(service);
                return string.IsNullOrEmpty(error);
            }
            finally
            {
                // The manager handle is closed even when an exception escapes the try.
                CloseServiceHandle(scm);
            }
        }

        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, ScmAccessRights desiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr scm, string serviceName, ServiceAccessRights desiredAccess);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DeleteService(IntPtr service);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr handle);
    }
}
