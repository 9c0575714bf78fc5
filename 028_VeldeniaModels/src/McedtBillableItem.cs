/*
 * Holds one claim line built from a client case charge: patient, service and fee fields copied
 * from that charge, plus links to its claim file batch, error records and service payments.
 * SetCharge attaches a charge and fills the fields through FillFromCharge. RemoveCharge detaches
 * the charge and soft-deletes the item. TryGetServiceRemittance finds a matching payment record,
 * first among linked payments and then in stored claim remittances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using Veldenia.Models.Attributes;

namespace Veldenia.Models
{
    public class McedtBillableItem
    {
        /// <summary>
        /// Total submitted amount: for example, 3 services at a fee of 25.00 give 75.00.
        /// </summary>
        [NotMapped]
        public decimal SumFeeSubmitted => NumberOfServices * FeeSubmitted;
        /// <summary>
        /// Adds AmountPaid from each linked payment that has a remittance and skips the others;
        /// with no such payments the sum is 0.
        /// </summary>
        [NotMapped]
        public decimal Paid => McedtServicePayments.Where(p => p.McedtServiceRemittance != null).Select(p => p.McedtServiceRemittance.AmountPaid).Sum();
        [NotMapped]
        public string HealthCardNumberFull
        {
            get
            {
                // Gives the card number alone when no version is stored; otherwise the number, a
                // space and the version in upper case, such as "1234567890 AB".
                var version = PatientHealthCardVersion;
                if (string.IsNullOrEmpty(version))
                    return PatientHealthCardNumber;
                return PatientHealthCardNumber + " " + version.ToUpper();
            }
        }
        [NotMapped]
        [Sort("PaymentProgram, Payee")]
        public string PaymentProgramName => PaymentProgram + "-" + Payee;
        [NotMapped]
        [Sort("PatientSex")]
        public string Gender => PatientSex == "1" ? "Male" : "Female";
        /// <summary>
        /// Reads through the batch navigation, so the batch must be loaded or this throws
        /// NullReferenceException; DeliveredOn has the same requirement.
        /// </summary>
        [NotMapped]
        [Sort("McedtClaimFileBatch.ProviderName")]
        public string ProviderName => McedtClaimFileBatch.ProviderName;
        [NotMapped]
        public DateTime? DeliveredOn => McedtClaimFileBatch.DeliveredOn;

        /// <summary>
        /// Clears the attached charge's OHIP numbers, dates and error text, sets the paid amount to
        /// zero and the status to "Created"; does nothing without a charge.
        /// </summary>
        public void ResetCharge()
        {
            if (ClientCaseCharge == null)
                return;

            ClientCaseCharge.OHIPaccountingNumber = null;
            ClientCaseCharge.OHIPAccountDate = null;
            ClientCaseCharge.OHIPErrorMsg = null;
            ClientCaseCharge.OHIPFileDate = null;
            ClientCaseCharge.OHIPFileID = null;
            ClientCaseCharge.OHIPPaidAmt = 0;
            ClientCaseCharge.OHIPStatus = "Created";
        }

        /// <summary>
        /// Resets and detaches the charge, sets Status to 0 and marks the item deleted instead of
        /// removing the row; an item with no charge is left untouched, including IsDeleted.
        /// </summary>
        public void RemoveCharge()
        {
            if (ClientCaseCharge == null)
                return;
            ResetCharge();
            Status = 0;
            ClientCaseCharge = null;
            ChargeId = null;
            IsDeleted = true;
        }

        /// <summary>
        /// charge must not be null, since its ChargeID is read; FillFromCharge also needs its case,
        /// client and ChargeDate.
        /// </summary>
        public void SetCharge(UniversalCPR dbContext, ClientCaseCharge charge)
        {
            ClientCaseCharge = charge;
            ChargeId = charge.ChargeID;
            FillFromCharge(dbContext);
        }

        [NotMapped]
        public McedtServiceRemittance McedtServiceRemittance { get; set; }

        /// <summary>
        /// Gives the charge the same reset as ResetCharge, then copies patient and service data
        /// from the charge and its case's client; ends with Status 2.
        /// </summary>
        private void FillFromCharge(UniversalCPR dbContext)
        {
            if (ClientCaseCharge == null)
                return;
            ClientCaseCharge.OHIPaccountingNumber = null;
            ClientCaseCharge.OHIPAccountDate = null;
            ClientCaseCharge.OHIPErrorMsg = null;
            ClientCaseCharge.OHIPFileDate = null;
            ClientCaseCharge.OHIPFileID = null;
            ClientCaseCharge.OHIPPaidAmt = 0;
            ClientCaseCharge.OHIPStatus = "Created";

            var client = ClientCaseCharge.Client_Case.Client;

            var healthCardNumber = string.Empty;
            var healthCardVersion = string.Empty;
            var regNumber = client.OHIPNumber ?? string.Empty;
            // Keeps at most 12 characters; the same truncated value is stored in
            // RegistrationNumber below.
            if (regNumber.Length > 12)
                regNumber = regNumber.Substring(0, 12);
            // Splits by character kind, not position: digits form the card number and every other
            // character the version, so "1234567890AB" gives "1234567890" and "AB", and "12A34"
            // gives "1234" and "A".
            foreach (var ch in regNumber)
            {
                if (char.IsDigit(ch))
                    healthCardNumber += ch.ToString();
                else
                    healthCardVersion += ch.ToString();
            }
            PatientHealthCardNumber = healthCardNumber;
            PatientHealthCardVersion = healthCardVersion.ToUpper();
            PatientDob = client.DOB;
            PatientLastName = client.last_name.SafetySubstring(9).ReplaceBadSymbols();
            PatientFirstName = client.first_name.SafetySubstring(5).ReplaceBadSymbols();
            // Only a gender starting with uppercase 'M' gives "1"; null, empty or anything else
            // gives "2", which the Gender property reads as Female.
            PatientSex = !string.IsNullOrEmpty(client.gender) && client.gender[0] == 'M' ? "1" : "2";
            var code = client.ProvinceCode;
            // Matches the client's code against either the linked Province's code or the OHIP
            // row's own code and stores the OHIP row's code; no match gives an empty string.
            ProvinceCode = dbContext.OhipProvinces.FirstOrDefault(p => p.Province.ProvCode == code || p.ProvCode == code)?.ProvCode ?? string.Empty;
            PatientName = client.ClientName;

            AdmissionDate = ClientCaseCharge.InPatientAdmissionDate;
            PaymentProgram = ClientCaseCharge.OHIPPaymentProgram;
            Payee = ClientCaseCharge.OHIPPayee;
            RegistrationNumber = regNumber;
            ReferringHealthCareProviderNumber = string.IsNullOrEmpty(ClientCaseCharge.OHIPRefDrNumber) || !int.TryParse(ClientCaseCharge.OHIPRefDrNumber, out int referringDrNumber) ? (int?)null : referringDrNumber;
            MasterNumber = string.Empty;
            // Unlike the referring provider number, which becomes null on empty or non-numeric
            // input, a bad licence leaves any earlier value in place.
            if (!string.IsNullOrEmpty(ClientCaseCharge.ReferingLaboratoryLicenseNumber) && int.TryParse(ClientCaseCharge.ReferingLaboratoryLicenseNumber, out int licenseNumber))
                ReferringLaboratoryLicenceNumber = licenseNumber;
            ServiceLocationIndicator = ClientCaseCharge.OHIPServiceLocationIndicator?.SafetySubstring(4)?.Trim();
            ServiceCode = ClientCaseCharge.ItemServiceCode;
            // A missing quantity counts as one service; a missing rate gives a fee of 0.
            NumberOfServices = ClientCaseCharge.ItemQty != null ? (int)ClientCaseCharge.ItemQty : 1;
            FeeSubmitted = (decimal?)ClientCaseCharge.ItemRate ?? 0;
            // ChargeDate must have a value, else .Value throws InvalidOperationException; the time
            // of day is dropped.
            ServiceDate = ClientCaseCharge.ChargeDate.Value.Date;
            DiagnosticCode = ClientCaseCharge.OHIPDiagCode;
            // A service dated more than six months before today, such as seven months back, is
            // stale and forces manual review on the charge, so IsManualReview becomes true; a
            // review flag already set on the charge is kept either way.
            StaleDated = ServiceDate < DateTime.Today.AddMonths(-6);
            if (StaleDated)
                ClientCaseCharge.OHIPManualReview = (byte?)1;
            IsManualReview = (int?)ClientCaseCharge.OHIPManualReview == 1;
            Status = 2;
        }

        /// <summary>
        /// Prefers a remittance already reached through linked payments. Otherwise it takes the
        /// claim remittance with this accounting number and the latest payment date, then that
        /// remittance's first service remittance with the same service code and date. Returns null
        /// when neither step finds one.
        /// </summary>
        public McedtServiceRemittance TryGetServiceRemittance(UniversalCPR dbContext)
        {
            var s = McedtServicePayments.Where(p => p.McedtServiceRemittance != null).Select(p => p.McedtServiceRemittance).LastOrDefault();
            if (s != null)
                return s;
            var claimRemittance = dbContext.McedtClaimRemittances.Where(cr => cr.AccountingNumber == AccountingNumber).OrderByDescending(cr => cr.McedtRemittanceAdviceFile.PaymentDate).FirstOrDefault();
            if (claimRemittance != null)
                s = claimRemittance.McedtServiceRemittances.FirstOrDefault(sr => sr.ServiceCode == ServiceCode && sr.ServiceDate == ServiceDate);
            return s;
        }

        /// <summary>
        /// Starts with an empty payment set, so Paid and TryGetServiceRemittance can enumerate it
        /// on a new item.
        /// </summary>
        public McedtBillableItem()
        {
            McedtServicePayments = new HashSet<McedtServicePayment>();
        }

        public int Id { get; set; }
        public int ClaimFileBatchId { get; set; }
        public decimal? ChargeId { get; set; }
        public string AccountingNumber { get; set; }
        public bool IsDeleted { get; set; }
        public string PatientHealthCardNumber { get; set; }
        public string PatientHealthCardVersion { get; set; }
        public DateTime? PatientDob { get; set; }
        public string PaymentProgram { get; set; }
        public string Payee { get; set; }
        public int? ReferringHealthCareProviderNumber { get; set; }
        public string MasterNumber { get; set; }
        public DateTime? AdmissionDate { get; set; }
        public int? ReferringLaboratoryLicenceNumber { get; set; }
        public bool IsManualReview { get; set; }
        public string ServiceLocationIndicator { get; set; }
        public string RegistrationNumber { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientSex { get; set; }
        public string ProvinceCode { get; set; }
        public string ServiceCode { get; set; }
        public decimal FeeSubmitted { get; set; }
        public int NumberOfServices { get; set; }
        public DateTime ServiceDate { get; set; }
        public string DiagnosticCode { get; set; }
        public string PatientName { get; set; }
        public bool StaleDated { get; set; }
        public int Status { get; set; }
        public DateTime? ResponceDate { get; set; }
        public int? ClaimErrorId { get; set; }
        public int? ClaimErrorItemId { get; set; }
        public string ResponceFileName { get; set; }
        public bool? IsArchived { get; set; }

        public virtual McedtClaimError McedtClaimError { get; set; }
        public virtual McedtClaimErrorItem McedtClaimErrorItem { get; set; }
        public virtual McedtClaimFileBatch McedtClaimFileBatch { get; set; }
        public virtual ICollection<McedtServicePayment> McedtServicePayments { get; set; }
        public virtual ClientCaseCharge ClientCaseCharge { get; set; }
    }
}
