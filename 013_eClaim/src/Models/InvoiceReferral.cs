using System;

namespace eClaim.Models
{
    /// <summary>
    /// The referring practitioner typed in the referral dialogs; the screens copy it to the
    /// referral fields of the claim or predetermination.
    /// </summary>
    public class InvoiceReferral : ICloneable
    {
        public string ReferralSolutation { get; set; }
        public string ReferralFistName { get; set; }
        public string ReferralLastName { get; set; }
        public string ReferralInitial { get; set; }
        public string ReferralSpecialty { get; set; }
        public string ReferralStreet { get; set; }
        public string ReferralCity { get; set; }
        public string ReferralProvince { get; set; }
        public string ReferralPostal { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
