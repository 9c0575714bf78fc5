/*
 * Holds the stored columns of an EHC eClaim as Entity Framework maps them. These are the message
 * ids for sending, nullifying and the reply; the provider, payee and referral details; two EHC
 * relationship pairs; the predetermination identifiers; and the sent and reply dates. The partial
 * class continues in a display half whose NotMapped members read these columns. ReferralName and
 * ReferralAddress are built from the Referral fields, and NotifyIsResultOfAccident writes
 * IsResultOfAccident.
 */
using System;

namespace Veldenia.Models
{
    public partial class EClaimsEHCInvoice : AbstractLayer.AbstractEntity
    {
        public double InvoiceID { get; set; }
        public string MessageId { get; set; }
        public string NullifyMessageId { get; set; }
        public string ResponseMessageId { get; set; }
        public string DeliveryStatus { get; set; }
        public string AccidentType { get; set; }
        public string PolicyType { get; set; }
        public string ServiceRenderedLocation { get; set; }
        public string ProvincialMedicalPlan { get; set; }
        public string ProviderLicensingBodyId { get; set; }
        public string ProviderPIN { get; set; }
        public string ProviderWIN { get; set; }
        public string ProviderFistName { get; set; }
        public string ProviderLastName { get; set; }
        public string ProviderStreet { get; set; }
        public string ProviderCity { get; set; }
        public string ProviderProvince { get; set; }
        public string ProviderPostal { get; set; }
        public string ProviderCountry { get; set; }
        public string ProviderSpecialty { get; set; }
        public string PayeeType { get; set; }
        public string PayeeFistName { get; set; }
        public string PayeeLastName { get; set; }
        public string PayeeInitial { get; set; }
        public string PayeeStreet { get; set; }
        public string PayeeCity { get; set; }
        public string PayeeProvince { get; set; }
        public string PayeePostal { get; set; }
        public string PayeeCountry { get; set; }
        public string PayeePhone { get; set; }
        public string PayeeEmail { get; set; }
        /// <summary>
        /// GetReferralName joins the salutation, first name and last name with spaces. When all
        /// three are null it gets two spaces, which it turns into an empty string. The Solutation
        /// and Fist spellings are the column names, and the display half reads the columns by these
        /// exact names.
        /// </summary>
        public string ReferralSolutation { get; set; }
        public string ReferralFistName { get; set; }
        public string ReferralLastName { get; set; }
        public string ReferralInitial { get; set; }
        /// <summary>
        /// GetReferralAddress uses only the street, city, province and postal code; the country,
        /// initial and specialty are left out of ReferralAddress.
        /// </summary>
        public string ReferralStreet { get; set; }
        public string ReferralCity { get; set; }
        public string ReferralProvince { get; set; }
        public string ReferralPostal { get; set; }
        public string ReferralCountry { get; set; }
        public string ReferralSpecialty { get; set; }
        public string EHC1PersonalRelationshipType { get; set; }
        public string EHC1RelationshipToPolicyHolder { get; set; }
        public string EHC2PersonalRelationshipType { get; set; }
        public string EHC2RelationshipToPolicyHolder { get; set; }
        public string PredAdjudicatedResultsIdentifierOID { get; set; }
        public string PredAdjudicatedResultsIdentifierEXT { get; set; }
        public DateTime? DateOfLoss { get; set; }
        public DateTime? InvoiceSentDate { get; set; }
        public DateTime? InvoiceReplyDate { get; set; }
        public int? ProviderRegistrationId { get; set; }
        public double? PredId { get; set; }
        public bool IsParsed { get; set; }
        public bool IsTermsAndConditionsAccepted { get; set; }
        /// <summary>
        /// Writing this property directly raises no change notice; bindings go through
        /// NotifyIsResultOfAccident instead.
        /// </summary>
        public bool IsResultOfAccident { get; set; }

        /// <summary>
        /// Virtual, so Entity Framework can lazy-load the EHCInvoice when proxies are enabled.
        /// </summary>
        public virtual EHCInvoice EHCInvoice { get; set; }
    }
}
