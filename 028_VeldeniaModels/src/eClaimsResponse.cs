/*
 * Holds one parsed response message for a claim. It carries message and invoice identifiers, the
 * acknowledgement code, and patient, payee, payor, adjudication, insurer, provider, policy and
 * policy holder details, plus notes and an event ID. Every scalar field is a string, including
 * dates and amounts, so any comparison, sorting or sum needs the caller to parse the values first.
 * Errors, caused issues and line items hang off the response as child collections. Each child
 * points back through ResponseId and an eClaimsResponse navigation property.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eClaimsResponse
    {
        /// <summary>
        /// Creates all three child collections empty, so a response with no errors, issues or items
        /// still has non-null sets to enumerate.
        /// </summary>
        public eClaimsResponse()
        {
            this.eClaimsResponseErrors = new HashSet<eClaimsResponseError>();
            this.eClaimsResponseCauseds = new HashSet<eClaimsResponseCaused>();
            this.eClaimsResponseItems = new HashSet<eClaimsResponseItem>();
        }

        /// <summary>
        /// Integer key, matched by ResponseId on each child record.
        /// </summary>
        public int Id { get; set; }
        public string DocumentType { get; set; }
        public string MessageId { get; set; }
        public string RequestMessageId { get; set; }
        public string InvoiceId { get; set; }
        public string ReportId { get; set; }
        /// <summary>
        /// Dates such as this one are plain text, so comparing two responses by date as strings
        /// only orders correctly if both use the same fixed-width format.
        /// </summary>
        public string ResponseDate { get; set; }
        public string AcknowledgmentCode { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientPrefix { get; set; }
        public string PatientDateOfBirth { get; set; }
        public string PaymentDate { get; set; }
        /// <summary>
        /// The amount is text; a value like "120.50" has to be parsed before it can be added to
        /// other amounts.
        /// </summary>
        public string PaymentAmt { get; set; }
        public string PayeeType { get; set; }
        public string PayeeFirstName { get; set; }
        public string PayeeLastName { get; set; }
        public string PayeePrefix { get; set; }
        public string PayeeOrganization { get; set; }
        public string PayeeStreet { get; set; }
        public string PayeeCity { get; set; }
        public string PayeeState { get; set; }
        public string PayeePostalCode { get; set; }
        public string PayeeCountry { get; set; }
        public string PayorName { get; set; }
        public string InvoiceType { get; set; }
        public string AdjudicatedInvoiceStatus { get; set; }
        public string AdjudicationResultCode { get; set; }
        public string AdjudicationDate { get; set; }
        public string AdjudicatorId { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string InsuranceCompanyId { get; set; }
        public string InsuranceCompanyClaimId { get; set; }
        public string InsuranceCompanyPolicy { get; set; }
        public string InsuranceCompanyPolicyType { get; set; }
        public string InsuranceCompanyMemberId { get; set; }
        public string ProviderName { get; set; }
        public string ProviderLicenseId { get; set; }
        public string PolicyRelationshipToPolicyHolder { get; set; }
        public string PolicyPersonalRelationshipType { get; set; }
        public string PolicyDependentId { get; set; }
        public string PolicyHolderFirstName { get; set; }
        public string PolicyHolderLastName { get; set; }
        public string PolicyHolderPrefix { get; set; }
        public string PolicyHolderDateOfBirth { get; set; }
        /// <summary>
        /// The OID and EXT parts of the adjudicated results identifier are kept in two separate
        /// fields.
        /// </summary>
        public string AdjudicatedResultsIdentifierOID { get; set; }
        public string AdjudicatedResultsIdentifierEXT { get; set; }
        public string Notes { get; set; }
        public string NotesOne { get; set; }
        public string TypeOfEOB { get; set; }
        public string EventId { get; set; }

        /// <summary>
        /// Virtual child collections holding the errors, caused issues and line items of this
        /// response.
        /// </summary>
        public virtual ICollection<eClaimsResponseError> eClaimsResponseErrors { get; set; }
        public virtual ICollection<eClaimsResponseCaused> eClaimsResponseCauseds { get; set; }
        public virtual ICollection<eClaimsResponseItem> eClaimsResponseItems { get; set; }
    }
}
