/*
 * Ties an input file to its batch claim errors. The constructor starts McedtBatchClaimErrors as an
 * empty HashSet, so a new report can take errors without a null check.
 */
namespace Veldenia.Models
{
    using System.Collections.Generic;
    
    public partial class McedtClaimErrorReportFile
    {
        public McedtClaimErrorReportFile()
        {
            this.McedtBatchClaimErrors = new HashSet<McedtBatchClaimError>();
        }
        public int Id { get; set; }
        public int InputFileId { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<McedtBatchClaimError> McedtBatchClaimErrors { get; set; }
        public virtual McedtInputFile McedtInputFile { get; set; }
    }
}
