/*
 * Holds one user's access settings as a flat record of flags and identifiers with no behaviour.
 * Many flags are nullable shorts or bytes, so a missing value is null and must be told apart from
 * zero, while the rest read as zero when unset. The class does not combine or check any of these
 * values, so whether a flag grants access is decided by code that reads it.
 */
namespace Veldenia.Models
{
	public class TempUser
	{
		public string UserName { get; set; }
		/// <summary>
		/// The access values from here down to ASUsers are nullable shorts; null is a separate
		/// state from zero.
		/// </summary>
		public short? SMAccess { get; set; }
		public short? PPAccess { get; set; }
		public short? RMAccess { get; set; }
		public short? AMAccess { get; set; }
		public short? POSAccess { get; set; }
		public short? ASBusinessAccess { get; set; }
		public short? ASPaymentMethods { get; set; }
		public short? ASTaxes { get; set; }
		public short? ASInsuranceCompanies { get; set; }
		public short? ASServiceCodes { get; set; }
		public short? ASInjuryCodes { get; set; }
		public short? ASStaffTypes { get; set; }
		public short? ASLegalReps { get; set; }
		public short? ASReferrals { get; set; }
		public short? ASUsers { get; set; }
		/// <summary>
		/// HCAIFeatures and CompleteAccessToAppBook are non-nullable shorts, so unlike the block
		/// above they read as zero when never set.
		/// </summary>
		public short HCAIFeatures { get; set; }
		public short CompleteAccessToAppBook { get; set; }
		/// <summary>
		/// RmpAccess and DepID are the only non-nullable ints here; the other int values are the
		/// two nullable role ids below.
		/// </summary>
		public int RmpAccess { get; set; }
		public int DepID { get; set; }
		/// <summary>
		/// Each byte from here to DeleteAppointmentNote is set and read on its own; a non-zero
		/// value in one never implies another.
		/// </summary>
		public byte DeleteInvoice { get; set; }
		public byte ChangeInvoiceStatus { get; set; }
		public byte DeletePayment { get; set; }
		public byte DeleteDocument { get; set; }
		public byte ChangeDocumentStatus { get; set; }
		public byte DeleteAppointment { get; set; }
		public byte EditInvoice { get; set; }
		public byte EditPayment { get; set; }
		public byte EditDocument { get; set; }
		public byte LockDepartment { get; set; }
		public byte PMUserAccess { get; set; }
		public byte PrestUserAccess { get; set; }
		public byte AssessInterestCharge { get; set; }
		public byte CreateInvoice { get; set; }
		public byte CreatePayment { get; set; }
		public byte CreateRefund { get; set; }
		public byte EditRefund { get; set; }
		public byte DeleteRefund { get; set; }
		public byte CreateDocument { get; set; }
		public byte ASAccess { get; set; }
		public byte AllowHCIASubmission { get; set; }
		public byte AllowHCIACreate { get; set; }
		public byte PMCreatedPatientAccess { get; set; }
		public byte PMCreateCharges { get; set; }
		public byte PMEditCharges { get; set; }
		public byte PMDeleteCharges { get; set; }
		public byte PMAccessCustomCol { get; set; }
		public byte PMSoapNotesAdd { get; set; }
		public byte PMSoapNotesDelete { get; set; }
		public byte PMCorrespondenceAdd { get; set; }
		public byte PMCorrespondenceDelete { get; set; }
		public byte PMEditPatientStatus { get; set; }
		public byte PMEditCaseStatus { get; set; }
		public byte eBroadCastAccess { get; set; }
		public byte CreatePaymentFromAppts { get; set; }
		public byte PMAddPatient { get; set; }
		public byte AddAppointmentNote { get; set; }
		public byte EditAppointmentNote { get; set; }
		public byte DeleteAppointmentNote { get; set; }

		/// <summary>
		/// EXRCIsAvailable is a nullable bool but EMIsAvailable is not, so only the first can be
		/// unknown; each sits beside a nullable role id.
		/// </summary>
		public bool? EXRCIsAvailable { get; set; }
		public int? EXRCUserRoleId { get; set; }
		public bool EMIsAvailable { get; set; }
		public int? EMUserRoleId { get; set; }
		/// <summary>
		/// These short? and byte? values can all be null, so readers need a fallback for absent
		/// entries.
		/// </summary>
		public short? PMAccess { get; set; }
		public short? PMAccountActivity { get; set; }
		public short? PMPaperwork { get; set; }
		public short? PMSoapNotes { get; set; }
		public short? ReportManagerAccess { get; set; }
		public short? BackupAccess { get; set; }
		public short? HCAITracking { get; set; }
		public byte? PMTrackingTab { get; set; }
		public byte? BatchBilling { get; set; }
		public byte? PMAlertsAndReminders { get; set; }
		public byte? PMCorrespondence { get; set; }
		public byte? PMSoapNotesEdit { get; set; }
		public byte? PMCorrespondenceEdit { get; set; }
		public byte? PMShowCaseBalance { get; set; }
		public byte? PMShowCaseUnbilled { get; set; }
		public byte? PrefDisplayAllAppts { get; set; }
		public byte? PMCharges { get; set; }
		public byte? PMBillingStatement { get; set; }
		public byte? PMReferral { get; set; }
		public byte? chkSOAPCantBeAccessedByOthers { get; set; }
	}
}
