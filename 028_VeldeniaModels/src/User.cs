/*
 * Holds an application user: login name and password, staff member number and name, and per-area
 * access values stored as short, nullable short, byte, int and bool, plus EM and EXRC role links.
 * Per-module parameters for eClaims, HCAI, OHIP, recycle bin and WSIB, along with payment
 * distribution logs, are collections that the constructor starts empty. Unmapped members derive
 * state: IsEnabled from the first parameter of four modules, IsAdmin and IsExrcEditable from the
 * user name, and IsExrcAvailable as a non-null view of EXRCIsAvailable. A separate dictionary of
 * named privileges is attached through SetPrivileges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldenia.Models.AbstractLayer;
using Veldenia.Models.Attributes;

namespace Veldenia.Models
{
    public class User : AbstractEntity
    {

        /// <summary>
        /// This is a public field, not a property. It is null on a new user until assigned, and
        /// assigning it raises no change notification.
        /// </summary>
        public Dictionary<string, bool> EmPrivileges;
        /// <summary>
        /// Stores the caller's dictionary reference itself, so later changes the caller makes to
        /// that dictionary show up here too. Passing null clears it.
        /// </summary>
        public void SetPrivileges(Dictionary<string,bool> emPrivileges)
        {
            EmPrivileges = emPrivileges;
        }

        /// <summary>
        /// All six collections start empty. On a new user, each FirstOrDefault in IsEnabled
        /// therefore returns null, and IsEnabled is false.
        /// </summary>
        public User()
        {
            this.eClaimsUserParameters = new HashSet<eClaimsUserParameter>();
            this.HCAIUserParameters = new HashSet<HCAIUserParameter>();
            this.OHIPUserParameters = new HashSet<OHIPUserParameter>();
            this.RecycleBinUserParameters = new HashSet<RecycleBinUserParameter>();
            this.WSIBUserParameters = new HashSet<WSIBUserParameter>();
            this.PaymentDistributionLogs = new HashSet<PaymentDistributionLog>();
        }
    
        /// <summary>
        /// IsAdmin and IsExrcEditable are computed from this value on every read.
        /// </summary>
        public string UserName { get; set; }
        public string Password { get; set; }
        public short Status { get; set; }
        public short StaffMember { get; set; }
        public string StaffName { get; set; }
        /// <summary>
        /// Nullable access values like this one can be null, and callers must handle that case
        /// apart from any stored number.
        /// </summary>
        public Nullable<short> PMAccess { get; set; }
        public Nullable<short> PMAccountActivity { get; set; }
        public Nullable<short> PMPaperwork { get; set; }
        public Nullable<short> PMSoapNotes { get; set; }
        public Nullable<short> SMAccess { get; set; }
        public Nullable<short> PPAccess { get; set; }
        public Nullable<short> RMAccess { get; set; }
        public Nullable<short> AMAccess { get; set; }
        public Nullable<short> POSAccess { get; set; }
        public Nullable<short> ReportManagerAccess { get; set; }
        public Nullable<short> BackupAccess { get; set; }
        public Nullable<short> ASBusinessAccess { get; set; }
        public Nullable<short> ASPaymentMethods { get; set; }
        public Nullable<short> ASTaxes { get; set; }
        public Nullable<short> ASInsuranceCompanies { get; set; }
        public Nullable<short> ASServiceCodes { get; set; }
        public Nullable<short> ASInjuryCodes { get; set; }
        public Nullable<short> ASStaffTypes { get; set; }
        public Nullable<short> ASLegalReps { get; set; }
        public Nullable<short> ASReferrals { get; set; }
        public Nullable<short> ASUsers { get; set; }
        public short HCAITracking { get; set; }
        public short HCAIFeatures { get; set; }
        public short CompleteAccessToAppBook { get; set; }
        /// <summary>
        /// From here on, most access values are bytes rather than shorts, with some int, bool and
        /// string members mixed in. Readers must match each member's own type.
        /// </summary>
        public byte PMTrackingTab { get; set; }
        public byte BatchBilling { get; set; }
        public int RmpAccess { get; set; }
        public byte PMAlertsAndReminders { get; set; }
        public int DepID { get; set; }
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
        public byte PMCorrespondence { get; set; }
        public byte AllowHCIASubmission { get; set; }
        public byte AllowHCIACreate { get; set; }
        public byte PMCreatedPatientAccess { get; set; }
        public byte PMCreateCharges { get; set; }
        public byte PMEditCharges { get; set; }
        public byte PMDeleteCharges { get; set; }
        public byte PMAccessCustomCol { get; set; }
        public byte PMSoapNotesAdd { get; set; }
        public byte PMSoapNotesEdit { get; set; }
        public byte PMSoapNotesDelete { get; set; }
        public byte PMCorrespondenceAdd { get; set; }
        public byte PMCorrespondenceEdit { get; set; }
        public byte PMCorrespondenceDelete { get; set; }
        public byte PMShowCaseBalance { get; set; }
        public byte PMShowCaseUnbilled { get; set; }
        public byte PMEditPatientStatus { get; set; }
        public byte PMEditCaseStatus { get; set; }
        public byte PrefDisplayAllAppts { get; set; }
        public byte eBroadCastAccess { get; set; }
        public byte CreatePaymentFromAppts { get; set; }
        public byte PMAddPatient { get; set; }
        public byte PMCharges { get; set; }
        public byte PMBillingStatement { get; set; }
        public byte AddAppointmentNote { get; set; }
        public byte EditAppointmentNote { get; set; }
        public byte DeleteAppointmentNote { get; set; }
        public byte PMReferral { get; set; }
        public bool EMIsAvailable { get; set; }
        /// <summary>
        /// This is nullable, so a user can exist without an EM role id. It pairs by name with the
        /// EM_UserRole navigation.
        /// </summary>
        public Nullable<int> EMUserRoleId { get; set; }
        public byte chkSOAPCantBeAccessedByOthers { get; set; }
        /// <summary>
        /// Read and written as a plain bool through IsExrcAvailable.
        /// </summary>
        public Nullable<bool> EXRCIsAvailable { get; set; }
        /// <summary>
        /// Pairs by name with the EXRC_UserRole navigation.
        /// </summary>
        public Nullable<int> EXRCUserRoleId { get; set; }
        public Nullable<bool> EXRCIsActive { get; set; }
        public string EXRCUserId { get; set; }
        public string EXRCUserLastName { get; set; }
        public string EXRCUserFirstName { get; set; }
        public string EXRCUserEmail { get; set; }
        public string EXRCUserLanguage { get; set; }
        public string EdtDefaultModule { get; set; }
    
        public virtual ICollection<eClaimsUserParameter> eClaimsUserParameters { get; set; }
        public virtual EM_UserRole EM_UserRole { get; set; }
        public virtual EXRC_UserRole EXRC_UserRole { get; set; }
        public virtual ICollection<HCAIUserParameter> HCAIUserParameters { get; set; }
        public virtual ICollection<OHIPUserParameter> OHIPUserParameters { get; set; }
        public virtual ICollection<RecycleBinUserParameter> RecycleBinUserParameters { get; set; }
        public virtual ICollection<WSIBUserParameter> WSIBUserParameters { get; set; }
        public virtual ICollection<PaymentDistributionLog> PaymentDistributionLogs { get; set; }

        /// <summary>
        /// True when the first parameter in any of the eClaims, WSIB, HCAI or OHIP sets has
        /// IsAvailable true. Later items in a set are not consulted, a null or empty set adds
        /// nothing, and RecycleBinUserParameters is not checked. Example: with eClaims empty, the
        /// WSIB first item unavailable and the HCAI first item available, the result is true. It is
        /// recomputed on every read and raises no change.
        /// </summary>
        public bool IsEnabled => eClaimsUserParameters?.FirstOrDefault()?.IsAvailable==true
                                 || WSIBUserParameters?.FirstOrDefault()?.IsAvailable==true
                                 || HCAIUserParameters?.FirstOrDefault()?.IsAvailable==true
                                 || OHIPUserParameters?.FirstOrDefault()?.IsAvailable == true ;
        /// <summary>
        /// Compares the user name, lowercased, to two fixed names. A null UserName is not admin.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool IsAdmin => UserName?.ToLower() == "sa" || UserName?.ToLower() == "admin";
        /// <summary>
        /// Negates IsAdmin: a user named "SA" or "Admin" is not editable, while a user with a null
        /// UserName is.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool IsExrcEditable => !IsAdmin;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool IsExrcAvailable
        {
            // A null EXRCIsAvailable reads as false.
            get => EXRCIsAvailable.GetValueOrDefault();
            set
            {
                // The setter stores the value and raises change even when it is unchanged. As a
                // result, reading a null EXRCIsAvailable and writing it back stores false.
                EXRCIsAvailable = value;
                RaisePropertyChanged();
            }
        }
    }
}
