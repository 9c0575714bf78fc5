/*
 * Records one claim file batch sent through a mailbox: file and batch sequence numbers, provider
 * details, the covered date range and total fee, and upload, delivery, rejection and deletion
 * state. Its logs and billable items are child collections. The response is reached through either
 * an edit report file or a reject message file, and RejectReason and ResponseFileName read
 * whichever of the two is attached. SpecialtyFull is held only in memory and is not set anywhere
 * in this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class McedtClaimFileBatch : AbstractEntity
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public string CreatedBy { get; set; }
        public string ErrorMessage { get; set; }
        public int FileSeqNumber { get; set; }
        public string FileName { get; set; }
        public DateTime CreationDate { get; set; }
        public bool IsDeleted { get; set; }
        public int BatchSeqNumber { get; set; }
        public string GroupOrLaboratoryLicenseNumber { get; set; }
        public int HealthCareProviderNumber { get; set; }
        public string Specialty { get; set; }
        public string ProviderName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal TotalFee { get; set; }
        public bool IsUploaded { get; set; }
        public DateTime? LastAttempt { get; set; }
        public int NumberOfAttempts { get; set; }
        public string ResourceId { get; set; }
        public DateTime? SentOn { get; set; }
        public DateTime? SubmitOn { get; set; }
        public DateTime? DeliveredOn { get; set; }
        public bool IsRejected { get; set; }
        /// <summary>
        /// Plain nullable ids kept next to the two response navigations below; the computed
        /// properties read only the navigations, not these ids.
        /// </summary>
        public int? ResponceFileId { get; set; }
        public int? RejectFileId { get; set; }
        public bool StaleDated { get; set; }
        public int Status { get; set; }
        public DateTime? ResponceDate { get; set; }
        public DateTime? DeletedDate { get; set; }
        public int MailboxId { get; set; }

        public virtual ICollection<McedtClaimFileLog> McedtClaimFileLogs { get; set; }
        public virtual ICollection<McedtBillableItem> McedtBillableItems { get; set; }

        public virtual McedtBatchEditReportFile McedtBatchEditReportFile { get; set; }
        public virtual McedtBatchRejectMessageFile McedtBatchRejectMessageFile { get; set; }
        public virtual OhipEdtMailbox OhipEdtMailbox { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        public McedtClaimFileBatch()
        {
            // Only the two collections are created. The single-object navigations start null,
            // which is what the computed properties below test for.
            McedtClaimFileLogs = new HashSet<McedtClaimFileLog>();
            McedtBillableItems = new HashSet<McedtBillableItem>();
        }

        /// <summary>
        /// SpecialtyFull
        /// </summary>
        [NotMapped]
        public string SpecialtyFull { get; set; }

        /// <summary>
        /// RejectReason
        /// </summary>
        [NotMapped]
        public string RejectReason
        {
            get
            {
                // The edit report wins when both response files are attached, and with neither
                // attached the result is an empty string. It can still be null if the chosen
                // file's text is null.
                if (this.McedtBatchEditReportFile != null)
                    return this.McedtBatchEditReportFile.EditMessage;

                if (this.McedtBatchRejectMessageFile != null)
                    return this.McedtBatchRejectMessageFile.MessageReason;

                return string.Empty;
            }
        }

        /// <summary>
        /// ResponseFileName
        /// </summary>
        [NotMapped]
        public string ResponseFileName
        {
            get
            {
                // Uses the same priority as RejectReason, so the name and the reason come from the
                // same file.
                if (this.McedtBatchEditReportFile != null)
                    return this.McedtBatchEditReportFile.Name;

                if (this.McedtBatchRejectMessageFile != null)
                    return this.McedtBatchRejectMessageFile.Name;

                return string.Empty;
            }
        }
    }
}
