using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;

namespace Veldenia.Models
{
    /// <summary>
    /// What the claim screens show of the EHC claim beside its stored columns, as EClaimsPred has
    /// for the predetermination.
    /// </summary>
    public partial class EClaimsEHCInvoice
    {
        private string _referralName;
        private string _referralAddress;

        /// <summary>
        /// The claim's invoice date as the claim screens set it when the claim is built.
        /// </summary>
        [NotMapped]
        public DateTime? InvoiceDate { get; set; }

        /// <summary>
        /// Wraps the mapped IsResultOfAccident so bindings get a change notice.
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

        public void GetReferralName()
        {
            ReferralName = ReferralSolutation + " " + ReferralFistName + " " + ReferralLastName;
            if (string.IsNullOrWhiteSpace(ReferralName))
                ReferralName = string.Empty;
        }

        public void GetReferralAddress()
        {
            var address = new StringBuilder();
            address.AppendLine(ReferralStreet ?? "");
            address.AppendLine(ReferralCity + " " + ReferralProvince + " " + ReferralPostal);
            ReferralAddress = address.ToString();
        }
    }
}
