/*
 * Turns one DataRow into a TempUser whose 83 properties each take the value of the column with the
 * same name. The static Read factory looks up every column by name and passes the raw cell to a
 * ServiceConvert helper that matches the property's type. It sets all values in one object
 * initializer. Nullable properties are filled by the Nullable variants of those helpers and the
 * others by the plain variants, so each property's declared type decides which helper reads its
 * column. Because every setter is private, values can only be set inside the class, through Read;
 * new TempUser() leaves them all at their defaults.
 */
using System.Data;
using WellaRel.Utils;

namespace WellaRel.Model
{
    /// <summary>
    /// A flat holder for one row, with one property per column and no behaviour beyond the Read
    /// factory below.
    /// </summary>
    public class TempUser
    {
        /// <summary>
        /// This is the only string property, filled through ServiceConvert.GetString.
        /// </summary>
        public string UserName { get; private set; }
        /// <summary>
        /// The nullable shorts from here down to ASUsers are read with GetShortNullable, so they
        /// can hold null, which the plain shorts HCAIFeatures and CompleteAccessToAppBook below
        /// cannot. The value these properties get for an empty cell is whatever ServiceConvert
        /// returns.
        /// </summary>
        public short? SMAccess { get; private set; }
        public short? PPAccess { get; private set; }
        public short? RMAccess { get; private set; }
        public short? AMAccess { get; private set; }
        public short? POSAccess { get; private set; }
        public short? ASBusinessAccess { get; private set; }
        public short? ASPaymentMethods { get; private set; }
        public short? ASTaxes { get; private set; }
        public short? ASInsuranceCompanies { get; private set; }
        public short? ASServiceCodes { get; private set; }
        public short? ASInjuryCodes { get; private set; }
        public short? ASStaffTypes { get; private set; }
        public short? ASLegalReps { get; private set; }
        public short? ASReferrals { get; private set; }
        public short? ASUsers { get; private set; }
        /// <summary>
        /// This is a plain short read with GetShort. If it becomes short?, Read still compiles
        /// unchanged, because short converts implicitly to short?, but it can then never receive
        /// null until Read switches to GetShortNullable.
        /// </summary>
        public short HCAIFeatures { get; private set; }
        public short CompleteAccessToAppBook { get; private set; }
        /// <summary>
        /// RmpAccess and DepID are the only non-nullable int properties, and both are read with
        /// ServiceConvert.GetInteger.
        /// </summary>
        public int RmpAccess { get; private set; }
        public int DepID { get; private set; }
        /// <summary>
        /// Every byte property from here through DeleteAppointmentNote is non-nullable and comes
        /// from ServiceConvert.GetByte on its own column. Each can therefore hold only 0 to 255 and
        /// never null.
        /// </summary>
        public byte DeleteInvoice { get; private set; }
        public byte ChangeInvoiceStatus { get; private set; }
        public byte DeletePayment { get; private set; }
        public byte DeleteDocument { get; private set; }
        public byte ChangeDocumentStatus { get; private set; }
        public byte DeleteAppointment { get; private set; }
        public byte EditInvoice { get; private set; }
        public byte EditPayment { get; private set; }
        public byte EditDocument { get; private set; }
        public byte LockDepartment { get; private set; }
        public byte PMUserAccess { get; private set; }
        public byte PrestUserAccess { get; private set; }
        public byte AssessInterestCharge { get; private set; }
        public byte CreateInvoice { get; private set; }
        public byte CreatePayment { get; private set; }
        public byte CreateRefund { get; private set; }
        public byte EditRefund { get; private set; }
        public byte DeleteRefund { get; private set; }
        public byte CreateDocument { get; private set; }
        public byte ASAccess { get; private set; }
        public byte AllowHCIASubmission { get; private set; }
        public byte AllowHCIACreate { get; private set; }
        public byte PMCreatedPatientAccess { get; private set; }
        public byte PMCreateCharges { get; private set; }
        public byte PMEditCharges { get; private set; }
        public byte PMDeleteCharges { get; private set; }
        public byte PMAccessCustomCol { get; private set; }
        public byte PMSoapNotesAdd { get; private set; }
        public byte PMSoapNotesDelete { get; private set; }
        public byte PMCorrespondenceAdd { get; private set; }
        public byte PMCorrespondenceDelete { get; private set; }
        public byte PMEditPatientStatus { get; private set; }
        public byte PMEditCaseStatus { get; private set; }
        public byte eBroadCastAccess { get; private set; }
        public byte CreatePaymentFromAppts { get; private set; }
        public byte PMAddPatient { get; private set; }
        public byte AddAppointmentNote { get; private set; }
        public byte EditAppointmentNote { get; private set; }
        public byte DeleteAppointmentNote { get; private set; }
        /// <summary>
        /// EXRCIsAvailable is bool? while EMIsAvailable below is a plain bool, so Read uses
        /// GetBoolNullable here and GetBool there. Code that tests this value must treat null as
        /// its own case: for a null value, both EXRCIsAvailable == true and EXRCIsAvailable ==
        /// false evaluate to false.
        /// </summary>
        public bool? EXRCIsAvailable { get; private set; }
        /// <summary>
        /// Both role id properties are int? and read with GetIntegerNullable, unlike the plain int
        /// DepID above.
        /// </summary>
        public int? EXRCUserRoleId { get; private set; }
        /// <summary>
        /// This is the plain bool partner of EXRCIsAvailable, so an empty cell here cannot surface
        /// as null.
        /// </summary>
        public bool EMIsAvailable { get; private set; }
        public int? EMUserRoleId { get; private set; }
        /// <summary>
        /// The properties from PMAccess through HCAITracking are nullable shorts, and those from
        /// PMTrackingTab on are nullable bytes. Read assigns them after the byte flags and not in
        /// declared order. That order has no effect, because each assignment reads its own column
        /// and none depends on another.
        /// </summary>
        public short? PMAccess { get; private set; }
        public short? PMAccountActivity { get; private set; }
        public short? PMPaperwork { get; private set; }
        public short? PMSoapNotes { get; private set; }
        public short? ReportManagerAccess { get; private set; }
        public short? BackupAccess { get; private set; }
        public short? HCAITracking { get; private set; }
        /// <summary>
        /// The nullable bytes from here to the end are read with GetByteNullable. Assigning them
        /// with GetByte would still compile, because byte converts implicitly to byte?, but it
        /// would lose the null case.
        /// </summary>
        public byte? PMTrackingTab { get; private set; }
        public byte? BatchBilling { get; private set; }
        public byte? PMAlertsAndReminders { get; private set; }
        public byte? PMCorrespondence { get; private set; }
        public byte? PMSoapNotesEdit { get; private set; }
        public byte? PMCorrespondenceEdit { get; private set; }
        public byte? PMShowCaseBalance { get; private set; }
        public byte? PMShowCaseUnbilled { get; private set; }
        public byte? PrefDisplayAllAppts { get; private set; }
        public byte? PMCharges { get; private set; }
        public byte? PMBillingStatement { get; private set; }
        public byte? PMReferral { get; private set; }
        /// <summary>
        /// Read uses this exact string as the column key, so renaming the property does not change
        /// which column is read, and the two must be kept in step by hand.
        /// </summary>
        public byte? chkSOAPCantBeAccessedByOthers { get; private set; }

        /// <summary>
        /// Builds a record from a row whose table must contain every column named in the
        /// initializer. DataRow's string indexer throws ArgumentException for a column the table
        /// lacks. Because all assignments sit in one object initializer, the exception leaves Read
        /// before record is returned, so the caller never receives a partly filled object. A null
        /// row throws NullReferenceException at the first indexer access, on UserName.
        /// </summary>
        public static TempUser Read(DataRow row)
        {
            // Each entry passes the raw cell object, which is DBNull.Value for an empty database
            // field, to the helper whose result type fits the property. A mismatched pairing is
            // only caught at compile time when no implicit conversion exists. For example,
            // GetInteger into a short property fails to compile, but GetShort into a short?
            // property compiles without complaint.
            var record = new TempUser
            {
                UserName = ServiceConvert.GetString(row["UserName"]),
                SMAccess = ServiceConvert.GetShortNullable(row["SMAccess"]),
                PPAccess = ServiceConvert.GetShortNullable(row["PPAccess"]),
                RMAccess = ServiceConvert.GetShortNullable(row["RMAccess"]),
                AMAccess = ServiceConvert.GetShortNullable(row["AMAccess"]),
                POSAccess = ServiceConvert.GetShortNullable(row["POSAccess"]),
                ASBusinessAccess = ServiceConvert.GetShortNullable(row["ASBusinessAccess"]),
                ASPaymentMethods = ServiceConvert.GetShortNullable(row["ASPaymentMethods"]),
                ASTaxes = ServiceConvert.GetShortNullable(row["ASTaxes"]),
                ASInsuranceCompanies = ServiceConvert.GetShortNullable(row["ASInsuranceCompanies"]),
                ASServiceCodes = ServiceConvert.GetShortNullable(row["ASServiceCodes"]),
                ASInjuryCodes = ServiceConvert.GetShortNullable(row["ASInjuryCodes"]),
                ASStaffTypes = ServiceConvert.GetShortNullable(row["ASStaffTypes"]),
                ASLegalReps = ServiceConvert.GetShortNullable(row["ASLegalReps"]),
                ASReferrals = ServiceConvert.GetShortNullable(row["ASReferrals"]),
                ASUsers = ServiceConvert.GetShortNullable(row["ASUsers"]),
                HCAIFeatures = ServiceConvert.GetShort(row["HCAIFeatures"]),
                CompleteAccessToAppBook = ServiceConvert.GetShort(row["CompleteAccessToAppBook"]),
                RmpAccess = ServiceConvert.GetInteger(row["RmpAccess"]),
                DepID = ServiceConvert.GetInteger(row["DepID"]),
                DeleteInvoice = ServiceConvert.GetByte(row["DeleteInvoice"]),
                ChangeInvoiceStatus = ServiceConvert.GetByte(row["ChangeInvoiceStatus"]),
                DeletePayment = ServiceConvert.GetByte(row["DeletePayment"]),
                DeleteDocument = ServiceConvert.GetByte(row["DeleteDocument"]),
                ChangeDocumentStatus = ServiceConvert.GetByte(row["ChangeDocumentStatus"]),
                DeleteAppointment = ServiceConvert.GetByte(row["DeleteAppointment"]),
                EditInvoice = ServiceConvert.GetByte(row["EditInvoice"]),
                EditPayment = ServiceConvert.GetByte(row["EditPayment"]),
                EditDocument = ServiceConvert.GetByte(row["EditDocument"]),
                LockDepartment = ServiceConvert.GetByte(row["LockDepartment"]),
                PMUserAccess = ServiceConvert.GetByte(row["PMUserAccess"]),
                PrestUserAccess = ServiceConvert.GetByte(row["PrestUserAccess"]),
                AssessInterestCharge = ServiceConvert.GetByte(row["AssessInterestCharge"]),
                CreateInvoice = ServiceConvert.GetByte(row["CreateInvoice"]),
                CreatePayment = ServiceConvert.GetByte(row["CreatePayment"]),
                CreateRefund = ServiceConvert.GetByte(row["CreateRefund"]),
                EditRefund = ServiceConvert.GetByte(row["EditRefund"]),
                DeleteRefund = ServiceConvert.GetByte(row["DeleteRefund"]),
                CreateDocument = ServiceConvert.GetByte(row["CreateDocument"]),
                ASAccess = ServiceConvert.GetByte(row["ASAccess"]),
                AllowHCIASubmission = ServiceConvert.GetByte(row["AllowHCIASubmission"]),
                AllowHCIACreate = ServiceConvert.GetByte(row["AllowHCIACreate"]),
                PMCreatedPatientAccess = ServiceConvert.GetByte(row["PMCreatedPatientAccess"]),
                PMCreateCharges = ServiceConvert.GetByte(row["PMCreateCharges"]),
                PMEditCharges = ServiceConvert.GetByte(row["PMEditCharges"]),
                PMDeleteCharges = ServiceConvert.GetByte(row["PMDeleteCharges"]),
                PMAccessCustomCol = ServiceConvert.GetByte(row["PMAccessCustomCol"]),
                PMSoapNotesAdd = ServiceConvert.GetByte(row["PMSoapNotesAdd"]),
                PMSoapNotesDelete = ServiceConvert.GetByte(row["PMSoapNotesDelete"]),
                PMCorrespondenceAdd = ServiceConvert.GetByte(row["PMCorrespondenceAdd"]),
                PMCorrespondenceDelete = ServiceConvert.GetByte(row["PMCorrespondenceDelete"]),
                PMEditPatientStatus = ServiceConvert.GetByte(row["PMEditPatientStatus"]),
                PMEditCaseStatus = ServiceConvert.GetByte(row["PMEditCaseStatus"]),
                eBroadCastAccess = ServiceConvert.GetByte(row["eBroadCastAccess"]),
                CreatePaymentFromAppts = ServiceConvert.GetByte(row["CreatePaymentFromAppts"]),
                PMAddPatient = ServiceConvert.GetByte(row["PMAddPatient"]),
                AddAppointmentNote = ServiceConvert.GetByte(row["AddAppointmentNote"]),
                EditAppointmentNote = ServiceConvert.GetByte(row["EditAppointmentNote"]),
                DeleteAppointmentNote = ServiceConvert.GetByte(row["DeleteAppointmentNote"]),
                EMIsAvailable = ServiceConvert.GetBool(row["EMIsAvailable"]),
                EMUserRoleId = ServiceConvert.GetIntegerNullable(row["EMUserRoleId"]),
                EXRCIsAvailable = ServiceConvert.GetBoolNullable(row["EXRCIsAvailable"]),
                EXRCUserRoleId = ServiceConvert.GetIntegerNullable(row["EXRCUserRoleId"]),
                BackupAccess = ServiceConvert.GetShortNullable(row["BackupAccess"]),
                PMPaperwork = ServiceConvert.GetShortNullable(row["PMPaperwork"]),
                HCAITracking = ServiceConvert.GetShortNullable(row["HCAITracking"]),
                BatchBilling = ServiceConvert.GetByteNullable(row["BatchBilling"]),
                PMAlertsAndReminders = ServiceConvert.GetByteNullable(row["PMAlertsAndReminders"]),
                PMCorrespondence = ServiceConvert.GetByteNullable(row["PMCorrespondence"]),
                PMCorrespondenceEdit = ServiceConvert.GetByteNullable(row["PMCorrespondenceEdit"]),
                PMShowCaseUnbilled = ServiceConvert.GetByteNullable(row["PMShowCaseUnbilled"]),
                PMCharges = ServiceConvert.GetByteNullable(row["PMCharges"]),
                PMAccountActivity = ServiceConvert.GetShortNullable(row["PMAccountActivity"]),
                PMSoapNotes = ServiceConvert.GetShortNullable(row["PMSoapNotes"]),
                ReportManagerAccess = ServiceConvert.GetShortNullable(row["ReportManagerAccess"]),
                PMTrackingTab = ServiceConvert.GetByteNullable(row["PMTrackingTab"]),
                PMSoapNotesEdit = ServiceConvert.GetByteNullable(row["PMSoapNotesEdit"]),
                PMShowCaseBalance = ServiceConvert.GetByteNullable(row["PMShowCaseBalance"]),
                PrefDisplayAllAppts = ServiceConvert.GetByteNullable(row["PrefDisplayAllAppts"]),
                PMBillingStatement = ServiceConvert.GetByteNullable(row["PMBillingStatement"]),
                PMReferral = ServiceConvert.GetByteNullable(row["PMReferral"]),
                chkSOAPCantBeAccessedByOthers = ServiceConvert.GetByteNullable(row["chkSOAPCantBeAccessedByOthers"]),
                PMAccess = ServiceConvert.GetShortNullable(row["PMAccess"]),
            };
            // The object is returned as built, and since every setter is private, code outside the
            // class cannot change its values afterwards.
            return record;
        }

    }
}
