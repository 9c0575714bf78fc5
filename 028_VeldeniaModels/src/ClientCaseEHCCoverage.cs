/*
 * Holds one extended health coverage record for a case as a flat set of properties with no
 * behaviour: the EHC-prefixed group describes the insurer and policy holder, the Adj-prefixed
 * group an adjuster, and RefSalutation through RefInitial a named person.
 */
using System;

namespace Veldenia.Models
{
    public class ClientCaseEHCCoverage
    {
        /// <summary>
        /// Status values; 1 is an active coverage.
        /// </summary>
        public enum CoverageStatus : byte
        {
            /// <summary>
            /// Only this member is defined, so any other stored Status value casts to an unnamed
            /// CoverageStatus value.
            /// </summary>
            Active = 1
        }

        public decimal RecordID { get; set; }
        public string CaseID { get; set; }
        public double? YearStart { get; set; }
        public string EHCCompanyName { get; set; }
        public string EHCAddress { get; set; }
        public string EHCCity { get; set; }
        public string EHCProvince { get; set; }
        public string EHCPostalCode { get; set; }
        public string EHCCountry { get; set; }
        public string EHCTel { get; set; }
        public string EHCFax { get; set; }
        public string EHCIDCertNo { get; set; }
        public string EHCPGroupNo { get; set; }
        public short? EHCPolicyHolder { get; set; }
        public string EHCFirstName { get; set; }
        public string EHCLastName { get; set; }
        public DateTime? EHCDOB { get; set; }
        /// <summary>
        /// Held as a nullable double, unlike the string EHC1TPID and EHC2TPID on Client_Case, so
        /// copying between the two classes needs a conversion.
        /// </summary>
        public double? EHCTPID { get; set; }
        public double? EHCTPContactID { get; set; }
        public string EHCClaimForm { get; set; }
        public string WhichEHC { get; set; }
        /// <summary>
        /// Nullable byte matching the enum's underlying type, so a non-null value casts straight to
        /// CoverageStatus; for example, 1 becomes Active, while null has no enum equivalent.
        /// </summary>
        public byte? Status { get; set; }
        public decimal? EHCBatchID { get; set; }
        public decimal? RefRecordID { get; set; }
        public double? AdjThirdPartyID { get; set; }
        public string AdjCompanyName { get; set; }
        public string AdjClaimNo { get; set; }
        public string AdjFirstName { get; set; }
        public string AdjLastName { get; set; }
        public string AdjTel { get; set; }
        public string AdjExt { get; set; }
        public string AdjFax { get; set; }
        public string AdjEmail { get; set; }
        public string AdjNote { get; set; }
        public string PatientID { get; set; }
        public string cmbRelationshipToPH { get; set; }
        public string cmbPHDependant { get; set; }
        public string EHCInitial { get; set; }
        public string RefSalutation { get; set; }
        public string RefFirstName { get; set; }
        public string RefLastName { get; set; }
        public string RefInitial { get; set; }
    }//class ClientCaseEHCCoverage
}
