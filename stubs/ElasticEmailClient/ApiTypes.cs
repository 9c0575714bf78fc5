// Stand-in for the Elastic Email v2 C# client's ApiTypes: the types the broadcast mailer uses.
namespace ElasticEmailClient.ApiTypes
{
    public class Account
    {
        public string Email { get; set; }
        public string Company { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public enum AccountSendStatus
    {
        Disabled,
        Free,
        Active,
        ActiveExpires,
        CanSendEmails,
        CanSendEmailsNoAttachments
    }

    public enum EncodingType
    {
        None,
        Raw,
        EightBit,
        SevenBit,
        QuotedPrintable,
        Base64,
        Uue
    }

    public class FileData
    {
        public byte[] Content { get; set; }
        public string FileName { get; set; }
    }
}
