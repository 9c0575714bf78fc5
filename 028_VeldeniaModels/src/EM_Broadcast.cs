/*
 * Broadcast email definition entity holding its files and recipients. It has no
 * change-notification base class. The unmapped members compute display text and flags from the
 * mapped columns. EnumDeliveryType converts between the stored DeliveryType string and the enum.
 * IsBad and Errors exist only in memory.
 */
using Veldenia.Models.Enums;
using System.ComponentModel.DataAnnotations.Schema;
using System;
using System.Collections.Generic;


namespace Veldenia.Models
{
    public partial class EM_Broadcast
    {
        /// <summary>
        /// Pluralises by count: 1 gives "1 recipient", while 0 or 3 give "0 recipients" and "3
        /// recipients". It relies on the collection being non-null, which the constructor ensures
        /// unless the collection is later replaced with null.
        /// </summary>
        [NotMapped]
        public string RecipientsCount => $"{EM_BroadcastRecipients.Count} recipient{(EM_BroadcastRecipients.Count == 1 ? "" : "s")}";

        /// <summary>
        /// InvoiceID is a non-nullable double, so 0 or below means no invoice. Both flags can be
        /// true at once.
        /// </summary>
        [NotMapped]
        public bool IsInvoiceBroadcast => InvoiceID > 0;

        [NotMapped]
        public bool IsReportBroadcast => ReportId != null;

        [NotMapped]
        public DeliveryType EnumDeliveryType
        {
            get
            {
                // The TryParse result is ignored. Null, empty or unrecognised text leaves the
                // enum's default value, and matching is case-sensitive. The setter stores the
                // member name, so a round trip through a named value gives the same text.
                Enum.TryParse(this.DeliveryType, out DeliveryType result);
                return result;
            }
            set
            {
                DeliveryType = value.ToString();
            }
        }

        /// <summary>
        /// Unmapped flag and message text kept only on the in-memory object.
        /// </summary>
        [NotMapped]
        public bool IsBad { get; set; }

        [NotMapped]
        public string Errors { get; set; }

        /// <summary>
        /// Starts both collections empty so the count and adds work on a new, unsaved broadcast.
        /// </summary>
        public EM_Broadcast()
        {
            this.EM_BroadcastFiles = new HashSet<EM_BroadcastFiles>();
            this.EM_BroadcastRecipients = new HashSet<EM_BroadcastRecipients>();
        }

        #region Properties
    public int ID { get; set; }
        public string Description { get; set; }
        public System.DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public byte Status { get; set; }
        public string Schedule { get; set; }
        public Nullable<System.DateTime> LastRunDate { get; set; }
        public Nullable<bool> LastRunSuccess { get; set; }
        public string EmailFrom { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBodyHtml { get; set; }
        public string EmailSubjectPlainText { get; set; }
        public double InvoiceID { get; set; }
        public string DeliveryType { get; set; }
        public Nullable<double> ReportId { get; set; }
    
        public virtual ICollection<EM_BroadcastFiles> EM_BroadcastFiles { get; set; }
        public virtual ICollection<EM_BroadcastRecipients> EM_BroadcastRecipients { get; set; }
        #endregion
}
}
