namespace OnlinePortalInfrastructure.Helpers
{
    /// <summary>
    /// ResultWrapper.ResponseCode values (the wrapper defaults to 200; "not found" answers use 404).
    /// </summary>
    public enum ResultCode
    {
        Success = 200,
        NotFound = 404
    }

    /// <summary>
    /// Schedule_Book.status values (as Veldenia.Models.Enums.AptStatus).
    /// </summary>
    public enum AppointmentStatus
    {
        Canceled = 2
    }
}

namespace OnlinePortalInfrastructure
{
    public enum AppStatus
    {
        Cancelled = Helpers.AppointmentStatus.Canceled
    }

    public static class Enums
    {
        /// <summary>
        /// Client.active_client values.
        /// </summary>
        public enum PatientStatus
        {
            InActive = 0,
            Active = 1
        }

        /// <summary>
        /// Resource.status values (1 is an enabled resource).
        /// </summary>
        public enum ClndStatus
        {
            Enabled = 1
        }
    }
}
