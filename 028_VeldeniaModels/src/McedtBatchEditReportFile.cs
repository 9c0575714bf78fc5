/*
 * Holds one batch edit report's header fields for an input file, along with its report lines and
 * linked claim file batches, which the constructor starts as empty HashSets. The header's
 * MicroStart, MicroEnd, MicroType, count and EditMessage fields have the same names and types as
 * those on each McedtBatchEditReportLine, but nothing here copies or totals them across.
 */
namespace Veldenia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class McedtBatchEditReportFile
    {
        public McedtBatchEditReportFile()
        {
            this.McedtBatchEditReportLines = new HashSet<McedtBatchEditReportLine>();
            this.McedtClaimFileBatches = new HashSet<McedtClaimFileBatch>();
        }
        public int Id { get; set; }
        public int InputFileId { get; set; }
        public string BatchNumber { get; set; }
        public string OperatorNumber { get; set; }
        public System.DateTime BatchCreateDate { get; set; }
        public string BatchSeqNumber { get; set; }
        public string GroupNumber { get; set; }
        public string ProviderNumber { get; set; }
        public System.DateTime BatchProcessDate { get; set; }
        public string MicroStart { get; set; }
        public string MicroEnd { get; set; }
        public string MicroType { get; set; }
        public int NumberOfClaims { get; set; }
        public int NumberOfRecords { get; set; }
        public string EditMessage { get; set; }
        /// <summary>
        /// A plain bool, so a report on which it was never set reads as false.
        /// </summary>
        public bool IsRejected { get; set; }
        public string Name { get; set; }
    
        public virtual McedtInputFile McedtInputFile { get; set; }
        public virtual ICollection<McedtBatchEditReportLine> McedtBatchEditReportLines { get; set; }
        public virtual ICollection<McedtClaimFileBatch> McedtClaimFileBatches { get; set; }
    }
}
