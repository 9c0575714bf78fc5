/*
 * Queued outgoing message entity carrying its attachments. It stores the delivery type as text and
 * exposes an enum view of that text. IsBroadcast marks queue rows whose reference points at a
 * broadcast. The constructor initialises the attachment set so a new row can take attachments
 * before it is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.Attributes;
using Veldenia.Models.Enums;

namespace Veldenia.Models
{
    public partial class EM_EmailQueue
    {
        [NotMapped]
        [Sort("DeliveryType")]
        public DeliveryType EnumDeliveryType
        {
            get
            {
                // Unparsable or null DeliveryType text yields the enum's default value, because
                // the TryParse result is not checked.
                Enum.TryParse(this.DeliveryType, out DeliveryType result);
                return result;
            }
            set
            {
                DeliveryType = value.ToString();
            }
        }

        /// <summary>
        /// True only when RefID has a value and RefObject equals "Broadcast" exactly, using a
        /// case-sensitive ordinal comparison.
        /// </summary>
        [NotMapped]
        public bool IsBroadcast => (this.RefID != null) && RefObject == "Broadcast";

        public EM_EmailQueue()
        {
            // Initialising the set lets attachments be added to a new row before Entity Framework
            // loads or saves it.
            this.EM_EmailAttachments = new HashSet<EM_EmailAttachments>();
        }

        #region Properties
    public long ID { get; set; }
        public string SendTo { get; set; }
        public string EmailBody { get; set; }
        public string EmailSubject { get; set; }
        public string UniqueKey { get; set; }
        public string RefObject { get; set; }
        public Nullable<int> RefID { get; set; }
        public System.DateTime Created { get; set; }
        public byte TTL { get; set; }
        public Nullable<double> ClientID { get; set; }
        public Nullable<System.DateTime> ProcessedOn { get; set; }
        public string ProcessingError { get; set; }
        public string EventType { get; set; }
        public string DeliveryType { get; set; }
        public string AppIds { get; set; }
        public Nullable<int> MessageIdSms { get; set; }
    
        public virtual ICollection<EM_EmailAttachments> EM_EmailAttachments { get; set; }
        #endregion
}
}
