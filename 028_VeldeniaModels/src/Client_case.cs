/*
 * Maps one client case row: identity and dates, two inline extended health coverage slots, motor
 * vehicle, legal and other claim details, and navigation collections to invoices, paperwork,
 * programs, charges and payments. The constructor fills every collection with an empty HashSet so
 * a new case can take child items at once, and the virtual navigation properties allow
 * lazy-loading proxies. CaseInfo is the one computed value and is kept out of the database mapping
 * by [NotMapped].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class Client_Case : AbstractEntity
    {
        public Client_Case()
        {
            // Collections start empty rather than null, so code that adds or counts children on a
            // fresh case needs no null check.
            this.InvoceGeneralInfoes = new HashSet<InvoceGeneralInfo>();
            this.PaperWorks = new HashSet<PaperWork>();
            this.EXRC_Program = new HashSet<EXRC_Program>();
            ClientCaseCharges = new HashSet<ClientCaseCharge>();
            PaymentInfoes = new HashSet<PaymentInfo>();
        }
    
        /// <summary>
        /// Stored as a nullable double, like the other numeric identifiers such as ReferralID and
        /// LegalRepID, so comparisons against integer keys need a conversion.
        /// </summary>
        public Nullable<double> client_id { get; set; }
        public string CaseID { get; set; }
        public string CaseType { get; set; }
        public Nullable<System.DateTime> OpenDate { get; set; }
        public Nullable<System.DateTime> CloseDate { get; set; }
        public Nullable<int> CaseStatus { get; set; }
        public Nullable<System.DateTime> DOL { get; set; }
        public Nullable<double> ReferralID { get; set; }
        public string RName { get; set; }
        public string FDRName { get; set; }
        public string FDRTel { get; set; }
        public string OHIP { get; set; }
        /// <summary>
        /// First coverage slot. The EHC2 group below repeats the same fields, and both mirror the
        /// per-record properties of ClientCaseEHCCoverage apart from type differences such as TPID
        /// being a string here.
        /// </summary>
        public string EHC1CompanyName { get; set; }
        public string EHC1Address { get; set; }
        public string EHC1City { get; set; }
        public string EHC1Province { get; set; }
        public string EHC1PostalCode { get; set; }
        public string EHC1Country { get; set; }
        public string EHC1Tel { get; set; }
        public string EHC1Fax { get; set; }
        public string EHC1IDCertNo { get; set; }
        public string EHC1PGroupNo { get; set; }
        public Nullable<short> EHC1PolicyHolder { get; set; }
        public string EHC1FirstName { get; set; }
        public string EHC1LastName { get; set; }
        public string EHC1TPID { get; set; }
        public Nullable<double> EHC1TPContactID { get; set; }
        public Nullable<System.DateTime> EHC1DOB { get; set; }
        public string EHC2CompanyName { get; set; }
        public string EHC2Address { get; set; }
        public string EHC2City { get; set; }
        public string EHC2Province { get; set; }
        public string EHC2PostalCode { get; set; }
        public string EHC2Country { get; set; }
        public string EHC2Tel { get; set; }
        public string EHC2Fax { get; set; }
        public string EHC2IDCertNo { get; set; }
        public string EHC2PGroupNo { get; set; }
        public Nullable<short> EHC2PolicyHolder { get; set; }
        public string EHC2FirstName { get; set; }
        public string EHC2LastName { get; set; }
        public string EHC2TPID { get; set; }
        public Nullable<double> EHC2TPContactID { get; set; }
        public Nullable<System.DateTime> EHC2DOB { get; set; }
        /// <summary>
        /// Motor vehicle claim details, followed by the adjuster fields and the company address.
        /// MVAContactID and MVATPBranchID are numeric, while MVATPID is a string.
        /// </summary>
        public string MVAClaimNo { get; set; }
        public string MVAPolicyNo { get; set; }
        public Nullable<short> MVAPolicyHolder { get; set; }
        public string MVAFirstName { get; set; }
        public string MVALastName { get; set; }
        public string MVAAdjFirstName { get; set; }
        public string MVAAdjLastName { get; set; }
        public string MVAAdjTel { get; set; }
        public string MVAAdjFax { get; set; }
        public string MVAAdjExt { get; set; }
        public string MVACompanyName { get; set; }
        public string MVAAddress { get; set; }
        public string MVACity { get; set; }
        public string MVAProvince { get; set; }
        public string MVAPostalCode { get; set; }
        public string MVACountry { get; set; }
        public string MVATPID { get; set; }
        public Nullable<double> MVAContactID { get; set; }
        public string SAndFClaimNo { get; set; }
        public string SAndFFileNo { get; set; }
        public string WSIBClaimNo { get; set; }
        /// <summary>
        /// Legal representative contact data. LegalRepID is numeric, and the company, name and
        /// phone are stored as text beside it.
        /// </summary>
        public string LegalRepCompanyName { get; set; }
        public string LegalRepName { get; set; }
        public string LegalRepPhone { get; set; }
        public Nullable<double> LegalRepID { get; set; }
        public Nullable<double> CaseCounter { get; set; }
        public string MVAInsurerHCAIID { get; set; }
        public string MVABranchHCAIID { get; set; }
        public Nullable<double> MVATPBranchID { get; set; }
        public string EHC1ClaimForms { get; set; }
        public string EHC2ClaimForms { get; set; }
        public string WSIBAdjFirstName { get; set; }
        public string WSIBAdjLastName { get; set; }
        public string WSIBTel { get; set; }
        public string WSIBFax { get; set; }
        public string LegalRepFax { get; set; }
        public string MVAAdjCompanyName { get; set; }
        public Nullable<double> MVAAdjTPID { get; set; }
        public string MVAAdjClaimNo { get; set; }
        public string MVAAdjEmail { get; set; }
        public string MVAAdjNote { get; set; }
        public Nullable<double> dRefProviderID { get; set; }
        public string dRefProviderName { get; set; }
        public string dRefProviderNo { get; set; }
        public string dBillingProviderID { get; set; }
        public string dBillingProviderName { get; set; }
        public string dServiceLocator { get; set; }
        public string dMasterKey { get; set; }
        public Nullable<byte> OverrideAppt { get; set; }
        public string FDEmail { get; set; }
        public string FDFax { get; set; }
        public string DischargeReason { get; set; }
        public Nullable<System.DateTime> RecordCreationDate { get; set; }
        public string LegalRepFileNo { get; set; }
        public string LegalRepEmail { get; set; }
        /// <summary>
        /// These navigation collections are created by the constructor. Client is the only
        /// single-object navigation and is not initialized there, so it stays null until it is set
        /// or loaded.
        /// </summary>
        public virtual ICollection<InvoceGeneralInfo> InvoceGeneralInfoes { get; set; }
        public virtual ICollection<PaperWork> PaperWorks { get; set; }
        public virtual ICollection<EXRC_Program> EXRC_Program { get; set; }
        public virtual ICollection<ClientCaseCharge> ClientCaseCharges { get; set; }
        public virtual Client Client { get; set; }
        public virtual ICollection<PaymentInfo> PaymentInfoes { get; set; }

        /// <summary>
        /// Built from CaseID and CaseType, dropping everything in CaseID from the first underscore
        /// on. CaseID "A12_3" with CaseType "MVA" gives "A12 (MVA)", a CaseID without an underscore
        /// is used whole, and "A_B_C" gives "A (MVA)". CaseID must be non-null because Contains is
        /// called on it directly; a null CaseType leaves empty parentheses, as in "A12 ()".
        /// </summary>
        [NotMapped]
        public string CaseInfo => (CaseID.Contains('_') ? CaseID.Split('_')[0] : CaseID) + " (" + CaseType + ")";
    }
}
