/*
 * Holds the result of fetching a single facility. It has the same fields as FacilityLineModel plus
 * an Error at the front, so code that copies between the two types must keep both field lists in
 * step.
 */
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class FacilityResultModel
    {
        /// <summary>
        /// Null unless set; callers should check it, for example with HasErrors, before they rely
        /// on the facility fields.
        /// </summary>
        public ErrorResult Error { get; set; }
        public Enums.FlagEnum Lock_Payable_Flag { get; set; }
        public string MakeChequePayableText { get; set; }
        public string Authorizing_Officer_Title { get; set; }
        public string Authorizing_Officer_Last_Name { get; set; }
        public string Authorizing_Officer_First_Name { get; set; }
        public string Authorizing_Officer_Email { get; set; }
        public string Fax_Number { get; set; }
        public string Telephone_Number { get; set; }
        public string Telephone_Extension { get; set; }
        public string AISI_Facility_Number { get; set; }
        public string Corporation_Number { get; set; }
        public string Service_Postal_Code { get; set; }
        public string Service_Province { get; set; }
        /// <summary>
        /// The start date is not nullable and is DateTime.MinValue if unset, while the end date is
        /// null when absent.
        /// </summary>
        public DateTime Facility_Start_Date { get; set; }
        public string Service_City { get; set; }
        public string Service_Address_Line_1 { get; set; }
        public string Service_Address_Line_2 { get; set; }
        public Enums.FlagEnum SameServiceAddress { get; set; }
        public string Billing_Postal_Code { get; set; }
        public string Billing_Province { get; set; }
        public string Billing_City { get; set; }
        public string Billing_Address_Line_2 { get; set; }
        public string Billing_Address_Line_1 { get; set; }
        public string Facility_Name { get; set; }
        /// <summary>
        /// The registry ID is an int, so it must be turned into a string to fill FacilityModel or
        /// FacilityUpdateModel.
        /// </summary>
        public int HCAI_Facility_Registry_ID { get; set; }
        public DateTime? Facility_End_Date { get; set; }
        public ContactInfo ContactOneInfo { get; set; }
        public ContactInfo ContactTwoInfo { get; set; }
        /// <summary>
        /// The contacts and both lists have no initializers and stay null until filled.
        /// </summary>
        public IList<ProviderLineModel> Providers { get; set; }
        public IList<FacilityLicenseLineModel> FacilityLicenses { get; set; }
    }
}
