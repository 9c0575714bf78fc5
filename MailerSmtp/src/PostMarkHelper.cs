namespace MailerSmtp
{
    public static partial class PostMarkHelper
    {
        /// <summary>
        /// The account token of the mail service, set by the service at start from its configuration.
        /// </summary>
        public static string PostMarkAccountToken { get; set; }
    }
}
