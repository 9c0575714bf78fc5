namespace Veldenia.Models
{
    /// <summary>
    /// The names are stored as text in the DeliveryType columns ("Email", "SMS").
    /// </summary>
    public enum DeliveryType
    {
        Email,
        SMS,
        SES,
        EmailParticipant,
        SmsParticipant
    }
}
