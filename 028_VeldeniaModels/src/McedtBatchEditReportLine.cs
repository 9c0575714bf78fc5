/*
 * Holds one line of a batch edit report, tied to its parent both by BatchEditReportFileId and by
 * the McedtBatchEditReportFile reference. These are separate properties, so setting one leaves the
 * other unchanged.
 */
namespace Veldenia.Models
{
    public partial class McedtBatchEditReportLine
    {
        public int Id { get; set; }
        public int BatchEditReportFileId { get; set; }
        public string MicroStart { get; set; }
        public string MicroEnd { get; set; }
        public string MicroType { get; set; }
        public int NumberOfClaims { get; set; }
        public int NumberOfRecords { get; set; }
        public string EditMessage { get; set; }
    
        public virtual McedtBatchEditReportFile McedtBatchEditReportFile { get; set; }
    }
}
