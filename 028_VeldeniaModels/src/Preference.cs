/*
 * Holds one record of application preferences as plain settable properties with no logic,
 * validation or defaults of its own. Every non-nullable number starts at zero and every string at
 * null until a caller sets it, while the nullable members stay null when no value is supplied. The
 * declared types differ across the record (short, byte, int and double), so a reader must use each
 * property's own type rather than assume one width for every flag. No member reads or changes
 * another, so keeping related values consistent is left to whoever writes them.
 */
namespace Veldenia.Models
{
	public class Preference
	{
		/// <summary>
		/// PID is a short, so it can hold only values from -32768 to 32767; nothing here keeps it
		/// unique or non-negative.
		/// </summary>
		public short PID { get; set; }
		public short Reminders { get; set; }
		public short LReminders { get; set; }
		public short Tasks { get; set; }
		public short InvoicesToSend { get; set; }
		public short DocumentsToSend { get; set; }
		public short PatientsToBill { get; set; }
		/// <summary>
		/// The five PTB doubles are stored apart from PatientsToBill above; the class does not link
		/// a zero flag to zero amounts or the reverse.
		/// </summary>
		public double PTBEHC { get; set; }
		public double PTBMVA { get; set; }
		public double PTBPrivate { get; set; }
		public double PTBSAndF { get; set; }
		public double PTBWSIB { get; set; }
		public short OverdueInvoices { get; set; }
		public short ReAssDue { get; set; }
		/// <summary>
		/// ReAssTPAmt and ReAssPAFDays accept any double and int, so zero or negative values are
		/// kept exactly as assigned.
		/// </summary>
		public double ReAssTPAmt { get; set; }
		public int ReAssPAFDays { get; set; }
		public short NoResponce { get; set; }
		public int NROCF18 { get; set; }
		public int NROCF22 { get; set; }
		public int NROCF23 { get; set; }
		public int NROCF24 { get; set; }
		public short InsufficientAttendance { get; set; }
		/// <summary>
		/// Each day count here sits beside a short flag but is independent of it, so a count can be
		/// non-zero while its flag is zero.
		/// </summary>
		public int IANumberOfDays { get; set; }
		public short NoShow { get; set; }
		public int NSNumberOfDays { get; set; }
		public short RBirthday { get; set; }
		public int RBirthdayDays { get; set; }
		public short PBirthday { get; set; }
		public int PBirthdayDays { get; set; }
		public short Warnings { get; set; }
		public short EHCLimitControl { get; set; }
		public double EHCLimitControlAmt { get; set; }
		public short InvoiceFormat { get; set; }
		public short InvoicePR { get; set; }
		public short InvoiceMsr { get; set; }
		public short InvoiceRate { get; set; }
		public short InvoiceGST { get; set; }
		public short InvoicePST { get; set; }
		public short HLetter { get; set; }
		public short FLetter { get; set; }
		public short HFax { get; set; }
		public short FFax { get; set; }
		public short HInvoice { get; set; }
		public short FInvoice { get; set; }
		public short CaseCounter { get; set; }
		public string HAlign { get; set; }
		public string FaxNote { get; set; }
		/// <summary>
		/// From here to MVAToPrivate the values are nullable, so null stays distinct from zero and
		/// readers must check HasValue or supply a fallback.
		/// </summary>
		public short? InvoiceBalance { get; set; }
		public short? InvoicePaid { get; set; }
		public double? AppCellHeight { get; set; }
		public double? AppCellWidth { get; set; }
		public short? MVAToEHC1 { get; set; }
		public short? MVAToEHC2 { get; set; }
		public short? MVAToPrivate { get; set; }
		/// <summary>
		/// The three OCF day counts are listed in the same order as the three OCF amounts that
		/// follow them.
		/// </summary>
		public int OCF18RDays { get; set; }
		public int OCF22RDays { get; set; }
		public int OCF23RDays { get; set; }
		public double OCF18RAmt { get; set; }
		public double OCF22RAmt { get; set; }
		public double OCF23RAmt { get; set; }
		public short LaunchReminders { get; set; }
		public short isLabelLeftAlign { get; set; }
		public double AnnualInterestRate { get; set; }
		public double MinimumInterestCharge { get; set; }
		public int GracePeriod { get; set; }
		public short IsCreated { get; set; }

		public short ToPrintInterestInvoice { get; set; }
		public short PrivateBillToMVAInsurance { get; set; }
		public short EHCBillToEHCInsurance { get; set; }
		public short chkBSChargesByProposedAmt { get; set; }
		public short ToPrintEHCClaimantInfo { get; set; }
		public short MVAOCF3Alert { get; set; }
		public short ShowFaxBack { get; set; }
		public short InvoicesToPrint { get; set; }
		public int MVAOCF3Weeks { get; set; }
		/// <summary>
		/// The five c-prefixed day counts line up in order with the five c-prefixed amounts that
		/// follow.
		/// </summary>
		public int cEHCRDays { get; set; }
		public int cMVARDays { get; set; }
		public int cPrivateRDays { get; set; }
		public int cSFRDays { get; set; }
		public int cWSIBRDaysS { get; set; }
		public double cEHCRAmt { get; set; }
		public double cMVARAmt { get; set; }
		public double cPrivateRAmt { get; set; }
		public double cSFRAmt { get; set; }
		public double cWSIBRAmtS { get; set; }
		/// <summary>
		/// These three bytes are separate fields, so the class allows any mix of them, including
		/// all zero or all non-zero.
		/// </summary>
		public byte optInvoiceEHCB_None { get; set; }
		public byte optInvoiceEHCB_Complete { get; set; }
		public byte optInvoiceEHCB_EHCRem { get; set; }
		public byte chkCellWidth { get; set; }
		public byte chkAppShowRedLine { get; set; }
		public byte chkAppShowToolTip { get; set; }
		public byte chkPSPlanNoByProvider { get; set; }
		/// <summary>
		/// The CS parts and the check are nullable bytes and the separators are strings, so any of
		/// them may be absent; null differs from zero or empty.
		/// </summary>
		public byte? CSPart1 { get; set; }
		public byte? CSPart2 { get; set; }
		public byte? CSPart3 { get; set; }
		public string CSSep1 { get; set; }
		public string CSSep2 { get; set; }
		public byte? CSCheck1 { get; set; }
		public byte InvoiceInterest { get; set; }
		public byte chkICDescription { get; set; }
		public byte chkICInvoiceAmt { get; set; }
		public byte chkICInvoicePaidAmt { get; set; }
		public byte chkICInvoiceOutstanding { get; set; }
		public byte chkICOutstandingDays { get; set; }
		public byte chkHCAITrackingLB { get; set; }
		public double txtHCAITrackingTimer { get; set; }
		public byte chkIsMultiChargeAllowed { get; set; }
		public byte chkListAllCharges { get; set; }
		public byte InvoiceMsrRate { get; set; }
		/// <summary>
		/// The five row colour values are plain doubles; no colour conversion or range check
		/// happens in this class.
		/// </summary>
		public double BlankRowColor { get; set; }
		public double SentRowColor { get; set; }
		public double ApprovedRowColor { get; set; }
		public double PartialRowColor { get; set; }
		public double NotApprovedRowColor { get; set; }
		public byte optColorStyle { get; set; }
		public byte chkDefaultEHCInvoiceTo { get; set; }
		/// <summary>
		/// This string can be null even when the chkDefaultEHCInvoiceTo byte above is non-zero.
		/// </summary>
		public string cmbDefaultEHCInvoiceTo { get; set; }
		public byte InvoiceUntis { get; set; }
		public byte InvoiceQty { get; set; }
		public byte InvoiceLineTotal { get; set; }
		public byte InvoiceFull { get; set; }
		public byte chkListAADescending { get; set; }
		public byte chkPrintInvoicedProviders { get; set; }
		public byte chkPSSignatureOnFile { get; set; }
		public byte chkPSSignatureDate { get; set; }
		public byte chkListApptInAsc { get; set; }
		public byte chkTurnOnEditAppointment { get; set; }
		public byte chkShowAADetails { get; set; }
		public byte chkInvoiceNextAppt { get; set; }
		public byte chkBS_PrecheckApptTx { get; set; }
		public byte chkBS_DoNotSelectApptProvider { get; set; }
		public byte chkBS_SelectFirstActivePlan { get; set; }
		public byte chkTriggerApptStatusChange { get; set; }
		public byte BS_BillingStatmentListPreference { get; set; }
		public byte chkInvoiceLineTotal_TaxesOpt { get; set; }
		public byte chkApptFormReminder { get; set; }
		public byte chkBSPrintInvoiceSentDate { get; set; }
		public byte chkListPmtDetails { get; set; }
		public byte chkValidateHCAINo { get; set; }
		public string optApplicantInitialsOnFile { get; set; }
		public byte chkPSDisableProviderRefWarning { get; set; }
		public string cmbApptSOAPShowCMB { get; set; }
		public byte chkApptClearActivity { get; set; }
		public byte chkPSAutoSave { get; set; }
		/// <summary>
		/// txtPSAutoSave is an int with no bound, so zero or negative values are stored as set,
		/// independent of chkPSAutoSave.
		/// </summary>
		public int txtPSAutoSave { get; set; }
		public int chkPAIDStampOnBottom { get; set; }
		public byte chkInvPrintPatientID { get; set; }
		public byte StartWithPat { get; set; }
		public byte chkSetApptInvoicesToSent { get; set; }
		public byte chkSetSOAPTemplateToSys { get; set; }
		public string cmbBSBillingStatmentShow { get; set; }
		public byte NRForm1 { get; set; }
		public byte chkInvoiceProviderSignature { get; set; }
		/// <summary>
		/// This byte shares a suffix with the cmbApptSOAPShowCMB string above but is a separate
		/// property of a different type.
		/// </summary>
		public byte txtApptSOAPShowCMB { get; set; }
		public byte chkEHCDisplayProviderCode { get; set; }
		public byte chkCSLockTrackingTypesOrder { get; set; }
		public byte chkCSLockPatientCaseOrder { get; set; }
	}
}
