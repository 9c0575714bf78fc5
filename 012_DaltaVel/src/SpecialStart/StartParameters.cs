namespace DaltaVel.SpecialStart
{
    /// <summary>
    /// The notification kinds a special start sends (NotificationHelper's Type names).
    /// </summary>
    public static class NotificationTypeParameters
    {
        public const string TelemedicineInvitation = "TelemedicineInvitation";
    }

    /// <summary>
    /// The RefObject names of the queue rows that a special start writes.
    /// </summary>
    public static class ReportNumberTypeParameters
    {
        public const string Appointment = "Appointment";
    }

    /// <summary>
    /// The exit codes of a window-less special start (SendInvitation); 0 is success.
    /// </summary>
    public static class ExitStatus
    {
        public const int InvalidArguments = 1;
        public const int NotificationNotFound = 2;
        public const int AppointmentDetailsNotFound = 3;
        public const int ExceptionInCrossProcessRequest = 4;
        public const int CrossProcessRequestError = 5;
    }
}
