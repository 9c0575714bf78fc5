/*
 * Holds one user's permission values read from a database row. The static Read method is the only
 * shown code that sets them: it builds a User from a DataRow through ServiceConvert, and every
 * property takes the column with its own name. Setters are private, so callers get a read-only
 * snapshot. A User made with the implicit parameterless constructor keeps the default values null,
 * 0 or false. Values are stored as typed by the column readers and are not interpreted here.
 */
using System.Data;
using System.Web.Services;
using System.Windows.Forms;
using WellaRel.Utils;
using System.Data.SqlTypes;

namespace WellaRel.Model
{
    //Roles
    public class User
    {
        /// <summary>
        /// Read passes "" as GetString's second argument, the same place where the numeric readers
        /// get 0.
        /// </summary>
        public string UserName { get; private set; }
        /// <summary>
        /// The properties from here to ASUsers are nullable shorts filled by GetShortNullable, so
        /// they can hold null as well as a number. Callers must test for null before using them as
        /// numbers, unlike the plain shorts below.
        /// </summary>
        public short? PMAccess { get; private set; }
        public short? PMAccountActivity { get; private set; }
        public short? PMPaperwork { get; private set; }
        public short? PMSoapNotes { get; private set; }
        public short? SMAccess { get; private set; }
        public short? PPAccess { get; private set; }
        public short? RMAccess { get; private set; }
        public short? AMAccess { get; private set; }
        public short? POSAccess { get; private set; }
        public short? ReportManagerAccess { get; private set; }
        public short? BackupAccess { get; private set; }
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
        /// HCAITracking, HCAIFeatures and CompleteAccessToAppBook are plain shorts read with
        /// GetShort and a second argument of 0, so they can never be null.
        /// </summary>
        public short HCAITracking { get; private set; }
        public short HCAIFeatures { get; private set; }
        public short CompleteAccessToAppBook { get; private set; }
        /// <summary>
        /// These byte values, like the long byte list after Read, are read with GetByte and 0 as
        /// the second argument.
        /// </summary>
        public byte PMTrackingTab { get; private set; }
        public byte BatchBilling { get; private set; }
        /// <summary>
        /// RmpAccess is an int read with GetInteger, unlike the short and byte entries around it.
        /// </summary>
        public int RmpAccess { get; private set; }
        public byte PMAlertsAndReminders { get; private set; }


        /// <summary>
        /// Builds a User from one DataRow by indexing the row with each property's name as a column
        /// name. Every listed column must exist in the row's table: DataRow's string indexer throws
        /// ArgumentException for an unknown column, so one missing column fails the whole read and
        /// nothing is returned. A null row fails at the first lookup with NullReferenceException.
        /// Handling of DBNull and of the raw cell type is left to ServiceConvert.
        /// </summary>
        public static User Read(DataRow row)
        {
            // The object initializer runs its assignments top to bottom after the parameterless
            // constructor. Each assignment reads only its own column, so their order does not
            // change the result. The private setters are reachable here because Read is a member
            // of User.
            User obj = new User()
            {
                UserName = ServiceConvert.GetString(row["UserName"], ""),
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
                HCAIFeatures = ServiceConvert.GetShort(row["HCAIFeatures"], 0),
                CompleteAccessToAppBook = ServiceConvert.GetShort(row["CompleteAccessToAppBook"], 0),
                RmpAccess = ServiceConvert.GetInteger(row["RmpAccess"], 0),
                DepID = ServiceConvert.GetInteger(row["DepID"], 0),
                DeleteInvoice = ServiceConvert.GetByte(row["DeleteInvoice"], 0),
                ChangeInvoiceStatus = ServiceConvert.GetByte(row["ChangeInvoiceStatus"], 0),
                DeletePayment = ServiceConvert.GetByte(row["DeletePayment"], 0),
                DeleteDocument = ServiceConvert.GetByte(row["DeleteDocument"], 0),
                ChangeDocumentStatus = ServiceConvert.GetByte(row["ChangeDocumentStatus"], 0),
                DeleteAppointment = ServiceConvert.GetByte(row["DeleteAppointment"], 0),
                EditInvoice = ServiceConvert.GetByte(row["EditInvoice"], 0),
                EditPayment = ServiceConvert.GetByte(row["EditPayment"], 0),
                EditDocument = ServiceConvert.GetByte(row["EditDocument"], 0),
                LockDepartment = ServiceConvert.GetByte(row["LockDepartment"], 0),
                PMUserAccess = ServiceConvert.GetByte(row["PMUserAccess"], 0),
                PrestUserAccess = ServiceConvert.GetByte(row["PrestUserAccess"], 0),
                AssessInterestCharge = ServiceConvert.GetByte(row["AssessInterestCharge"], 0),
                CreateInvoice = ServiceConvert.GetByte(row["CreateInvoice"], 0),
                CreatePayment = ServiceConvert.GetByte(row["CreatePayment"], 0),
                CreateRefund = ServiceConvert.GetByte(row["CreateRefund"], 0),
                EditRefund = ServiceConvert.GetByte(row["EditRefund"], 0),
                DeleteRefund = ServiceConvert.GetByte(row["DeleteRefund"], 0),
                CreateDocument = ServiceConvert.GetByte(row["CreateDocument"], 0),
                ASAccess = ServiceConvert.GetByte(row["ASAccess"], 0),
                AllowHCIASubmission = ServiceConvert.GetByte(row["AllowHCIASubmission"], 0),
                AllowHCIACreate = ServiceConvert.GetByte(row["AllowHCIACreate"], 0),
                PMCreatedPatientAccess = ServiceConvert.GetByte(row["PMCreatedPatientAccess"], 0),
                PMCreateCharges = ServiceConvert.GetByte(row["PMCreateCharges"], 0),
                PMEditCharges = ServiceConvert.GetByte(row["PMEditCharges"], 0),
                PMDeleteCharges = ServiceConvert.GetByte(row["PMDeleteCharges"], 0),
                PMAccessCustomCol = ServiceConvert.GetByte(row["PMAccessCustomCol"], 0),
                PMSoapNotesAdd = ServiceConvert.GetByte(row["PMSoapNotesAdd"], 0),
                PMSoapNotesDelete = ServiceConvert.GetByte(row["PMSoapNotesDelete"], 0),
                PMCorrespondenceAdd = ServiceConvert.GetByte(row["PMCorrespondenceAdd"], 0),
                PMCorrespondenceDelete = ServiceConvert.GetByte(row["PMCorrespondenceDelete"], 0),
                PMEditPatientStatus = ServiceConvert.GetByte(row["PMEditPatientStatus"], 0),
                PMEditCaseStatus = ServiceConvert.GetByte(row["PMEditCaseStatus"], 0),
                eBroadCastAccess = ServiceConvert.GetByte(row["eBroadCastAccess"], 0),
                CreatePaymentFromAppts = ServiceConvert.GetByte(row["CreatePaymentFromAppts"], 0),
                PMAddPatient = ServiceConvert.GetByte(row["PMAddPatient"], 0),
                AddAppointmentNote = ServiceConvert.GetByte(row["AddAppointmentNote"], 0),
                EditAppointmentNote = ServiceConvert.GetByte(row["EditAppointmentNote"], 0),
                DeleteAppointmentNote = ServiceConvert.GetByte(row["DeleteAppointmentNote"], 0),
                EMIsAvailable = ServiceConvert.GetBool(row["EMIsAvailable"]),
                EMUserRoleId = ServiceConvert.GetIntegerNullable(row["EMUserRoleId"]),
                EXRCIsAvailable = ServiceConvert.GetBoolNullable(row["EXRCIsAvailable"]),
                EXRCUserRoleId = ServiceConvert.GetIntegerNullable(row["EXRCUserRoleId"]),
                PrefDisplayAllAppts = ServiceConvert.GetByte(row["PrefDisplayAllAppts"], 0),
                PMBillingStatement = ServiceConvert.GetByte(row["PMBillingStatement"], 0),
                PMReferral = ServiceConvert.GetByte(row["PMReferral"], 0),
                chkSOAPCantBeAccessedByOthers = ServiceConvert.GetByte(row["chkSOAPCantBeAccessedByOthers"], 0),
                PMPaperwork = ServiceConvert.GetShortNullable(row["PMPaperwork"]),
                PMAccountActivity = ServiceConvert.GetShortNullable(row["PMAccountActivity"]),
                PMSoapNotes = ServiceConvert.GetShortNullable(row["PMSoapNotes"]),
                ReportManagerAccess = ServiceConvert.GetShortNullable(row["ReportManagerAccess"]),
                BackupAccess = ServiceConvert.GetShortNullable(row["BackupAccess"]),
                HCAITracking = ServiceConvert.GetShort(row["HCAITracking"], 0),
                PMTrackingTab = ServiceConvert.GetByte(row["PMTrackingTab"], 0),
                BatchBilling = ServiceConvert.GetByte(row["BatchBilling"], 0),
                PMAlertsAndReminders = ServiceConvert.GetByte(row["PMAlertsAndReminders"], 0),
                PMCorrespondence = ServiceConvert.GetByte(row["PMCorrespondence"], 0),
                PMSoapNotesEdit = ServiceConvert.GetByte(row["PMSoapNotesEdit"], 0),
                PMCorrespondenceEdit = ServiceConvert.GetByte(row["PMCorrespondenceEdit"], 0),
                PMShowCaseBalance = ServiceConvert.GetByte(row["PMShowCaseBalance"], 0),
                PMShowCaseUnbilled = ServiceConvert.GetByte(row["PMShowCaseUnbilled"], 0),
                PMCharges = ServiceConvert.GetByte(row["PMCharges"], 0),
                PMAccess = ServiceConvert.GetShortNullable(row["PMAccess"])
            };
            // Each call returns a new User; no instance is cached or shared.
            return obj;
        }

        /// <summary>
        /// DepID is read with GetInteger; it and RmpAccess are the only plain int properties.
        /// </summary>
        public int DepID { get; private set; }
        /// <summary>
        /// From here to PMReferral every property is a byte read with GetByte(row[...], 0). Read
        /// assigns them in a different order from these declarations, so a new property needs both
        /// its declaration and its line in Read, with the column name spelled exactly as the
        /// property.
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
        public byte PMCorrespondence { get; private set; }
        public byte AllowHCIASubmission { get; private set; }
        public byte AllowHCIACreate { get; private set; }
        public byte PMCreatedPatientAccess { get; private set; }
        public byte PMCreateCharges { get; private set; }
        public byte PMEditCharges { get; private set; }
        public byte PMDeleteCharges { get; private set; }
        public byte PMAccessCustomCol { get; private set; }
        public byte PMSoapNotesAdd { get; private set; }
        public byte PMSoapNotesEdit { get; private set; }
        public byte PMSoapNotesDelete { get; private set; }
        public byte PMCorrespondenceAdd { get; private set; }
        public byte PMCorrespondenceEdit { get; private set; }
        public byte PMCorrespondenceDelete { get; private set; }
        public byte PMShowCaseBalance { get; private set; }
        public byte PMShowCaseUnbilled { get; private set; }
        public byte PMEditPatientStatus { get; private set; }
        public byte PMEditCaseStatus { get; private set; }
        public byte PrefDisplayAllAppts { get; private set; }
        public byte eBroadCastAccess { get; private set; }
        public byte CreatePaymentFromAppts { get; private set; }
        public byte PMAddPatient { get; private set; }
        public byte PMCharges { get; private set; }
        public byte PMBillingStatement { get; private set; }
        public byte AddAppointmentNote { get; private set; }
        public byte EditAppointmentNote { get; private set; }
        public byte DeleteAppointmentNote { get; private set; }
        public byte PMReferral { get; private set; }
        /// <summary>
        /// EMIsAvailable is a plain bool read with GetBool and no second argument. EXRCIsAvailable
        /// below is a nullable bool from GetBoolNullable, so only that one can be null.
        /// </summary>
        public bool EMIsAvailable { get; private set; }
        /// <summary>
        /// Both role ids are nullable ints from GetIntegerNullable; check them for null before use.
        /// </summary>
        public int? EMUserRoleId { get; private set; }
        /// <summary>
        /// chkSOAPCantBeAccessedByOthers keeps its column's name as it stands and is read as a
        /// byte, like the other flags.
        /// </summary>
        public byte chkSOAPCantBeAccessedByOthers { get; private set; }
        public bool? EXRCIsAvailable { get; private set; }
        public int? EXRCUserRoleId { get; private set; }

    }
}
