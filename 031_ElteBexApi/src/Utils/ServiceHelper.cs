using System;
using System.Linq;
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
                return ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
                return false;
            }
        }
    }
}
