/*
 * Holds one governance report's date, identity and three decimal payment totals for an input file,
 * with its conversion detail rows in a HashSet that the constructor starts empty.
 * TotalPaymentAmount is stored, not computed from the monthly and conversion amounts, so nothing
 * here keeps the three in agreement.
 */
namespace Veldenia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class McedtGenericGovernanceReportFile
    {
        public McedtGenericGovernanceReportFile()
        {
            this.McedtGovernanceConversionDetails = new HashSet<McedtGovernanceConversionDetail>();
        }
        public int Id { get; set; }
        public int InputFileId { get; set; }
        public System.DateTime ReportingDate { get; set; }
        public string GovernanceNum { get; set; }
        public string GovernanceName { get; set; }
        public decimal MonthlyPaymentAmount { get; set; }
        public decimal TotalConversionPaymentAmount { get; set; }
        public decimal TotalPaymentAmount { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<McedtGovernanceConversionDetail> McedtGovernanceConversionDetails { get; set; }
        public virtual McedtInputFile McedtInputFile { get; set; }
    }
}
