/*
 * Holds an SMS account key and its dedicated number, keyed by Id.
 */
namespace Veldenia.Models
{
    public class EM_SmsSettings
    {
        public int Id { get; set; }
        public string AccountKey { get; set; }
        public string AccountDedicatedNumber { get; set; }
    }
}
