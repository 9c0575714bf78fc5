using System;
using BaseInfrastructure.Log;

namespace UniversalCommunications.Errors
{
    /// <summary>
    /// Writes the communication errors of a client application into the error log folder.
    /// </summary>
    public static class ErrorLog
    {
        private static readonly LogManager Log = new LogManager("UniversalCommunications");

        public static void RegisterApplicationError(string appName, string appComponentName, string errorType, Exception exception)
        {
            Log.RegisterApplicationError(appName, appComponentName, errorType, exception);
        }
    }
}
