/*
 * Holds one claim response for display. It covers acknowledgment and status, provider, insurer,
 * policy member and patient, invoice and payment details, issues, notes and line items. Most
 * properties are strings backed by a private field, whose setter stores the value and calls
 * RaisePropertyChanged with the property's own name, so bound views update on each assignment.
 * Items, InsuranceCompanyName, StatusDescription and TypeOfEob are plain auto-properties and raise
 * nothing.
 */
using Veldenia.Models.AbstractLayer;
using System.Collections.Generic;

namespace eClaim.Models
{
    public class Response: AbstractEntity
    {
        /// <summary>
        /// Starts as an empty list so callers can add lines at once; List gives no change
        /// notifications, so adding items or replacing the list does not by itself refresh
        /// bindings.
        /// </summary>
        public List<ResponseItem> Items { get; set; } = new List<ResponseItem>();

        private string _acknowledgment;
        public string Acknowledgment
        {
            get { return _acknowledgment; }
            set
            {
                _acknowledgment = value;
                // Raised even when the new value equals the old one, since no equality check comes
                // first; nameof keeps the raised name in step with the property if it is renamed.
                RaisePropertyChanged(nameof(Acknowledgment));
            }
        }
        private string _statusCode;
        public string StatusCode
        {
            get { return _statusCode; }
            set
            {
                _statusCode = value;
                RaisePropertyChanged(nameof(StatusCode));
            }
        }
        private string _status;
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }
        private string _providerName;
        public string ProviderName
        {
            get { return _providerName; }
            set
            {
                _providerName = value;
                RaisePropertyChanged(nameof(ProviderName));
            }
        }
        /// <summary>
        /// Identifiers are held as text, so leading zeros and any non-digit characters are stored
        /// unchanged.
        /// </summary>
        private string _providerLicenseId;
        public string ProviderLicenseId
        {
            get { return _providerLicenseId; }
            set
            {
                _providerLicenseId = value;
                RaisePropertyChanged(nameof(ProviderLicenseId));
            }
        }
        private string _serviceLocationId;
        public string ServiceLocationId
        {
            get { return _serviceLocationId; }
            set
            {
                _serviceLocationId = value;
                RaisePropertyChanged(nameof(ServiceLocationId));
            }
        }

        private string _insuranceCompanyClaimId;
        public string InsuranceCompanyClaimId
        {
            get { return _insuranceCompanyClaimId; }
            set
            {
                _insuranceCompanyClaimId = value;
                RaisePropertyChanged(nameof(InsuranceCompanyClaimId));
            }
        }

        /// <summary>
        /// Has no backing field or notification, so views bound to it are not told when it changes.
        /// </summary>
        public string InsuranceCompanyName { get; set; }
        private string _policy;
        public string Policy
        {
            get { return _policy; }
            set
            {
                _policy = value;
                RaisePropertyChanged(nameof(Policy));
            }
        }
        /// <summary>
        /// The member fields and the patient fields below are independent; nothing here copies one
        /// into the other or keeps them consistent.
        /// </summary>
        private string _policyMemberId;
        public string PolicyMemberId
        {
            get { return _policyMemberId; }
            set
            {
                _policyMemberId = value;
                RaisePropertyChanged(nameof(PolicyMemberId));
            }
        }
        private string _policyMember;
        public string PolicyMember
        {
            get { return _policyMember; }
            set
            {
                _policyMember = value;
                RaisePropertyChanged(nameof(PolicyMember));
            }
        }
        /// <summary>
        /// Dates are kept as text; nothing here parses or checks their format, so any string a
        /// caller sets, including empty or null, is stored as is.
        /// </summary>
        private string _policyMemberDateOfBirth;
        public string PolicyMemberDateOfBirth
        {
            get { return _policyMemberDateOfBirth; }
            set
            {
                _policyMemberDateOfBirth = value;
                RaisePropertyChanged(nameof(PolicyMemberDateOfBirth));
            }
        }
        private string _patient;
        public string Patient
        {
            get { return _patient; }
            set
            {
                _patient = value;
                RaisePropertyChanged(nameof(Patient));
            }
        }
        private string _patientDateOfBirth;
        public string PatientDateOfBirth
        {
            get { return _patientDateOfBirth; }
            set
            {
                _patientDateOfBirth = value;
                RaisePropertyChanged(nameof(PatientDateOfBirth));
            }
        }
        private string _patientRelationshipToMember;
        public string PatientRelationshipToMember
        {
            get { return _patientRelationshipToMember; }
            set
            {
                _patientRelationshipToMember = value;
                RaisePropertyChanged(nameof(PatientRelationshipToMember));
            }
        }
        private string _dependentId;
        public string DependentId
        {
            get { return _dependentId; }
            set
            {
                _dependentId = value;
                RaisePropertyChanged(nameof(DependentId));
            }
        }
        private string _invoiceNumber;
        public string InvoiceNumber
        {
            get { return _invoiceNumber; }
            set
            {
                _invoiceNumber = value;
                RaisePropertyChanged(nameof(InvoiceNumber));
            }
        }
        private string _dateSubmitted;
        public string DateSubmitted
        {
            get { return _dateSubmitted; }
            set
            {
                _dateSubmitted = value;
                RaisePropertyChanged(nameof(DateSubmitted));
            }
        }
        private string _expectedPaymentDate;
        public string ExpectedPaymentDate
        {
            get { return _expectedPaymentDate; }
            set
            {
                _expectedPaymentDate = value;
                RaisePropertyChanged(nameof(ExpectedPaymentDate));
            }
        }
        private string _payeeName;
        public string PayeeName
        {
            get { return _payeeName; }
            set
            {
                _payeeName = value;
                RaisePropertyChanged(nameof(PayeeName));
            }
        }
        private string _payeeType;
        public string PayeeType
        {
            get { return _payeeType; }
            set
            {
                _payeeType = value;
                RaisePropertyChanged(nameof(PayeeType));
            }
        }
        private string _payeeAddress;
        public string PayeeAddress
        {
            get { return _payeeAddress; }
            set
            {
                _payeeAddress = value;
                RaisePropertyChanged(nameof(PayeeAddress));
            }
        }
        /// <summary>
        /// Amounts are strings too, so any arithmetic on totals requires the caller to parse them
        /// first.
        /// </summary>
        private string _totalSubmitted;
        public string TotalSubmitted
        {
            get { return _totalSubmitted; }
            set
            {
                _totalSubmitted = value;
                RaisePropertyChanged(nameof(TotalSubmitted));
            }
        }
        private string _totalPaidAmt;
        public string TotalPaidAmt
        {
            get { return _totalPaidAmt; }
            set
            {
                _totalPaidAmt = value;
                RaisePropertyChanged(nameof(TotalPaidAmt));
            }
        }
        /// <summary>
        /// Defaults to an empty array so readers can loop over issues without a null check;
        /// assigning null replaces it, and the setter passes null through.
        /// </summary>
        private string[] issueList = new string[] { };
        /// <summary>
        /// Placed between the field and property of IssueList but unrelated to them; it is an
        /// auto-property and raises no change event.
        /// </summary>
        public string StatusDescription { get; set; }
        public string[] IssueList
        {
            get { return issueList; }
            set
            {
                issueList = value;
                RaisePropertyChanged(nameof(IssueList));
            }
        }

        private string _notes;
        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                RaisePropertyChanged(nameof(Notes));
            }
        }
        private string _serviceRenderedLocation;
        /// <summary>
        /// Auto-property without notification, placed between the backing field and property of
        /// ServiceRenderedLoaction.
        /// </summary>
        public string TypeOfEob { get; set; }
        /// <summary>
        /// Stores into _serviceRenderedLocation and raises under the name ServiceRenderedLoaction,
        /// which is the name bindings must use.
        /// </summary>
        public string ServiceRenderedLoaction
        {
            get { return _serviceRenderedLocation; }
            set
            {
                _serviceRenderedLocation = value;
                RaisePropertyChanged(nameof(ServiceRenderedLoaction));
            }
        }
    }
}
