/*
 * Holds one batch reject message for an input file, with its reason, type, record image and dates,
 * plus the linked claim file batches in a HashSet that the constructor starts empty.
 */
namespace Veldenia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class McedtBatchRejectMessageFile
    {
        public McedtBatchRejectMessageFile()
        {
            this.McedtClaimFileBatches = new HashSet<McedtClaimFileBatch>();
        }
        public int Id { get; set; }
        public int InputFileId { get; set; }
        public string MessageReason { get; set; }
        /// <summary>
        /// Nullable, so a message with no length value stays null rather than 0.
        /// </summary>
        public Nullable<int> InvalidRecordLength { get; set; }
        public string MessageType { get; set; }
        public string RecordImage { get; set; }
        public string ProviderFileName { get; set; }
        public System.DateTime MailFileDateTime { get; set; }
        public System.DateTime ProcessDate { get; set; }
        public string Name { get; set; }
    
        public virtual McedtInputFile McedtInputFile { get; set; }
        public virtual ICollection<McedtClaimFileBatch> McedtClaimFileBatches { get; set; }
    }
}
