/*
 * Holds one row of an OCF listing: the document's identity, status and dates, the client, the
 * treatment provider, the applicant and insurer names, the totals and several flags. StatusDate
 * and OcfTypeList are computed on each read from the other properties.
 */
using System;

namespace Hcai.Models
{
    public class HcaiTableLineItem
    {
        public string OCFType { get; set; }
        public long OCFID { get; set; }
        public int OCFStatus { get; set; }
        public DateTime DocumentDate { get; set; }
        public DateTime? RecordDate { get; set; }
        /// <summary>
        /// Adds the clock time of StatusTime to StatusDay and ignores StatusTime's date, so
        /// StatusDay at midnight and a StatusTime reading 14:30 give that day at 14:30.
        /// </summary>
        public DateTime StatusDate => StatusDay.Add(StatusTime.TimeOfDay);
        public DateTime StatusDay { get; set; }
        public DateTime StatusTime { get; set; }
        public bool Archived { get; set; }
        public double client_id { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
        public string CaseID { get; set; }
        public bool IsEhc { get; set; }

        public double? TpId { get; set; }

        public string TpName { get; set; }

        public int TpOcfStatus { get; set; }

        public string MVAAFirstName { get; set; }

        public string MVAALastName { get; set; }

        public string MVAInsName { get; set; }

        public double Total { get; set; }

        public string InvoiceVersion { get; set; }

        public double ATotal { get; set; }

        public int? PlanNo { get; set; }

        public int? NumberOfDays { get; set; }

        public bool IsYellow { get; set; }

        public string CategoryName { get; set; }

        public DateTime? MinSentDate { get; set; }

        public string HCAINumber { get; set; }
        public bool LockStatus { get; set; }

        public string EHC1CompanyName { get; set; }

        public string EHC2CompanyName { get; set; }
        public string ErrorMsg { get; set; }
        /// <summary>
        /// Upper-cases OCFType on every read, so it throws when OCFType is null.
        /// </summary>
        public string OcfTypeList => OCFType.ToUpper();
    }
}
