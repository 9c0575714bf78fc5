namespace MailerSmtp.TokenReplascement
{
    /// <summary>
    /// Names that mark what a queued message belongs to (EM_EmailQueue.RefObject).
    /// </summary>
    public abstract class AbstractEmailTokens
    {
        public const string REF_BROADCAST_NAME = "Broadcast";
    }
}
