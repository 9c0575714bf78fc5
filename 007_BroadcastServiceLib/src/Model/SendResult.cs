namespace BroadcastServiceLib.Model
{
    /// <summary>
    /// Outcome of one send: the sender address used, or the error text.
    /// </summary>
    public class SendResult
    {
        public string Error { get; set; }
        public string FromEmail { get; set; }
        public bool IsError => !string.IsNullOrEmpty(Error);
    }
}
