/*
 * Holds one claim from a remittance advice file, with patient, provider and payment amounts and
 * its per-service remittance lines. Computed display values are kept out of the mapping:
 * HealthCardNumberFull adds the version code after a space only when one exists, and
 * TransactionType maps IsOriginalClaim to "original" or "adjustment". PatientName and
 * SpecialtyFull are plain in-memory values that this class never sets.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class McedtClaimRemittance 
    {
        /// <summary>
        /// ctor
        /// </summary>
        public McedtClaimRemittance()
        {
            // Only the service collection is created; McedtRemittanceAdviceFile stays null until
            // it is set or loaded.
            McedtServiceRemittances = new HashSet<McedtServiceRemittance>();
        }

        public int Id { get; set; }
        public int RemittanceAdviceFileId { get; set; }
        public string MinistryReferenceNumber { get; set; }
        public bool IsOriginalClaim { get; set; }
        public int HealthCareProviderNumber { get; set; }
        public string Specialty { get; set; }
        public string AccountingNumber { get; set; }
        public string HealthCardNumber { get; set; }
        /// <summary>
        /// Combined into HealthCardNumberFull: card "1234" with version "XY" gives "1234 XY", while
        /// a null or empty version leaves "1234".
        /// </summary>
        public string HealthCardVersionCode { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string ProvinceCode { get; set; }
        public string PaymentProgram { get; set; }
        public string ServiceLocationIndicator { get; set; }
        public string MohGroupIdentifier { get; set; }
        public decimal AmtSubmitted { get; set; }
        public decimal AmtPaid { get; set; }
        public bool? IsReconsiled { get; set; }

        public virtual McedtRemittanceAdviceFile McedtRemittanceAdviceFile { get; set; }
        public virtual ICollection<McedtServiceRemittance> McedtServiceRemittances { get; set; }

        /// <summary>
        /// PatientName
        /// </summary>
        [NotMapped]
        public string PatientName { get; set; }

        /// <summary>
        /// HealthCardNumberFull
        /// </summary>
        [NotMapped]
        public string HealthCardNumberFull =>
            string.IsNullOrEmpty(this.HealthCardVersionCode) ? this.HealthCardNumber
            : this.HealthCardNumber + " " + this.HealthCardVersionCode;

        /// <summary>
        /// TransactionType
        /// </summary>
        [NotMapped]
        public string TransactionType => this.IsOriginalClaim ? "original" : "adjustment";

        /// <summary>
        /// SpecialtyFull
        /// </summary>
        [NotMapped]
        public string SpecialtyFull { get; set; }
    }//class McedtClaimRemittance 
}
