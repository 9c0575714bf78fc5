/*
 * Logs one broadcast queue event with its target, processing time, status and error, and derives
 * three flags. IsOk means processed with no error. IsResendEnabled holds when RefObject is not
 * "Broadcast" and either the item was processed after midnight 14 days ago or it was never
 * processed and was queued more than 30 minutes ago. A null ProcessedOn makes the date comparison
 * false.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public class eBroadcastQueueLogItem
    {
        public long ID { get; set; }
        public string Event { get; set; }
        public string RefObject { get; set; }
        public int? RefID { get; set; }
        
        public DateTime TimeStamp { get; set; }
        public byte TTL { get; set; }
        public double? ClientID { get; set; }
        
        public DateTime? ProcessedOn { get; set; }
        public string Status { get; set; }
        public string ProcessingError { get; set; }

        public string PatientName { get; set; }
        public string AppointmentTime { get; set; }
        public string ActivityID { get; set; }
        public string BroadcastSubject { get; set; }
        public string ToSendTo { get; set; }

        [NotMapped]
        public bool IsOk => ProcessedOn.HasValue && string.IsNullOrEmpty(this.ProcessingError);

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, this needs either an address containing "@" with
        /// the email error text, or one without "@" with the number error text. ToSendTo must be
        /// non-null.
        /// </summary>
        [NotMapped]
        public bool IsCorrectEnabled => ProcessedOn.HasValue && !string.IsNullOrEmpty(this.ProcessingError) &&
                    (ToSendTo.Contains("@") && ProcessingError.Contains("emails empty or not valid")
                    || !ToSendTo.Contains("@") && ProcessingError.Contains("Please check the number"));

        /// <summary>
        /// Entity does not have captions any more and we disable it in case of broadcasts, but keep in card messages
        /// </summary>
        [NotMapped]
        public bool IsResendEnabled => ((ProcessedOn > DateTime.Today.AddDays(-14)
                    || (!this.ProcessedOn.HasValue && TimeStamp < DateTime.Now.AddMinutes(-30))) && RefObject != "Broadcast");

    }
}
