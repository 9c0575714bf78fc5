/*
 * Claim record entity for Entity Framework, split over two partial declarations. The second
 * declaration holds the mapped columns and the CasePlan and PaperWork navigations; the first adds
 * unmapped members that raise change notifications through RaisePropertyChanged from
 * AbstractEntity. ReferralName and ReferralAddress are filled only when GetReferralName or
 * GetReferralAddress is called, or when they are assigned directly. Changing a referral source
 * property afterwards does not refresh them, so callers must call the builder again.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;

namespace Veldenia.Models
{
    public partial class EClaimsPred : AbstractLayer.AbstractEntity
    {
        /// <summary>
        /// Backing fields for the two unmapped display strings; they are never saved.
        /// </summary>
        private string _referralName;
        private string _referralAddress;
        /// <summary>
        /// Writes through to the mapped IsResultOfAccident and raises the notification under this
        /// wrapper's name. Setting IsResultOfAccident directly raises nothing, so bound views must
        /// use this property.
        /// </summary>
        [NotMapped]
        public bool NotifyIsResultOfAccident
        {
            get { return IsResultOfAccident; }
            set
            {
                IsResultOfAccident = value;
                RaisePropertyChanged(nameof(NotifyIsResultOfAccident));
            }
        }

        [NotMapped]
        public string ReferralName
        {
            get { return _referralName; }
            set
            {
                _referralName = value;
                RaisePropertyChanged(nameof(ReferralName));
            }
        }
        [NotMapped]
        public string ReferralAddress
        {
            get { return _referralAddress; }
            set
            {
                _referralAddress = value;
                RaisePropertyChanged(nameof(ReferralAddress));
            }
        }

        /// <summary>
        /// Joins salutation, first name and last name with single spaces; ReferralInitial is not
        /// part of the result, and null parts become empty strings. If all three are null, the
        /// joined text is two spaces, which the whitespace check replaces with empty. One missing
        /// middle part leaves a double space, for example "Dr" + null + "Smith" gives "Dr  Smith".
        /// The whitespace case sets the property twice and so raises two notifications.
        /// </summary>
        public void GetReferralName()
        {
            ReferralName = ReferralSolutation +" "+ ReferralFistName+" "+ ReferralLastName;
            if (string.IsNullOrWhiteSpace(ReferralName))
                ReferralName = string.Empty;
        }

        public void GetReferralAddress()
        {
            // Always produces two lines, each ending in a newline: the street, or an empty line
            // when it is null, then city, province and postal code joined by spaces. City
            // "Toronto", province "ON" and postal "M5V" give "Toronto ON M5V". ReferralCountry is
            // not used.
            StringBuilder address = new StringBuilder();
            address.AppendLine(ReferralStreet ?? "");
            address.AppendLine(ReferralCity + " " + ReferralProvince + " " + ReferralPostal);
            ReferralAddress = address.ToString();
            
        }
    }

    #region Properties Declarations

    public partial class EClaimsPred
    {
        public double ReportID { get; set; }
        public string ProvincialMedicalPlan { get; set; }
        public bool IsResultOfAccident { get; set; }
        public string AccidentType { get; set; }
        public DateTime? DateOfLoss { get; set; }

        public string ReferralFistName { get; set; }
        public string ReferralLastName { get; set; }
        public string ReferralInitial { get; set; }
        public string ReferralSolutation { get; set; }
        public string ReferralSpecialty { get; set; }
        public string ReferralCity { get; set; }
        public string ReferralStreet { get; set; }
        public string ReferralPostal { get; set; }
        public string ReferralProvince { get; set; }
        public string ReferralCountry { get; set; }

        public int? ProviderRegistrationId { get; set; }
        public string ProviderFistName { get; set; }
        public string ProviderLastName { get; set; }
        public string ProviderSpecialty { get; set; }
        public string ProviderCity { get; set; }
        public string ProviderStreet { get; set; }
        public string ProviderPostal { get; set; }
        public string ProviderProvince { get; set; }
        public string ProviderCountry { get; set; }
        public string ProviderPIN { get; set; }
        public string ProviderWIN { get; set; }
        public string ProviderLicensingBodyId { get; set; }

        /// <summary>
        /// First of two blocks, EHC1 and EHC2, that declare the same fourteen fields under their
        /// own prefix; the EHC2 block mirrors this one.
        /// </summary>
        public string EHC1CompanyId { get; set; }
        public string EHC1CompanyName { get; set; }
        public string EHC1PatientId { get; set; }
        public string EHC1RelationshipToPolicyHolder { get; set; }
        public string EHC1PersonalRelationshipType { get; set; }
        public string EHC1PGroupNo { get; set; }
        public string EHC1IDCertNo { get; set; }
        public string EHC1phName { get; set; }
        public byte? EHC1phIsSame { get; set; }
        public DateTime? EHC1phDOB { get; set; }
        public string EHC1ClaimantFirstName { get; set; }
        public string EHC1ClaimantLastName { get; set; }
        public string EHC1ClaimantInitial { get; set; }
        public DateTime? EHC1ClaimantDOB { get; set; }

        public string EHC2CompanyId { get; set; }
        public string EHC2CompanyName { get; set; }
        public string EHC2PatientId { get; set; }
        public string EHC2RelationshipToPolicyHolder { get; set; }
        public string EHC2PersonalRelationshipType { get; set; }
        public string EHC2PGroupNo { get; set; }
        public string EHC2IDCertNo { get; set; }
        public string EHC2phName { get; set; }
        public byte? EHC2phIsSame { get; set; }
        public DateTime? EHC2phDOB { get; set; }
        public string EHC2ClaimantFirstName { get; set; }
        public string EHC2ClaimantLastName { get; set; }
        public string EHC2ClaimantInitial { get; set; }
        public DateTime? EHC2ClaimantDOB { get; set; }

        public string PolicyType { get; set; }

        public string ResponseMessageId { get; set; }
        public string MessageId { get; set; }
        public string DeliveryStatus { get; set; }

        public bool IsParsed { get; set; }
        public DateTime? SentDate { get; set; }
        public DateTime? ReplyDate { get; set; }
        public DateTime? CreateDate { get; set; }

        public string ServiceRenderedLocation { get; set; }

        /// <summary>
        /// Declared virtual so Entity Framework can override these navigations in generated proxies
        /// for lazy loading.
        /// </summary>
        public virtual CasePlan CasePlan { get; set; }
        public virtual PaperWork PaperWork { get; set; }
    }

    #endregion
}
