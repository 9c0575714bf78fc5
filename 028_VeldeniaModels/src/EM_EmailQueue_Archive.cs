/*
 * An archived email queue entry, holding addressing, subject and body, a reference object and ID,
 * timing, and the processing outcome.
 */
using System;

namespace Veldenia.Models
{
    public class EM_EmailQueue_Archive
    {
        public long ID { get; set; }
        public string SendTo { get; set; }
        public string EmailBody { get; set; }
        public string EmailSubject { get; set; }
        public string UniqueKey { get; set; }
        public string RefObject { get; set; }
        public Nullable<int> RefID { get; set; }
        /// <summary>
        /// Created is required while ProcessedOn is nullable, so a record can carry no processing
        /// time.
        /// </summary>
        public System.DateTime Created { get; set; }
        /// <summary>
        /// TTL is a byte, so its value ranges from 0 to 255.
        /// </summary>
        public byte TTL { get; set; }
        public Nullable<double> ClientID { get; set; }
        public Nullable<System.DateTime> ProcessedOn { get; set; }
        public string ProcessingError { get; set; }
        public string EventType { get; set; }
        public string DeliveryType { get; set; }
        public Nullable<int> MessageIdSms { get; set; }
    }
}
