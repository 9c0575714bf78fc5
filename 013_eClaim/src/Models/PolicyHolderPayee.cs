/*
 * Gives the policy holder the payee shape of ICompanyOrProvider, with fixed type texts and empty
 * provider numbers, phone and facility warning. The address fields are plain properties that raise
 * no change event, so after setting them GetFullAddressPhoneEmail must be called to rebuild and
 * announce the shown address text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Veldenia.Models;

namespace eClaim.Models
{
    /// <summary>
    /// The policy holder as payee of a claim, beside the clinic and its providers.
    /// </summary>
    public class PolicyHolderPayee : ICompanyOrProvider, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Initials { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// The address lines shown under the payee.
        /// </summary>
        public string FullAddressPhoneEmail { get; private set; }

        /// <summary>
        /// Example: LastName B and FirstName A give "B, A"; a null part leaves just the comma and
        /// space.
        /// </summary>
        public string CompanyOrProviderName => LastName + ", " + FirstName;
        public string PayeeType => "POLHOLD";
        public string PayeeDescription => "Policy Holder";
        public string ItemId => "PolicyHolder";
        public string Wln => string.Empty;
        public string Pin => string.Empty;
        public string Oin => string.Empty;
        public string PhoneNumber => string.Empty;
        public string FacilityWarning => string.Empty;

        /// <summary>
        /// Rebuilds FullAddressPhoneEmail from the address fields.
        /// </summary>
        public void GetFullAddressPhoneEmail()
        {
            // Blank parts are dropped, so City and PostalCode with no Province give the two joined
            // by one space.
            var cityLine = string.Join(" ", new[] { City, Province, PostalCode }.Where(item => !string.IsNullOrWhiteSpace(item)));
            // Blank lines are dropped too; with every field blank the text is empty, and the
            // change is raised either way.
            FullAddressPhoneEmail = string.Join(Environment.NewLine, new[] { Address, cityLine, Country }.Where(item => !string.IsNullOrWhiteSpace(item)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FullAddressPhoneEmail)));
        }
    }
}
