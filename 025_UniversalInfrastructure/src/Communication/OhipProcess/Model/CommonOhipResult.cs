/*
 * Serializable result with flags for success, invalid credentials and bad connection, plus an
 * error message; all are settable and default to false or null.
 */
using System;

namespace UniversalInfrastructure.Communication.OhipProcess.Model
{
    [Serializable]
    public class CommonOhipResult
    {
        public bool IsSuccess { get; set; }
        public bool IsInvalidCredentials { get; set; }
        public bool IsBadConnection { get; set; }
        public string ErrorMessage { get; set; }
    }
}
