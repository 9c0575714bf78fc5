/*
 * Groups claim errors under one batch header that belongs to a claim error report file. The
 * constructor starts McedtClaimErrors as an empty HashSet, so errors can be added to a new header
 * straight away.
 */
namespace Veldenia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class McedtBatchClaimError
    {
        public McedtBatchClaimError()
        {
            this.McedtClaimErrors = new HashSet<McedtClaimError>();
        }
        public int Id { get; set; }
        public int ClaimErrorReportFileId { get; set; }
        public string MOHOfficeCode { get; set; }
        public string OperatorNumber { get; set; }
        public string GroupNumber { get; set; }
        public string ProviderNumber { get; set; }
        public string SpecialtyCode { get; set; }
        public string StationNumber { get; set; }
        /// <summary>
        /// Not nullable, so a header whose process date was never set carries DateTime.MinValue.
        /// </summary>
        public System.DateTime ClaimProcessDate { get; set; }
    
        public virtual McedtClaimErrorReportFile McedtClaimErrorReportFile { get; set; }
        public virtual ICollection<McedtClaimError> McedtClaimErrors { get; set; }
    }
}
