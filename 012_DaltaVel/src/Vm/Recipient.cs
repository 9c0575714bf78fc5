namespace DaltaVel.Vm
{
    /// <summary>
    /// One addressee of a broadcast: an e-mail address or a phone number in SendTo.
    /// </summary>
    public class Recipient
    {
        public int Id { get; set; }
        public long PatientId { get; set; }
        public string SendTo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>"Sent", "Failed" or "Pending".</summary>
        public string Status { get; set; }
        public string Name => $"{FirstName} {LastName}".Trim();
    }
}
