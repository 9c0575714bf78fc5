/*
 * Holds one row carrying a ReportID, placed by gPartNo and gRowOrder, with minute and week counts
 * and the AttendantCareServices_Item_Approved_ values for one ACSItemID.
 */
namespace Veldenia.Models
{
    using System;
    
    public partial class FORM1_Parts123
    {
        public double ReportID { get; set; }
        /// <summary>
        /// A byte, so part numbers are limited to the range 0 to 255.
        /// </summary>
        public byte gPartNo { get; set; }
        public int gRowOrder { get; set; }
        public int NumberOfMin { get; set; }
        public int TxWeeks { get; set; }
        public string ACSItemID { get; set; }
        public Nullable<double> AttendantCareServices_Item_Approved_Minutes { get; set; }
        public Nullable<double> AttendantCareServices_Item_Approved_TimesPerWeek { get; set; }
        public Nullable<double> AttendantCareServices_Item_Approved_TotalMinutes { get; set; }
        public string AttendantCareServices_Item_Approved_ReasonCode { get; set; }
        public string AttendantCareServices_Item_Approved_ReasonDescription { get; set; }
        public Nullable<byte> AttendantCareServices_Item_Approved_IsItemDeclined { get; set; }
    }
}
