/*
 * Records one invoice together with two acknowledgements: the one returned for its submission and,
 * separately, the one for its cancellation. It also holds payment, adjudication, parsing and payee
 * flags. The Ack* and CancelAck* properties mirror each other, so a cancellation response sits
 * beside the original acknowledgement rather than replacing it. A virtual navigation property
 * leads to the related general invoice record.
 */
namespace Veldenia.Models
{
    public class EClaimsWSIBInvoice
    {
        /// <summary>
        /// The key is typed as double, the same type as InvoiceId on EClaimsWSIBLog.
        /// </summary>
        public double InvoiceID { get; set; }
        public string MessageId { get; set; }
        public string InvoiceType { get; set; }
        public string InvoiceStatus { get; set; }
        public int EClaimsWsibRegistrationId { get; set; }
        public string AckInteractionId { get; set; }
        public string AckReceivingApplicationId { get; set; }
        public string AckType { get; set; }
        public string AckErrorCode { get; set; }
        public string AckErrorText { get; set; }
        public string AckMessageTypeCode { get; set; }
        public string AckSuccessConfirmationNumber { get; set; }
        public string AckFailureConfirmationNumber { get; set; }
        public string CancelMessageId { get; set; }
        public string CancelReason { get; set; }
        public string CancelAckInteractionId { get; set; }
        public string CancelAckReceivingApplicationId { get; set; }
        public string CancelAckType { get; set; }
        public string CancelAckErrorCode { get; set; }
        public string CancelAckErrorText { get; set; }
        public string CancelAckMessageTypeCode { get; set; }
        public string CancelAckSuccessConfirmationNumber { get; set; }
        public string CancelAckFailureConfirmationNumber { get; set; }
        /// <summary>
        /// Held as text like the other acknowledgement values, so any numeric use requires parsing
        /// first.
        /// </summary>
        public string CancelAckTotalAmountOf { get; set; }
        public string WSIBInvoiceId { get; set; }
        public bool IsAdjudicated { get; set; }
        public bool IsPaid { get; set; }
        public string PayeeName { get; set; }
        public string PayeeAddress { get; set; }
        public bool IsTermsAndConditionsAccepted { get; set; }
        public string PatientName { get; set; }
        public string ProviderName { get; set; }
        /// <summary>
        /// IsParsed and CancelAckIsParsed are tracked separately, one for each acknowledgement.
        /// </summary>
        public bool IsParsed { get; set; }
        public bool CancelAckIsParsed { get; set; }
        public bool IsPayeeToOrganization { get; set; }
        public int ActualBusinessCenterId { get; set; }
        public virtual InvoceGeneralInfo InvoceGeneralInfo { get; set; }
    }
}
