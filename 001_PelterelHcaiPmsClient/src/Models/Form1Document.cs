using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Document;
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// Form 1 (attendant care assessment) document.
    /// </summary>
    [Serializable]
    public class Form1Document : DocumentBase
    {
        /// <summary>
        /// HCAI attribute name: "Assessment_Date"
        /// Format string [8..8]
        /// </summary>
        public DateTime? AssessmentDate { get; set; }

        /// <summary>
        /// HCAI attribute name: "First_Assessment"
        /// Format string [1..1]
        /// Y = Yes
        /// N = No
        /// U = Unknown
        /// </summary>
        public FlagWithUnknown? FirstAssessment { get; set; }

        /// <summary>
        /// HCAI attribute name: "Last_Assessment_Date"
        /// Format string [8..8]
        /// </summary>
        public DateTime? LastAssessmentDate { get; set; }

        /// <summary>
        /// HCAI attribute name: "Current_Monthly_Allowance"
        /// Format decimal 8(2)
        /// </summary>
        public decimal? CurrentMonthlyAllowance { get; set; }

        /// <summary>
        /// HCAI attribute name: "InsurerExamination"
        /// Format string [1..1]
        /// </summary>
        public FlagEnum? InsurerExamination { get; set; }

        /// <summary>
        /// HCAI attribute name: "Header_FormVersion"
        /// Format string [1..1]
        /// </summary>
        public string FormVersion { get; set; }

        /// <summary>
        /// HCAI attribute name: "Part1_HourlyRate" format 8(2)
        /// Format decimal 8(2)
        /// </summary>
        public decimal Part1HourlyRate { get; set; }

        /// <summary>
        /// HCAI attribute name: "Part2_HourlyRate" format 8(2)
        /// Format decimal 8(2)
        /// </summary>
        public decimal Part2HourlyRate { get; set; }

        /// <summary>
        /// HCAI attribute name: "Part3_HourlyRate" format 8(2)
        /// Format decimal 8(2)
        /// </summary>
        public decimal Part3HourlyRate { get; set; }

        /// <summary>
        /// The insureds qualified health practitioner 
        /// </summary>
        public Assessor Assessor { get; set; } = new Assessor();

        /// <summary>
        /// Details of amounts payable for attendant and/or non-professional services
        /// </summary>
        public IList<AttendantCareServices> AttendantCareServices { get; set; } = new List<AttendantCareServices>();


        /// <summary>
        /// Runs after the DocumentBase constructor, so OCFVersion 1 replaces the base value of 6.
        /// </summary>
        public Form1Document()
        {
            OCFVersion = 1;
            HCAI_Document_Type = DocumentType.AACN;
            FormVersion = "1";
        }
    }
}
