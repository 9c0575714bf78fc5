/*
 * Enforces a program's subscription and seat limit using a SQL Server database and a remote expiry
 * web service, and can also launch an external update checker. The public Check stores connection,
 * workstation and user details in static fields, then reads the stored licence row, counts
 * sessions in use and asks the service for the current expiry and seat limit. It writes the
 * encoded answer back and ends in one of three ways: it terminates the process, it changes user
 * permissions, or it starts two timers. Those timers call static handlers that refresh this
 * workstation's session row every 20 seconds and repeat the expiry check every eight hours.
 * ChangeUsersRole copies permissions into TempUsers before lowering them and copies them back
 * later. KillProcess stops the timers, deletes the session row and terminates the process.
 */
namespace WellaRel
{
    #region using...

    using PelterelWS;
    using Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Security;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using global::ElteBex.Api.Utils;
    using static global::ElteBex.Api.Visual.Delegates;
    using global::ElteBex.Model;
    using WellaRel.Sql;
    using WellaRel.ElteBex;
    using WellaRel.Utils;
    using Timer = System.Timers.Timer;

    #endregion using...

    /// <summary>
    /// Exposed to COM with an automatically generated dual interface, so the public methods can be
    /// called by COM clients as well as by .NET code.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Manager : IManager
    {
        // Member variables

        private bool _init;
        /// <summary>
        /// Optional logging callback. When it is set, Check rebuilds the connection string on every
        /// call and writes diagnostic lines through it. It also rethrows service errors and returns
        /// before showing a form, changing permissions or starting the timers.
        /// </summary>
        public static Add2Log Add2Log;

        /// <summary>
        /// Optional XML file whose first child element holds a replacement URL for the expiry web
        /// service; GetUrlFromFile reads it on every proxy creation.
        /// </summary>
        private const string FileNameUrl = @"c:\UOBackup\WellaRel.xml";
        /// <summary>
        /// Compared with associatedAppName to detect the scheduling application, and used as the
        /// process name whose exit also ends this process.
        /// </summary>
        private const string UniversalSchedulingName = "Universal Scheduling";

        /// <summary>
        /// Static state shared by the instance Check method and the static timer handlers. The
        /// public Check fills it in before anything else reads it, and it is read later on timer
        /// threads.
        /// </summary>
        private static bool _isUniversalScheduling;
        /// <summary>
        /// Machine name and Windows user name together identify this session's row in
        /// Authorized_Clients.
        /// </summary>
        private static string _workstationName;
        private static string _winUserName;
        /// <summary>
        /// Built by the public Check; every database call in this class, including those in the
        /// timer handlers, opens a new connection with it.
        /// </summary>
        private static string _connectionString;
        /// <summary>
        /// Account identifier sent to the service. Check sets it to the stored WebID or to a new
        /// GUID, and clears it again when a new GUID could not be registered. UpdateReleaseDate
        /// requires it.
        /// </summary>
        private static string _accountWebId;
        /// <summary>
        /// Repeating timers created once by StartProcess and disposed and set to null by
        /// KillProcess; the null checks in both methods make repeated calls change nothing.
        /// </summary>
        private static Timer _expireTimer;
        private static Timer _updateSessionTimer;

        #region sqlTempUser

        private const string sqlTempUser =
            @"INSERT TempUsers (SMAccess,PPAccess,RMAccess,AMAccess,POSAccess,ASBusinessAccess,
ASPaymentMethods,ASTaxes,ASInsuranceCompanies,ASServiceCodes,ASInjuryCodes,ASStaffTypes,ASLegalReps,ASReferrals,ASUsers,HCAIFeatures,
CompleteAccessToAppBook,RmpAccess,DepID,DeleteInvoice,ChangeInvoiceStatus,DeletePayment,DeleteDocument,ChangeDocumentStatus,DeleteAppointment,
EditInvoice,EditPayment,EditDocument,LockDepartment,PMUserAccess,PrestUserAccess,AssessInterestCharge,CreateInvoice,CreatePayment,CreateRefund,
EditRefund,DeleteRefund,CreateDocument,ASAccess,AllowHCIASubmission,AllowHCIACreate,PMCreatedPatientAccess,PMCreateCharges,PMEditCharges,
PMDeleteCharges,PMAccessCustomCol,PMSoapNotesAdd,PMSoapNotesDelete,PMCorrespondenceAdd,PMCorrespondenceDelete,PMEditPatientStatus,
PMEditCaseStatus,eBroadCastAccess,CreatePaymentFromAppts,PMAddPatient,AddAppointmentNote,EditAppointmentNote,DeleteAppointmentNote,
EMIsAvailable,EMUserRoleId,EXRCIsAvailable,EXRCUserRoleId,
PrefDisplayAllAppts, PMBillingStatement, PMReferral, chkSOAPCantBeAccessedByOthers,
PMPaperwork, PMAccountActivity, PMSoapNotes, ReportManagerAccess,
BackupAccess, HCAITracking, PMTrackingTab, BatchBilling,
PMAlertsAndReminders, PMCorrespondence, PMSoapNotesEdit, PMCorrespondenceEdit,
PMShowCaseBalance, PMShowCaseUnbilled, PMCharges, PMAccess,
UserName) 

Values (@SMAccess,@PPAccess,@RMAccess,@AMAccess,@POSAccess,@ASBusinessAccess,
@ASPaymentMethods,@ASTaxes,@ASInsuranceCompanies,@ASServiceCodes,@ASInjuryCodes,@ASStaffTypes,@ASLegalReps,@ASReferrals,@ASUsers,@HCAIFeatures,
@CompleteAccessToAppBook,@RmpAccess,@DepID,@DeleteInvoice,@ChangeInvoiceStatus,@DeletePayment,@DeleteDocument,@ChangeDocumentStatus,@DeleteAppointment,
@EditInvoice,@EditPayment,@EditDocument,@LockDepartment,@PMUserAccess,@PrestUserAccess,@AssessInterestCharge,@CreateInvoice,@CreatePayment,@CreateRefund,
@EditRefund,@DeleteRefund,@CreateDocument,@ASAccess,@AllowHCIASubmission,@AllowHCIACreate,@PMCreatedPatientAccess,@PMCreateCharges,@PMEditCharges,
@PMDeleteCharges,@PMAccessCustomCol,@PMSoapNotesAdd,@PMSoapNotesDelete,@PMCorrespondenceAdd,@PMCorrespondenceDelete,@PMEditPatientStatus,
@PMEditCaseStatus,@eBroadCastAccess,@CreatePaymentFromAppts,@PMAddPatient,@AddAppointmentNote,@EditAppointmentNote,@DeleteAppointmentNote,
@EMIsAvailable,@EMUserRoleId,@EXRCIsAvailable,@EXRCUserRoleId,
@PrefDisplayAllAppts, @PMBillingStatement, @PMReferral, @chkSOAPCantBeAccessedByOthers,
@PMPaperwork, @PMAccountActivity, @PMSoapNotes, @ReportManagerAccess,
@BackupAccess, @HCAITracking, @PMTrackingTab, @BatchBilling,
@PMAlertsAndReminders, @PMCorrespondence, @PMSoapNotesEdit, @PMCorrespondenceEdit,
@PMShowCaseBalance, @PMShowCaseUnbilled, @PMCharges, @PMAccess,
@userName)";

        #endregion sqlTempUser

        #region sqlUserUpdate

        /// <summary>
        /// Update used by both the lowering path and the restore path of ChangeUsersRole. It writes
        /// every permission column of the one Users row matched by UserName, so both paths must
        /// supply all of these parameters.
        /// </summary>
        private const string sqlUserUpdate =
            @"UPDATE Users SET SMAccess=@SMAccess, PPAccess=@PPAccess, RMAccess=@RMAccess, AMAccess=@AMAccess,
POSAccess=@POSAccess,ASBusinessAccess=@ASBusinessAccess,ASPaymentMethods=@ASPaymentMethods,
ASTaxes=@ASTaxes, ASInsuranceCompanies=@ASInsuranceCompanies, ASServiceCodes=@ASServiceCodes, ASInjuryCodes=@ASInjuryCodes,ASStaffTypes=@ASStaffTypes,
ASLegalReps=@ASLegalReps, ASReferrals=@ASReferrals,ASUsers=@ASUsers,HCAIFeatures=@HCAIFeatures,CompleteAccessToAppBook=@CompleteAccessToAppBook,
RmpAccess=@RmpAccess, DepID=@DepID, DeleteInvoice=@DeleteInvoice,ChangeInvoiceStatus=@ChangeInvoiceStatus,DeletePayment=@DeletePayment, 
DeleteDocument=@DeleteDocument, ChangeDocumentStatus=@ChangeDocumentStatus, DeleteAppointment=@DeleteAppointment,EditInvoice=@EditInvoice,EditPayment=@EditPayment,
EditDocument=@EditDocument,LockDepartment=@LockDepartment,PMUserAccess=@PMUserAccess,PrestUserAccess=@PrestUserAccess,AssessInterestCharge=@AssessInterestCharge,
CreateInvoice=@CreateInvoice,CreatePayment=@CreatePayment,CreateRefund=@CreateRefund,EditRefund=@EditRefund,DeleteRefund=@DeleteRefund,CreateDocument=@CreateDocument,
ASAccess=@ASAccess,AllowHCIASubmission=@AllowHCIASubmission,AllowHCIACreate=@AllowHCIACreate,PMCreatedPatientAccess=@PMCreatedPatientAccess,PMCreateCharges=@PMCreateCharges,
PMEditCharges=@PMEditCharges,PMDeleteCharges=@PMDeleteCharges,PMAccessCustomCol=@PMAccessCustomCol,PMSoapNotesAdd=@PMSoapNotesAdd,PMSoapNotesDelete=@PMSoapNotesDelete,
PMCorrespondenceAdd=@PMCorrespondenceAdd,PMCorrespondenceDelete=@PMCorrespondenceDelete,PMEditPatientStatus=@PMEditPatientStatus,PMEditCaseStatus=@PMEditCaseStatus,
eBroadCastAccess=@eBroadCastAccess,CreatePaymentFromAppts=@CreatePaymentFromAppts,PMAddPatient=@PMAddPatient,
AddAppointmentNote=@AddAppointmentNote,EditAppointmentNote=@EditAppointmentNote,
DeleteAppointmentNote=@DeleteAppointmentNote,
EMIsAvailable=@EMIsAvailable,EMUserRoleId=@EMUserRoleId,EXRCIsAvailable=@EXRCIsAvailable,EXRCUserRoleId=@EXRCUserRoleId,
PrefDisplayAllAppts=@PrefDisplayAllAppts, PMBillingStatement=@PMBillingStatement, PMReferral=@PMReferral, chkSOAPCantBeAccessedByOthers=@chkSOAPCantBeAccessedByOthers,
PMPaperwork=@PMPaperwork, PMAccountActivity=@PMAccountActivity, PMSoapNotes=@PMSoapNotes, ReportManagerAccess=@ReportManagerAccess,
BackupAccess=@BackupAccess, HCAITracking=@HCAITracking, PMTrackingTab=@PMTrackingTab, BatchBilling=@BatchBilling,
PMAlertsAndReminders=@PMAlertsAndReminders, PMCorrespondence=@PMCorrespondence, PMSoapNotesEdit=@PMSoapNotesEdit, PMCorrespondenceEdit=@PMCorrespondenceEdit,
PMShowCaseBalance=@PMShowCaseBalance, PMShowCaseUnbilled=@PMShowCaseUnbilled, PMCharges=@PMCharges, PMAccess=@PMAccess
  WHERE UserName=@userName";

        #endregion sqlUserUpdate

        // Member functions

        private static string GetUrlFromFile()
        {
            // A missing file is the normal case and yields null, which keeps the proxy's built-in
            // URL.
            if (!File.Exists(FileNameUrl))
            {
                return null;
            }

            try
            {
                // File.ReadAllText still honours a byte order mark if the file has one;
                // Encoding.Default is used only when there is none.
                var text = File.ReadAllText(FileNameUrl, Encoding.Default);
                var xmlExpirator = XElement.Parse(text);
                // Only the first child element of the root is read, and its text is returned. A
                // root with no child elements gives null.
                var xmlUrl = xmlExpirator.Elements().FirstOrDefault();
                return xmlUrl?.Value;
            }
            catch
            {
                // Any read or XML parse error is treated the same as a missing file.
                return null;
            }
        }

        private static PelterelWS.Expirator GetExpirator()
        {
            // A new proxy is created on every call, so a changed URL file takes effect at the next
            // call without a restart.
            var expirator = new PelterelWS.Expirator();
            var url = GetUrlFromFile();
            // A null or empty result from GetUrlFromFile keeps the URL compiled into the proxy.
            if (!string.IsNullOrEmpty(url))
            {
                expirator.Url = url;
            }

            return expirator;
        }

        private static string ConvertExpiryError(string error)
        {
            // A reply that contains an HTML page is reduced to a short fixed text, so no markup
            // reaches the message box.
            if (error.Contains("<html>"))
            {
                return "The request failed with the error";
            }

            // Name-resolution failures are replaced by one fixed sentence; every other message is
            // returned unchanged.
            if (error.StartsWith("The remote name"))
            {
                return "The remote name could not be resolved.";
            }

            return error;
        }

        /// <summary>
        /// Public entry point. It sets up TLS and the static session state, then runs the private
        /// Check overload. expiryDaysleft is the threshold, in days, at or below which the warning
        /// form is shown; the default is 15.
        /// </summary>
        public void Check(string serverName, string dataBaseName, string associatedAppName, int expiryDaysleft = 15)
        {
            // init the SSL value
            if (!_init)
            {
                // SecurityProtocol is process-wide. OR-ing adds TLS 1.0, 1.1 and 1.2 to whatever
                // protocols the host already enabled instead of replacing them.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls;
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11;
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                // The callback accepts a server certificate only when the platform reported no SSL
                // policy errors, and it applies to every HTTPS call in the process. _init is an
                // instance field, so each new Manager registers another handler with the same
                // result.
                ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                _init = true;
            }

            // The connection string is rebuilt in server mode, on the first call, or whenever a
            // logger is attached. Otherwise the static string from an earlier call is kept, even
            // if serverName or dataBaseName differ.
            if (associatedAppName == "server" || string.IsNullOrEmpty(_connectionString) || Add2Log != null)
            {
                _connectionString = $"Server={serverName};Database={dataBaseName};User ID=uouser;Password=DB_PASSWORD_PLACEHOLDER;Connection Timeout=60";
            }

            // The seat count, heartbeat and session cleanup all match rows against these two
            // values, so they must be set before the timers start.
            _workstationName = Environment.MachineName;
            _winUserName = Environment.UserName;
            // Only an exact, case-sensitive match with the scheduling name turns on the heartbeat
            // and the extra seat counted for a new session.
            _isUniversalScheduling = associatedAppName == UniversalSchedulingName;

            // Runs synchronously. It may show modal forms and may terminate the process before
            // returning.
            Check(associatedAppName, expiryDaysleft);
        }

        /// <summary>
        /// Aggiorna la data di rilascio dell'applicazione
        /// </summary>
        public void UpdateReleaseDate(string releaseDate)
        {
            // Nothing is sent until a Check has set the account id. It also stays empty when a
            // newly generated id failed to register and was cleared.
            if (string.IsNullOrWhiteSpace(_accountWebId))
            {
                return;
            }

            try
            {
                // Accepts a year-first dash format or a month/day/year slash format, parsed with
                // the invariant culture. Any other text, including null, fails TryParseExact and
                // is ignored without a call.
                if (DateTime.TryParseExact(releaseDate, new[] { "yyyy-MM-dd", "MM/dd/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
                {
                    var expirator = GetExpirator();
                    // Service errors are swallowed, so reporting the release date never interrupts
                    // the caller.
                    expirator.UpdateReleaseDate(_accountWebId, dateTime);
                }
            }
            catch
            {
                //nop
            }
        }

        public ReleaseVersion GetReleaseVersion()
        {
            try
            {
                var targetReleaseInfo = ReleaseInfo.Read();
                // A missing release record, or a version whose major part is 0, is reported as no
                // version at all.
                if (targetReleaseInfo == null || targetReleaseInfo.AppVersion.Major == 0)
                {
                    return null;
                }

                // The '/' in this custom pattern becomes the current culture's date separator.
                // Check, by contrast, formats its ReleaseDate with the invariant culture.
                return new ReleaseVersion
                {
                    ReleaseDate = targetReleaseInfo.ReleaseDate.ToString("MM/dd/yyyy"),
                    Version = targetReleaseInfo.AppVersion.ToString()
                };
            }
            catch (Exception ex)
            {
                // Failures are shown to the user and returned as null instead of being thrown.
                MessageBox.Show(ex.Message, "GetReleaseVersion", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        private static bool IsRunAsAdmin()
        {
            // Returns true only when the current token is in the Administrators role. Under UAC an
            // administrator running unelevated gets false, and RunVersionCheckerBySqlServer then
            // asks for elevation.
            using (WindowsIdentity id = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(id);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }


        /// <summary>
        /// Returns true when the update checker has been started or is already running. Returns
        /// false when no update is run: the checker is missing, no version was found, the user
        /// declined, or the launch failed.
        /// </summary>
        public bool CheckNewVersion(string exeFileName, string sqlServer, bool forced)
        {
            // Without the update checker executable there is nothing to launch, so no version
            // check is made.
            if (!File.Exists(global::ElteBex.Constants.UpdateCheckerFile))
            {
                return false;
            }

            // UpdateChecker reports whether a server-side version was found. equal tells whether
            // it matches the installed version. sqlServer is passed by reference, so that call may
            // replace it.
            if (!UpdateChecker.CheckNewVersion(ref sqlServer, out var info, out var equal))
            {
                return false;
            }

            // The user is asked only when the versions differ and the call is not forced, and any
            // answer other than Yes returns false. When the versions are equal, the method goes on
            // to launch the checker without asking.
            if (!forced && !equal &&
                MessageBox.Show(
                    $@"A different version of the program is installed on the server.{Environment.NewLine}Update the program on your computer ?",
                    "Update Universal Office CPR Enterprise", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1) != DialogResult.Yes)
            {
                return false;
            }

            // A running process with the checker's file name is treated as an update still in
            // progress. The method reports it and returns true without starting a second instance.
            var processes =
                Process.GetProcessesByName(Path.GetFileNameWithoutExtension(global::ElteBex.Constants.UpdateCheckerFile));
            if (processes.Any())
            {
                MessageBox.Show(
                    $@"Incomplete update detected.{Environment.NewLine}Wait for the update to complete, or end the process 'ElteBex.Install.Checker' using the task manager.",
                    "Update Universal Office CPR Enterprise", MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
                return true;
            }

            // A bare file name is placed in the fixed install folder, compared without regard to
            // case. For example, 'App.exe' becomes that folder plus 'App.exe', while any value
            // with a directory part is kept as given.
            info.ExeFileName =
                string.Equals(exeFileName, Path.GetFileName(exeFileName), StringComparison.InvariantCultureIgnoreCase)
                    ? Path.Combine(@"C:\Program Files\Pelterel\Universal CPR\", exeFileName)
                    : exeFileName;
            // The record, including ExeFileName, is written before the checker is launched.
            info.Write();

            return RunVersionCheckerBySqlServer();
        }

        private static bool RunVersionCheckerBySqlServer()
        {
            var isAdmin = IsRunAsAdmin();

            try
            {
                // WorkingDirectory is set to the checker's own folder rather than inheriting this
                // process's current directory.
                var procStart = new Process
                {
                    StartInfo =
                    {
                        FileName = global::ElteBex.Constants.UpdateCheckerFile,
                        WorkingDirectory = Path.GetDirectoryName(global::ElteBex.Constants.UpdateCheckerFile)
                    }
                };
                // Without administrator rights the checker is started through the shell with the
                // runas verb, which shows a UAC prompt. The verb takes effect only with
                // UseShellExecute set.
                if (!isAdmin)
                {
                    procStart.StartInfo.UseShellExecute = true;
                    procStart.StartInfo.Verb = "runas";
                }

                // Start returns once the process is launched; this method does not wait for the
                // update to finish. A declined UAC prompt makes Start throw, which is shown to the
                // user and returned as false.
                procStart.Start();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Performs the whole licence pass on one connection. It reads the stored row, refreshes
        /// and counts the sessions, calls the service and saves its answer, then branches on the
        /// result. It ends in KillProcess, in StartProcess, or in an early return in server or
        /// logging mode.
        /// </summary>
        private void Check(string associatedAppName, int daysLeft)
        {
            // In server mode no dialog is shown, and every error is rethrown to the caller instead
            // of being displayed.
            var isAutoLog = associatedAppName == "server";

            try
            {
                var localInfo = new LocalInfo();
                // Set when the seat limit is reached. After the connection is closed it selects
                // KillProcess instead of StartProcess.
                var release = false;
                using (var dbConnection = new SqlConnection(_connectionString))
                {
                    dbConnection.Open();

                    using (var cmd = dbConnection.CreateCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        // Only the first row is read. With no row, every LocalInfo field keeps its
                        // default and WebId stays empty, which is handled as a new account.
                        cmd.CommandText = "SELECT top 1 * FROM Business_Center";
                        using (var cmdReader = cmd.ExecuteReader())
                        {
                            while (cmdReader.Read())
                            {
                                localInfo.WebId = ServiceConvert.GetString(cmdReader["WebID"]);

                                // UZ, EZ, CANO and LZ are the licence fields used below; the
                                // remaining columns are contact details copied into the service
                                // request.
                                localInfo.MaxClientsCountCode = ServiceConvert.GetString(cmdReader["UZ"]);
                                localInfo.ExpiredCode = ServiceConvert.GetString(cmdReader["EZ"]);
                                localInfo.CANO = ServiceConvert.GetString(cmdReader["CANO"]);
                                localInfo.LZ = ServiceConvert.GetString(cmdReader["LZ"]);

                                localInfo.BusinessName = ServiceConvert.GetString(cmdReader["BusinessName"]);
                                localInfo.CFirstName = ServiceConvert.GetString(cmdReader["CFirstName"]);
                                localInfo.CLastName = ServiceConvert.GetString(cmdReader["CLastName"]);
                                localInfo.Address = ServiceConvert.GetString(cmdReader["Address"]);
                                localInfo.PNMobile = ServiceConvert.GetString(cmdReader["PNMobile"]);
                                localInfo.City = ServiceConvert.GetString(cmdReader["City"]);
                                localInfo.Province = ServiceConvert.GetString(cmdReader["Province"]);
                                localInfo.PNLine1 = ServiceConvert.GetString(cmdReader["PNLine1"]);
                                localInfo.PNLine2 = ServiceConvert.GetString(cmdReader["PNLine2"]);
                                localInfo.Pager = ServiceConvert.GetString(cmdReader["Pager"]);
                                localInfo.PNOther = ServiceConvert.GetString(cmdReader["PNOther"]);
                                localInfo.Fax = ServiceConvert.GetString(cmdReader["Fax"]);
                                localInfo.PostalCode = ServiceConvert.GetString(cmdReader["PostalCode"]);

                                localInfo.ReleaseDate = ServiceConvert.GetDateTime(cmdReader["ReleaseDate"]);
                                localInfo.ServerVersion = ServiceConvert.GetString(cmdReader["ServerVersion"]);
                            }
                        }

                        var isNewWebId = string.IsNullOrEmpty(localInfo.WebId);
                        // An empty WebID gets a fresh GUID. It is written to the table only if the
                        // service call and the following update succeed.
                        _accountWebId = isNewWebId ? $"{Guid.NewGuid()}" : localInfo.WebId;

                        var maxClientsCount = 1;
                        // The seat limit is stored encrypted in UZ. A new account or an empty code
                        // keeps the default of one seat.
                        if (!isNewWebId && !string.IsNullOrWhiteSpace(localInfo.MaxClientsCountCode))
                        {
                            try
                            {
                                // Decryption must use the same passphrase, salt, hash, iteration
                                // count, IV and key size as the Encrypt call further down.
                                maxClientsCount = Convert.ToInt32(RijndaelSimple.Decrypt(localInfo.MaxClientsCountCode,
                                    "PASSPHRASE_PLACEHOLDER", "SALT_PLACEHOLDER", "SHA1", 2, "IV_PLACEHOLDER16", 256));
                            }
                            catch (Exception)
                            {
                                // A code that fails to decrypt, or whose text is not an integer,
                                // also falls back to one seat.
                                maxClientsCount = 1;
                            }
                        }

                        // The stored procedure runs before the session rows are read back. The
                        // same command object is reused for every statement that follows, so its
                        // type and text are reset each time.
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "dbo.ClearAuthorizedClients";
                        cmd.ExecuteNonQuery();

                        var authClients = new List<AuthorizedClient>();
                        cmd.CommandType = CommandType.Text;
                        // Each row is one workstation-and-user session; the number of rows is the
                        // number of seats in use.
                        cmd.CommandText = "SELECT * FROM Authorized_Clients";
                        using (var rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                authClients.Add(new AuthorizedClient
                                {
                                    WorkstationName = ServiceConvert.GetString(rdr["WorkstationName"]),
                                    WinUser = ServiceConvert.GetString(rdr["WinUser"])
                                });
                            }
                        }

                        // isActive is true for a new account, or when LZ equals exactly this
                        // constant string; any other LZ value makes it false.
                        var isActive = (isNewWebId || localInfo.LZ == "01010101101001010101");
                        // An empty or unreadable EZ gives DateTime.MinValue. That date is always
                        // in the past, so alwaysExpired is true.
                        var expiryDate = ParseExpiryCode(localInfo.ExpiredCode);
                        // alwaysExpired is the fallback used when the service cannot be reached.
                        // It is true when isActive is false or the stored expiry moment has
                        // passed.
                        var alwaysExpired = (isActive == false || DateTime.Now > expiryDate);

                        // Whole days from today to the stored expiry, negative once it has passed.
                        // The service answer replaces this value when the call succeeds.
                        var daysToEspire = (expiryDate - DateTime.Today).Days;
                        // For the scheduling application, hostNameOnly is true when this
                        // workstation-and-user pair has no session row yet, so the count sent to
                        // the service includes the session about to start. All() is true on an
                        // empty list. For example, zero rows gives 1, and two rows for other
                        // stations gives 3.
                        var hostNameOnly = _isUniversalScheduling &&
                                           authClients.All(client =>
                                               client.WorkstationName != _workstationName || client.WinUser != _winUserName);
                        // Request sent to the expiry service. It carries the stored contact
                        // details plus the local view of expiry, seats in use and seat limit.
                        // ConnectionLimit is floored at 1, so a decrypted limit of 0 or less is
                        // reported as 1.
                        var info = new InfoObject
                        {
                            IsActive = isActive,
                            AccountNumber = localInfo.CANO,
                            BusinessName = localInfo.BusinessName,
                            FirstName = localInfo.CFirstName,
                            LastName = localInfo.CLastName,
                            Address = localInfo.Address,
                            Cell = localInfo.PNMobile,
                            City = localInfo.City,
                            Province = localInfo.Province,
                            Telephone = localInfo.PNLine1,
                            Telephone2 = localInfo.PNLine2,
                            Pager = localInfo.Pager,
                            OtherPhone = localInfo.PNOther,
                            Fax = localInfo.Fax,
                            PostalCode = localInfo.PostalCode,
                            ReleaseDate = localInfo.ReleaseDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
                            ServerVersion = localInfo.ServerVersion,
                            StartDate = DateTime.Today,
                            ExpiryDate = expiryDate,
                            LastUpdateDate = DateTime.Now,
                            MaxConnStatus = authClients.Count + (hostNameOnly ? 1 : 0),
                            ConnectionLimit = maxClientsCount <= 0 ? 1 : maxClientsCount,
                            WebID = _accountWebId
                        };

                        // The message text is built only when a logger is attached, because the
                        // null-conditional invoke skips evaluating the argument otherwise.
                        Add2Log?.Invoke(@"Check started with DB info:" + Environment.NewLine
                            + @" - WebID=" + info.WebID + Environment.NewLine
                            + @" - isActive=" + $@"{isActive}{Environment.NewLine}"
                            + @" - expiryDate=" + $@"{expiryDate:d}{Environment.NewLine}"
                            + @" - CANO=" + info.AccountNumber + Environment.NewLine
                            + @" - BusinessName=" + info.BusinessName + Environment.NewLine
                            + @" - ConnectionLimit=" + $@"{info.ConnectionLimit}{Environment.NewLine}"
                            + @" - ServerVersion=" + info.ServerVersion
                            );

                        try
                        {
                            var expirator = GetExpirator();

                            // The service answer replaces the local activity flag, expiry date,
                            // seat limit and days left. dInfo keeps the service's date for the log
                            // line below.
                            isActive = expirator.CheckExpiration(info, out var dInfo, out var maxClientsCount2, out var daysLeft2);
                            expiryDate = dInfo;
                            maxClientsCount = maxClientsCount2;
                            // A negative seat limit from the service is raised to 1; zero is kept
                            // as it is.
                            if (maxClientsCount < 0)
                            {
                                maxClientsCount = 1;
                            }

                            daysToEspire = daysLeft2;

                            // GetAccountInfo returns an account number and, through newPw, a
                            // password. An empty or whitespace account number keeps the stored
                            // CANO.
                            var newCano = expirator.GetAccountInfo(info, out var newPw);
                            if (string.IsNullOrWhiteSpace(newCano))
                            {
                                newCano = localInfo.CANO;
                            }

                            // The seat limit is re-encrypted with the same parameters as the
                            // decryption above, so the two calls must change together.
                            var uzCode = RijndaelSimple.Encrypt(maxClientsCount.ToString(), "PASSPHRASE_PLACEHOLDER", "SALT_PLACEHOLDER",
                                "SHA1", 2, "IV_PLACEHOLDER16", 256);
                            // EZ encoding: expiryDate is written as eight digits in day, month,
                            // four-digit year order. Each digit d becomes the two-letter entry
                            // zLetter[d], giving a 16-character code; for example, day digits 0
                            // and 3 give AK then DN.
                            var dateToZLetter = expiryDate.ToString("ddMMyyyy");
                            var ezCode = "";
                            // This table and digit order must match the copies in OnExpire and
                            // ParseExpiryCode, which decodes the code by index.
                            string[] zLetter = { "AK", "BZ", "CY", "DN", "EO", "FP", "GR", "HS", "IT", "JX" };
                            for (var i = 0; i < 8; i++)
                            {
                                ezCode += zLetter[Convert.ToInt32(dateToZLetter.Substring(i, 1))];
                            }

                            // For a new account the UPDATE has no WHERE clause, so every
                            // Business_Center row receives the new WebID. Otherwise only the row
                            // that matches the stored WebID is changed.
                            cmd.CommandText =
                                string.IsNullOrEmpty(localInfo.WebId)
                                    ? "UPDATE Business_Center SET UZ=@uz, EZ=@ez, LZ=@lz, CANO=@cano, WebID=@webid"
                                    : "UPDATE Business_Center SET UZ=@uz, EZ=@ez, LZ=@lz, CANO=@cano WHERE WebID=@webid";

                            cmd.Parameters.AddWithValue("@uz", uzCode);
                            cmd.Parameters.AddWithValue("@ez", ezCode);
                            // LZ stores the service flag as one of two constant strings. The
                            // second one is the value that the activity test above and OnExpire
                            // look for.
                            cmd.Parameters.AddWithValue("@lz", isActive ? "01010101010101010101" : "01010101101001010101");
                            cmd.Parameters.AddWithValue("@cano", newCano);
                            // For a new account this is the generated GUID, which becomes the
                            // stored WebID.
                            cmd.Parameters.AddWithValue("@webid", info.WebID);
                            cmd.ExecuteNonQuery();
                            // Parameters are cleared because the same command runs the password
                            // update next and must not carry stale names.
                            cmd.Parameters.Clear();

                            // modifica Password
                            if (!string.IsNullOrEmpty(newPw))
                            {
                                // Changes the password of the Users row named 'sa', and only when
                                // the service returned a non-empty one.
                                cmd.CommandText = "UPDATE Users SET password=@password WHERE username='sa'";
                                cmd.Parameters.AddWithValue("@password", newPw);
                                cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                            }

                            // Logs the service's own date and the seat limit after the
                            // negative-to-1 adjustment.
                            Add2Log?.Invoke(@"Check answered:" + Environment.NewLine
                                + @" - ExpiryDate=" + $@"{dInfo:d}{Environment.NewLine}"
                                + @" - maxClientsCount=" + $@"{maxClientsCount}{Environment.NewLine}"
                                + @" - CANO=" + newCano);
                        }
                        catch (Exception ex)
                        {
                            // On any service or update failure, the flag falls back to
                            // alwaysExpired, computed from the stored row.
                            Add2Log?.Invoke(UpdateUtils.ExtendedMessage(ex));
                            isActive = alwaysExpired;
                            if (isNewWebId)
                            {
                                // A GUID created during this run was never saved, so it is dropped
                                // and UpdateReleaseDate will not report it.
                                _accountWebId = null;
                            }

                            if (isAutoLog || Add2Log != null)
                            {
                                // In server or logging mode the error propagates. With a logger
                                // but outside server mode, the outer catch then shows it in a
                                // message box.
                                throw;
                            }

                            if (isActive)
                            {
                                // The error is shown only when the fallback flag is true.
                                MessageBox.Show(ConvertExpiryError(ex.Message), @"Check Expiration",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }

                        // Server and logging callers get no forms, no permission changes and no
                        // timers.
                        if (isAutoLog || Add2Log != null)
                        {
                            return;
                        }

                        if (isActive)
                        {
                            // Branch for a true flag: permissions are lowered, a notice is shown,
                            // and release stays false, so StartProcess still runs afterwards.
                            ChangeUsersRole(true);
                            var expiredInformationForm = new ExpiredInformationForm
                            {
                                WindowState = FormWindowState.Normal,
                                DaysLabel = { Visible = false, Height = 0 },
                                DaysNumberLabel = { Visible = false, Height = 0 },
                                ExpireLabel = { Text = @"Your subscription is expired!" }
                            };
                            // The days labels are collapsed to zero height, and the freed space
                            // goes to the expiry text.
                            expiredInformationForm.ExpireLabel.Height += 50;
                            expiredInformationForm.ExpireLabel.ForeColor = Color.Maroon;
                            expiredInformationForm.CloseButoon.Visible = false;
                            // Show is non-modal and the close button is hidden, so Check continues
                            // while the notice stays open.
                            expiredInformationForm.Show();

                            // If the scheduling process is running, its exit also ends this
                            // process through KillProcess. GetProcessesByName returns an empty
                            // array when none matches.
                            var process = Process.GetProcessesByName(UniversalSchedulingName)?.FirstOrDefault();
                            if (process != null)
                            {
                                process.EnableRaisingEvents = true;
                                process.Exited += (sender, e) => { KillProcess(); };
                            }
                        }
                        else
                        {
                            // Branch for a false flag: permissions are restored from TempUsers if
                            // a backup exists, and then the seat limit is applied.
                            ChangeUsersRole(false);
                            var current = authClients.FirstOrDefault(client =>
                                client.WorkstationName == _workstationName && client.WinUser == _winUserName);
                            // The session is refused when the seats in use exceed the limit, or
                            // equal it while this pair holds none of them. With a limit of 3,
                            // three rows for other stations refuse, and three rows including this
                            // pair admit. This test uses maxClientsCount directly, without the
                            // floor of 1 applied to ConnectionLimit.
                            if (authClients.Count > maxClientsCount ||
                                (maxClientsCount == authClients.Count && current == null))
                            {
                                // Setting release leads to KillProcess once the connection is
                                // closed, which terminates the process.
                                release = true;
                                using (var informationForm = new InformationForm
                                {
                                    WindowState = FormWindowState.Normal,
                                    ShowInTaskbar = false,
                                    TopMost = true
                                })
                                {
                                    // The modal dialog blocks until the user closes it; only then
                                    // does termination follow.
                                    informationForm.ShowDialog();
                                }
                            }
                            else
                            {
                                // An immediate heartbeat registers the session before the
                                // 20-second timer first fires.
                                OnUpdateClientSession(null, null);
                                // The warning appears when the days left are at or below the
                                // caller's threshold, including negative values. With a threshold
                                // of 15 and 10 days left, the form shows '10'.
                                if (daysToEspire <= daysLeft)
                                {
                                    using (var expiredInformationForm = new ExpiredInformationForm
                                    {
                                        WindowState = FormWindowState.Normal,
                                        ShowInTaskbar = false,
                                        TopMost = true
                                    })
                                    {
                                        expiredInformationForm.DaysNumberLabel.Text = daysToEspire.ToString("D");
                                        expiredInformationForm.ShowDialog();
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs after the using blocks have disposed the command and the connection.
                if (release)
                {
                    KillProcess();
                }
                else
                {
                    // Starts the heartbeat and expiry timers if they are not already running.
                    StartProcess();
                }
            }
            catch (Exception exc)
            {
                // Outside server mode every error ends here as a message box, and neither
                // KillProcess nor StartProcess runs.
                if (!isAutoLog)
                {
                    MessageBox.Show(exc.Message, "Check", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Timer handler, also called once directly by Check. It refreshes this pair's session
        /// through CheckAuthorizedClients on a new connection.
        /// </summary>
        private static void OnUpdateClientSession(object source, EventArgs e)
        {
            // Only the scheduling application keeps a heartbeat; for every other caller this
            // handler does nothing.
            if (!_isUniversalScheduling)
            {
                return;
            }

            try
            {
                // Database errors are ignored, so a missed heartbeat never stops the timer or
                // shows a dialog.
                using (var dbConnection = new SqlConnection(_connectionString))
                {
                    dbConnection.Open();
                    using (var cmd = dbConnection.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "dbo.CheckAuthorizedClients";
                        cmd.Parameters.AddWithValue("@hostName", _workstationName);
                        cmd.Parameters.AddWithValue("@userName", _winUserName);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                //NOLOG: ignorato
            }
        }

        /// <summary>
        /// Handler for the eight-hour timer. It repeats the expiry check against the service and
        /// saves the answer, then either lowers permissions, shows a modal notice and ends the
        /// process, or restores permissions.
        /// </summary>
        private static void OnExpire(object source, EventArgs e)
        {
            try
            {
                using (var dbConnection = new SqlConnection(_connectionString))
                {
                    dbConnection.Open();
                    var expiryCode = string.Empty;
                    var webId = string.Empty;
                    var isActive = false;
                    using (var cmd = dbConnection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT top 1 * FROM Business_Center";
                        using (var cmdReader = cmd.ExecuteReader())
                        {
                            while (cmdReader.Read())
                            {
                                // Uses the same activity test as Check, taking only LZ, EZ and
                                // WebID from the first row.
                                isActive = ServiceConvert.GetString(cmdReader["LZ"]) == "01010101101001010101";
                                expiryCode = ServiceConvert.GetString(cmdReader["EZ"]);
                                webId = ServiceConvert.GetString(cmdReader["WebID"]);
                            }
                        }

                        // Without a stored WebID the service cannot be asked, so the handler
                        // returns with nothing changed.
                        if (string.IsNullOrEmpty(webId))
                        {
                            return;
                        }

                        var expiryDate = ParseExpiryCode(expiryCode);
                        // This local value decides the outcome when the service call throws before
                        // setting the out parameter.
                        var alwaysExpired = (isActive == false || expiryDate <= DateTime.Now);
                        try
                        {
                            var expirator = GetExpirator();
                            // The service sets alwaysExpired directly and may return no date. Only
                            // a returned date is written back; with none, the service's flag still
                            // decides below.
                            var dInfo = expirator.GetExpiryDate(webId, out alwaysExpired, out var _);
                            if (dInfo != null)
                            {
                                expiryDate = dInfo.Value;
                                // Same digit-to-pair encoding as in Check; ParseExpiryCode
                                // reverses it.
                                var dateToZLetter = expiryDate.ToString("ddMMyyyy");
                                var ezCode = "";
                                string[] zLetter = { "AK", "BZ", "CY", "DN", "EO", "FP", "GR", "HS", "IT", "JX" };
                                for (var i = 0; i < 8; i++)
                                {
                                    ezCode += zLetter[Convert.ToInt32(dateToZLetter.Substring(i, 1))];
                                }

                                cmd.CommandText = "UPDATE Business_Center SET EZ=@ez, LZ=@lz WHERE WebID=@webid";
                                cmd.Parameters.AddWithValue("@ez", ezCode);
                                // Here the LZ constant follows the service's expired flag, while
                                // Check chooses it from the activity flag.
                                cmd.Parameters.AddWithValue("@lz",
                                    alwaysExpired ? "01010101010101010101" : "01010101101001010101");
                                cmd.Parameters.AddWithValue("@webid", webId);
                                cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Service errors are shown, and the decision below still runs with the
                            // current alwaysExpired value.
                            MessageBox.Show(ConvertExpiryError(ex.Message), "Get Expiry Date", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        if (alwaysExpired)
                        {
                            // Lowering happens before the notice, so permissions are already
                            // reduced while it is open.
                            ChangeUsersRole(true);

                            using (var expiredInformationForm = new ExpiredInformationForm
                            {
                                WindowState = FormWindowState.Normal,
                                TopMost = true,
                                DaysLabel = { Visible = false, Height = 0 },
                                DaysNumberLabel = { Visible = false, Height = 0 },
                                ExpireLabel = { Text = @"Your subscription is expired!" }
                            })
                            {
                                expiredInformationForm.ExpireLabel.Height += 50;
                                expiredInformationForm.ExpireLabel.ForeColor = Color.Maroon;
                                // The notice is modal, so KillProcess runs only after the user
                                // closes it.
                                expiredInformationForm.ShowDialog();
                            }

                            KillProcess();
                        }
                        else
                        {
                            // Not expired: permissions are restored if a TempUsers backup exists,
                            // otherwise nothing changes.
                            ChangeUsersRole(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ConvertExpiryError(ex.Message), "OnExpire", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Each timer is created only if it does not exist yet. System.Timers.Timer repeats by
        /// default and raises Elapsed on thread-pool threads. Both handlers work only from static
        /// fields.
        /// </summary>
        private void StartProcess()
        {
            if (_updateSessionTimer == null)
            {
                _updateSessionTimer = new Timer();
                _updateSessionTimer.Elapsed += OnUpdateClientSession;
                _updateSessionTimer.Interval = 20000; // ms
                _updateSessionTimer.Enabled = true;
            }

            // Timer for check program expire
            if (_expireTimer == null)
            {
                _expireTimer = new Timer();
                _expireTimer.Elapsed += OnExpire;
                _expireTimer.Interval = 1000 * 60 * 60 * 8; // 8 hours
                _expireTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Stops both timers, deletes this pair's session row and ends the process.
        /// </summary>
        private static void KillProcess()
        {
            if (_expireTimer != null)
            {
                _expireTimer.Enabled = false;
                _expireTimer.Dispose();
                _expireTimer = null;
            }

            // The session row is deleted only when the session timer existed, that is after
            // StartProcess had run.
            if (_updateSessionTimer != null)
            {
                _updateSessionTimer.Enabled = false;
                _updateSessionTimer.Dispose();
                _updateSessionTimer = null;

                try
                {
                    // Cancella dalla tabella Authorized_Clients l'attuale inserimento asincrono sul Database
                    using (var dbConnection = new SqlConnection(_connectionString))
                    {
                        dbConnection.Open();

                        using (var cmdDelete = dbConnection.CreateCommand())
                        {
                            cmdDelete.CommandType = CommandType.Text;
                            cmdDelete.CommandText = @"delete dbo.Authorized_Clients where WorkstationName=@workstationName and WinUser=@winUser";
                            // Null names become empty strings, because AddWithValue with null
                            // leaves the parameter without a value.
                            cmdDelete.Parameters.AddWithValue("@workstationName", _workstationName ?? string.Empty);
                            cmdDelete.Parameters.AddWithValue("@winUser", _winUserName ?? string.Empty);
                            cmdDelete.ExecuteNonQuery();
                        }
                    }
                }
                catch
                {
                    //NOLOG: ignorato
                }
            }

            // Termina il processo corrente
            var currentProcess = Process.GetCurrentProcess();
            // Kill ends the process at once. Nothing after this call runs, including finally
            // blocks and using disposals in the callers.
            currentProcess.Kill();
        }

        /// <summary>
        /// Decodes the 16-character EZ code written by Check and OnExpire. The pairs at offsets 8,
        /// 10, 12 and 14 are the year digits, 4 and 6 the month, and 0 and 2 the day. Each pair is
        /// turned back into its index in zLetter, and the text is rebuilt as year/month/day for
        /// parsing.
        /// </summary>
        private static DateTime ParseExpiryCode(string expiryCode)
        {
            if (string.IsNullOrEmpty(expiryCode))
            {
                // Null or empty yields DateTime.MinValue, which every caller treats as already
                // expired.
                return DateTime.MinValue;
            }

            var zLetter = new[] { @"AK", @"BZ", @"CY", @"DN", @"EO", @"FP", @"GR", @"HS", @"IT", @"JX" };
            try
            {
                // For example, AK at offset 0 and DN at offset 2 give day digits 0 and 3, so the
                // text ends in '03'. An unknown pair contributes -1 to the text. A code shorter
                // than 16 characters makes Substring throw, which ends in MinValue.
                var expiryDateStr = Array.IndexOf(zLetter, expiryCode.Substring(8, 2)).ToString() +
                             Array.IndexOf(zLetter, expiryCode.Substring(10, 2)).ToString() +
                             Array.IndexOf(zLetter, expiryCode.Substring(12, 2)).ToString() +
                             Array.IndexOf(zLetter, expiryCode.Substring(14, 2)).ToString() + "/" +
                             Array.IndexOf(zLetter, expiryCode.Substring(4, 2)).ToString() +
                             Array.IndexOf(zLetter, expiryCode.Substring(6, 2)).ToString() + "/" +
                             Array.IndexOf(zLetter, expiryCode.Substring(0, 2)).ToString() +
                             Array.IndexOf(zLetter, expiryCode.Substring(2, 2)).ToString();

                // Parsed with the current culture; any parse failure is caught and also returns
                // MinValue.
                return DateTime.Parse(expiryDateStr);
            }
            catch
            {
                // nop
            }

            return DateTime.MinValue;
        }

        #region sqlUserUpdate

        /// <summary>
        /// Sincronizza la tabella Users con la tabella TempUsers o il suo reverse
        /// </summary>
        /// <param name="setReadOnly"></param>
        private static void ChangeUsersRole(bool setReadOnly)
        {
            try
            {
                using (var dbConnection = new DataBaseConnection(_connectionString))
                {
                    var tempUsers = new List<TempUser>();
                    // All backup rows are loaded first; whether any exist tells this method if
                    // users are currently lowered.
                    var dataTable = dbConnection.ExecQueryData("SELECT * FROM TempUsers");
                    foreach (DataRow row in dataTable.Rows.OfType<DataRow>())
                    {
                        tempUsers.Add(TempUser.Read(row));
                    }

                    // Only two cases continue: lowering with an empty TempUsers, or restoring with
                    // a non-empty one. Lowering when a backup already exists returns, so the
                    // backup is never overwritten with already lowered values. Restoring without a
                    // backup also returns.
                    if ((!setReadOnly || tempUsers.Any()) && (setReadOnly || !tempUsers.Any()))
                    {
                        return;
                    }

                    var users = new List<User>();
                    // The 'sa' row is excluded from backup, lowering and restore.
                    var dataTable2 = dbConnection.ExecQueryData("SELECT * FROM Users WHERE UserName !='sa'");
                    foreach (DataRow row in dataTable2.Rows.OfType<DataRow>())
                    {
                        users.Add(User.Read(row));
                    }

                    if (setReadOnly)
                    {
                        // One insert per user copies every permission column unchanged, and null
                        // nullable values become DBNull. No transaction wraps these statements, so
                        // a failure midway leaves earlier rows changed and is reported only by the
                        // message box below.
                        foreach (var user in users)
                        {
                            // Each command runs on the connection opened by DataBaseConnection and
                            // is disposed after its single execution.
                            using (var cmd0 = new SqlCommand(sqlTempUser, dbConnection.ConnectionDb))
                            {
                                cmd0.Parameters.AddWithValue("@userName", user.UserName);
                                cmd0.Parameters.AddWithValue("@SMAccess", user.SMAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@PPAccess", user.PPAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@RMAccess", user.RMAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@AMAccess", user.AMAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@POSAccess", user.POSAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASBusinessAccess", user.ASBusinessAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASPaymentMethods", user.ASPaymentMethods ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASTaxes", user.ASTaxes ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASInsuranceCompanies", user.ASInsuranceCompanies ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASServiceCodes", user.ASServiceCodes ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASInjuryCodes", user.ASInjuryCodes ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASStaffTypes", user.ASStaffTypes ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASLegalReps", user.ASLegalReps ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASReferrals", user.ASReferrals ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ASUsers", user.ASUsers ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@HCAIFeatures", user.HCAIFeatures);
                                cmd0.Parameters.AddWithValue("@CompleteAccessToAppBook", user.CompleteAccessToAppBook);
                                cmd0.Parameters.AddWithValue("@RmpAccess", user.RmpAccess);
                                cmd0.Parameters.AddWithValue("@DepID", user.DepID);
                                cmd0.Parameters.AddWithValue("@DeleteInvoice", user.DeleteInvoice);
                                cmd0.Parameters.AddWithValue("@ChangeInvoiceStatus", user.ChangeInvoiceStatus);
                                cmd0.Parameters.AddWithValue("@DeletePayment", user.DeletePayment);
                                cmd0.Parameters.AddWithValue("@DeleteDocument", user.DeleteDocument);
                                cmd0.Parameters.AddWithValue("@ChangeDocumentStatus", user.ChangeDocumentStatus);
                                cmd0.Parameters.AddWithValue("@DeleteAppointment", user.DeleteAppointment);
                                cmd0.Parameters.AddWithValue("@EditInvoice", user.EditInvoice);
                                cmd0.Parameters.AddWithValue("@EditPayment", user.EditPayment);
                                cmd0.Parameters.AddWithValue("@EditDocument", user.EditDocument);
                                cmd0.Parameters.AddWithValue("@LockDepartment", user.LockDepartment);
                                cmd0.Parameters.AddWithValue("@PMUserAccess", user.PMUserAccess);
                                cmd0.Parameters.AddWithValue("@PrestUserAccess", user.PrestUserAccess);
                                cmd0.Parameters.AddWithValue("@AssessInterestCharge", user.AssessInterestCharge);
                                cmd0.Parameters.AddWithValue("@CreateInvoice", user.CreateInvoice);
                                cmd0.Parameters.AddWithValue("@CreatePayment", user.CreatePayment);
                                cmd0.Parameters.AddWithValue("@CreateRefund", user.CreateRefund);
                                cmd0.Parameters.AddWithValue("@EditRefund", user.EditRefund);
                                cmd0.Parameters.AddWithValue("@DeleteRefund", user.DeleteRefund);
                                cmd0.Parameters.AddWithValue("@CreateDocument", user.CreateDocument);
                                cmd0.Parameters.AddWithValue("@ASAccess", user.ASAccess);
                                cmd0.Parameters.AddWithValue("@AllowHCIASubmission", user.AllowHCIASubmission);
                                cmd0.Parameters.AddWithValue("@AllowHCIACreate", user.AllowHCIACreate);
                                cmd0.Parameters.AddWithValue("@PMCreatedPatientAccess", user.PMCreatedPatientAccess);
                                cmd0.Parameters.AddWithValue("@PMCreateCharges", user.PMCreateCharges);
                                cmd0.Parameters.AddWithValue("@PMEditCharges", user.PMEditCharges);
                                cmd0.Parameters.AddWithValue("@PMDeleteCharges", user.PMDeleteCharges);
                                cmd0.Parameters.AddWithValue("@PMAccessCustomCol", user.PMAccessCustomCol);
                                cmd0.Parameters.AddWithValue("@PMSoapNotesAdd", user.PMSoapNotesAdd);
                                cmd0.Parameters.AddWithValue("@PMSoapNotesDelete", user.PMSoapNotesDelete);
                                cmd0.Parameters.AddWithValue("@PMCorrespondenceAdd", user.PMCorrespondenceAdd);
                                cmd0.Parameters.AddWithValue("@PMCorrespondenceDelete", user.PMCorrespondenceDelete);
                                cmd0.Parameters.AddWithValue("@PMEditPatientStatus", user.PMEditPatientStatus);
                                cmd0.Parameters.AddWithValue("@PMEditCaseStatus", user.PMEditCaseStatus);
                                cmd0.Parameters.AddWithValue("@eBroadCastAccess", user.eBroadCastAccess);
                                cmd0.Parameters.AddWithValue("@CreatePaymentFromAppts", user.CreatePaymentFromAppts);
                                cmd0.Parameters.AddWithValue("@PMAddPatient", user.PMAddPatient);
                                cmd0.Parameters.AddWithValue("@AddAppointmentNote", user.AddAppointmentNote);
                                cmd0.Parameters.AddWithValue("@EditAppointmentNote", user.EditAppointmentNote);
                                cmd0.Parameters.AddWithValue("@DeleteAppointmentNote", user.DeleteAppointmentNote);
                                cmd0.Parameters.AddWithValue("@EMIsAvailable", user.EMIsAvailable);
                                cmd0.Parameters.AddWithValue("@EMUserRoleId", user.EMUserRoleId ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@EXRCIsAvailable", user.EXRCIsAvailable ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@EXRCUserRoleId", user.EXRCUserRoleId ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@BackupAccess", user.BackupAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@PMPaperwork", user.PMPaperwork ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@HCAITracking", user.HCAITracking);
                                cmd0.Parameters.AddWithValue("@BatchBilling", user.BatchBilling);
                                cmd0.Parameters.AddWithValue("@PMAlertsAndReminders", user.PMAlertsAndReminders);
                                cmd0.Parameters.AddWithValue("@PMCorrespondence", user.PMCorrespondence);
                                cmd0.Parameters.AddWithValue("@PMCorrespondenceEdit", user.PMCorrespondenceEdit);
                                cmd0.Parameters.AddWithValue("@PMShowCaseUnbilled", user.PMShowCaseUnbilled);
                                cmd0.Parameters.AddWithValue("@PMCharges", user.PMCharges);
                                cmd0.Parameters.AddWithValue("@PMAccountActivity", user.PMAccountActivity ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@PMSoapNotes", user.PMSoapNotes ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ReportManagerAccess", user.ReportManagerAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@PMTrackingTab", user.PMTrackingTab);
                                cmd0.Parameters.AddWithValue("@PMSoapNotesEdit", user.PMSoapNotesEdit);
                                cmd0.Parameters.AddWithValue("@PMShowCaseBalance", user.PMShowCaseBalance);
                                cmd0.Parameters.AddWithValue("@PrefDisplayAllAppts", user.PrefDisplayAllAppts);
                                cmd0.Parameters.AddWithValue("@PMBillingStatement", user.PMBillingStatement);
                                cmd0.Parameters.AddWithValue("@PMReferral", user.PMReferral);
                                cmd0.Parameters.AddWithValue("@chkSOAPCantBeAccessedByOthers", user.chkSOAPCantBeAccessedByOthers);
                                cmd0.Parameters.AddWithValue("@PMAccess", user.PMAccess ?? (object)DBNull.Value);
                                // All backups are inserted before any Users row is lowered, so a
                                // failure here leaves every user's rights unchanged.
                                cmd0.ExecuteNonQuery();
                            }
                        }
                    }

                    foreach (var user in users)
                    {
                        // The user named 'admin' keeps some rights when lowered and receives fixed
                        // values on restore instead of the saved ones.
                        var isAdmin = user.UserName == "admin";
                        if (setReadOnly)
                        {
                            using (var cmd0 = new SqlCommand(sqlUserUpdate, dbConnection.ConnectionDb))
                            {
                                // Lowering: most permissions become 0 and the role ids get fixed
                                // values. The remaining columns keep the user's current values.
                                cmd0.Parameters.AddWithValue("@userName", user.UserName);
                                cmd0.Parameters.AddWithValue("@SMAccess", 0);
                                cmd0.Parameters.AddWithValue("@PPAccess", 0);
                                cmd0.Parameters.AddWithValue("@RMAccess", 0);
                                cmd0.Parameters.AddWithValue("@AMAccess", 0);
                                cmd0.Parameters.AddWithValue("@POSAccess", 0);
                                cmd0.Parameters.AddWithValue("@ASBusinessAccess", 0);
                                cmd0.Parameters.AddWithValue("@ASPaymentMethods", 0);
                                cmd0.Parameters.AddWithValue("@ASTaxes", 0);
                                cmd0.Parameters.AddWithValue("@ASInsuranceCompanies", 0);
                                cmd0.Parameters.AddWithValue("@ASServiceCodes", 0);
                                cmd0.Parameters.AddWithValue("@ASInjuryCodes", 0);
                                cmd0.Parameters.AddWithValue("@ASStaffTypes", 0);
                                cmd0.Parameters.AddWithValue("@ASLegalReps", 0);
                                cmd0.Parameters.AddWithValue("@ASReferrals", 0);
                                cmd0.Parameters.AddWithValue("@ASUsers", 0);
                                cmd0.Parameters.AddWithValue("@HCAIFeatures", 0);
                                cmd0.Parameters.AddWithValue("@CompleteAccessToAppBook", 0);
                                // Only admin keeps RmpAccess 0x7 and eBroadCastAccess 1; other
                                // users keep their own values for these two columns.
                                cmd0.Parameters.AddWithValue("@RmpAccess", isAdmin ? 0x7 : user.RmpAccess);
                                cmd0.Parameters.AddWithValue("@DepID", 0);
                                cmd0.Parameters.AddWithValue("@DeleteInvoice", 0);
                                cmd0.Parameters.AddWithValue("@ChangeInvoiceStatus", 0);
                                cmd0.Parameters.AddWithValue("@DeletePayment", 0);
                                cmd0.Parameters.AddWithValue("@DeleteDocument", 0);
                                cmd0.Parameters.AddWithValue("@ChangeDocumentStatus", 0);
                                cmd0.Parameters.AddWithValue("@DeleteAppointment", 0);
                                cmd0.Parameters.AddWithValue("@EditInvoice", 0);
                                cmd0.Parameters.AddWithValue("@EditPayment", 0);
                                cmd0.Parameters.AddWithValue("@EditDocument", 0);
                                cmd0.Parameters.AddWithValue("@LockDepartment", 0);
                                cmd0.Parameters.AddWithValue("@PMUserAccess", 0);
                                cmd0.Parameters.AddWithValue("@PrestUserAccess", 0);
                                cmd0.Parameters.AddWithValue("@AssessInterestCharge", 0);
                                cmd0.Parameters.AddWithValue("@CreateInvoice", 0);
                                cmd0.Parameters.AddWithValue("@CreatePayment", 0);
                                cmd0.Parameters.AddWithValue("@CreateRefund", 0);
                                cmd0.Parameters.AddWithValue("@EditRefund", 0);
                                cmd0.Parameters.AddWithValue("@DeleteRefund", 0);
                                cmd0.Parameters.AddWithValue("@CreateDocument", 0);
                                cmd0.Parameters.AddWithValue("@ASAccess", 0);
                                cmd0.Parameters.AddWithValue("@AllowHCIASubmission", 0);
                                cmd0.Parameters.AddWithValue("@AllowHCIACreate", 0);
                                cmd0.Parameters.AddWithValue("@PMCreatedPatientAccess", 0);
                                cmd0.Parameters.AddWithValue("@PMCreateCharges", 0);
                                cmd0.Parameters.AddWithValue("@PMEditCharges", 0);
                                cmd0.Parameters.AddWithValue("@PMDeleteCharges", 0);
                                cmd0.Parameters.AddWithValue("@PMAccessCustomCol", 0);
                                cmd0.Parameters.AddWithValue("@PMSoapNotesAdd", 0);
                                cmd0.Parameters.AddWithValue("@PMSoapNotesDelete", 0);
                                cmd0.Parameters.AddWithValue("@PMCorrespondenceAdd", 0);
                                cmd0.Parameters.AddWithValue("@PMCorrespondenceDelete", 0);
                                cmd0.Parameters.AddWithValue("@PMEditPatientStatus", 0);
                                cmd0.Parameters.AddWithValue("@PMEditCaseStatus", 0);
                                cmd0.Parameters.AddWithValue("@eBroadCastAccess", isAdmin ? 0x1 : user.eBroadCastAccess);
                                cmd0.Parameters.AddWithValue("@CreatePaymentFromAppts", 0);
                                cmd0.Parameters.AddWithValue("@PMAddPatient", 0);
                                cmd0.Parameters.AddWithValue("@AddAppointmentNote", 0);
                                cmd0.Parameters.AddWithValue("@EditAppointmentNote", 0);
                                cmd0.Parameters.AddWithValue("@DeleteAppointmentNote", 0);
                                cmd0.Parameters.AddWithValue("@EMIsAvailable", user.EMIsAvailable);
                                // The EM role id is forced to 5 and EXRC is switched off with a
                                // NULL role, for every user including admin.
                                cmd0.Parameters.AddWithValue("@EMUserRoleId", 5);
                                cmd0.Parameters.AddWithValue("@EXRCIsAvailable", false);
                                cmd0.Parameters.AddWithValue("@EXRCUserRoleId", DBNull.Value);
                                cmd0.Parameters.AddWithValue("@BackupAccess", user.BackupAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@PMPaperwork", user.PMPaperwork ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@HCAITracking", user.HCAITracking);
                                cmd0.Parameters.AddWithValue("@BatchBilling", user.BatchBilling);
                                cmd0.Parameters.AddWithValue("@PMAlertsAndReminders", user.PMAlertsAndReminders);
                                cmd0.Parameters.AddWithValue("@PMCorrespondence", user.PMCorrespondence);
                                cmd0.Parameters.AddWithValue("@PMCorrespondenceEdit", user.PMCorrespondenceEdit);
                                cmd0.Parameters.AddWithValue("@PMShowCaseUnbilled", user.PMShowCaseUnbilled);
                                cmd0.Parameters.AddWithValue("@PMCharges", user.PMCharges);
                                cmd0.Parameters.AddWithValue("@PMAccountActivity", user.PMAccountActivity ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@PMSoapNotes", user.PMSoapNotes ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@ReportManagerAccess", user.ReportManagerAccess ?? (object)DBNull.Value);
                                cmd0.Parameters.AddWithValue("@PMTrackingTab", user.PMTrackingTab);
                                cmd0.Parameters.AddWithValue("@PMSoapNotesEdit", user.PMSoapNotesEdit);
                                cmd0.Parameters.AddWithValue("@PMShowCaseBalance", user.PMShowCaseBalance);
                                cmd0.Parameters.AddWithValue("@PrefDisplayAllAppts", user.PrefDisplayAllAppts);
                                cmd0.Parameters.AddWithValue("@PMBillingStatement", user.PMBillingStatement);
                                // PMReferral and chkSOAPCantBeAccessedByOthers are set to 0, while
                                // the columns just above keep the user's values.
                                cmd0.Parameters.AddWithValue("@PMReferral", 0);
                                cmd0.Parameters.AddWithValue("@chkSOAPCantBeAccessedByOthers", 0);
                                cmd0.Parameters.AddWithValue("@PMAccess", user.PMAccess);
                                cmd0.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // Restore: a user with no backup row under the same UserName is left
                            // unchanged.
                            var tempUser = tempUsers.FirstOrDefault(temp => temp.UserName == user.UserName);
                            if (tempUser != null)
                            {
                                using (var cmd0 = new SqlCommand(sqlUserUpdate, dbConnection.ConnectionDb))
                                {
                                    cmd0.Parameters.AddWithValue("@userName", user.UserName);
                                    // For admin most columns become 1 regardless of the backup.
                                    // For other users a null backup value is written as NULL here,
                                    // while the later columns from BackupAccess onward turn null
                                    // into 0.
                                    cmd0.Parameters.AddWithValue("@SMAccess", isAdmin ? 1 : (tempUser.SMAccess ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@PPAccess", isAdmin ? 1 : (tempUser.PPAccess ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@RMAccess", isAdmin ? 1 : (tempUser.RMAccess ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@AMAccess", isAdmin ? 1 : (tempUser.AMAccess ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@POSAccess", isAdmin ? 1 : (tempUser.POSAccess ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASBusinessAccess", isAdmin ? 1 : (tempUser.ASBusinessAccess ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASPaymentMethods", isAdmin ? 1 : (tempUser.ASPaymentMethods ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASTaxes", isAdmin ? 1 : (tempUser.ASTaxes ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASInsuranceCompanies", isAdmin ? 1 : (tempUser.ASInsuranceCompanies ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASServiceCodes", isAdmin ? 1 : (tempUser.ASServiceCodes ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASInjuryCodes", isAdmin ? 1 : (tempUser.ASInjuryCodes ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASStaffTypes", isAdmin ? 1 : (tempUser.ASStaffTypes ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASLegalReps", isAdmin ? 1 : (tempUser.ASLegalReps ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASReferrals", isAdmin ? 1 : (tempUser.ASReferrals ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@ASUsers", isAdmin ? 1 : (tempUser.ASUsers ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@HCAIFeatures", isAdmin ? 1 : tempUser.HCAIFeatures);
                                    // CompleteAccessToAppBook, DepID, ChangeInvoiceStatus and
                                    // PMCreatedPatientAccess are restored from the backup even for
                                    // admin.
                                    cmd0.Parameters.AddWithValue("@CompleteAccessToAppBook", tempUser.CompleteAccessToAppBook);
                                    // On restore admin receives RmpAccess 0x1F, which is wider
                                    // than the 0x7 it keeps when lowered.
                                    cmd0.Parameters.AddWithValue("@RmpAccess", isAdmin ? 0x1F : tempUser.RmpAccess);
                                    cmd0.Parameters.AddWithValue("@DepID", tempUser.DepID);
                                    cmd0.Parameters.AddWithValue("@DeleteInvoice", isAdmin ? 1 : tempUser.DeleteInvoice);
                                    cmd0.Parameters.AddWithValue("@ChangeInvoiceStatus", tempUser.ChangeInvoiceStatus);
                                    cmd0.Parameters.AddWithValue("@DeletePayment", isAdmin ? 1 : tempUser.DeletePayment);
                                    cmd0.Parameters.AddWithValue("@DeleteDocument", isAdmin ? 1 : tempUser.DeleteDocument);
                                    cmd0.Parameters.AddWithValue("@ChangeDocumentStatus", isAdmin ? 1 : tempUser.ChangeDocumentStatus);
                                    cmd0.Parameters.AddWithValue("@DeleteAppointment", isAdmin ? 1 : tempUser.DeleteAppointment);
                                    cmd0.Parameters.AddWithValue("@EditInvoice", isAdmin ? 1 : tempUser.EditInvoice);
                                    cmd0.Parameters.AddWithValue("@EditPayment", isAdmin ? 1 : tempUser.EditPayment);
                                    cmd0.Parameters.AddWithValue("@EditDocument", isAdmin ? 1 : tempUser.EditDocument);
                                    cmd0.Parameters.AddWithValue("@LockDepartment", isAdmin ? 1 : tempUser.LockDepartment);
                                    cmd0.Parameters.AddWithValue("@PMUserAccess", isAdmin ? 1 : tempUser.PMUserAccess);
                                    cmd0.Parameters.AddWithValue("@PrestUserAccess", isAdmin ? 1 : tempUser.PrestUserAccess);
                                    cmd0.Parameters.AddWithValue("@AssessInterestCharge", isAdmin ? 1 : tempUser.AssessInterestCharge);
                                    cmd0.Parameters.AddWithValue("@CreateInvoice", isAdmin ? 1 : tempUser.CreateInvoice);
                                    cmd0.Parameters.AddWithValue("@CreatePayment", isAdmin ? 1 : tempUser.CreatePayment);
                                    cmd0.Parameters.AddWithValue("@CreateRefund", isAdmin ? 1 : tempUser.CreateRefund);
                                    cmd0.Parameters.AddWithValue("@EditRefund", isAdmin ? 1 : tempUser.EditRefund);
                                    cmd0.Parameters.AddWithValue("@DeleteRefund", isAdmin ? 1 : tempUser.DeleteRefund);
                                    cmd0.Parameters.AddWithValue("@CreateDocument", isAdmin ? 1 : tempUser.CreateDocument);
                                    cmd0.Parameters.AddWithValue("@ASAccess", isAdmin ? 1 : tempUser.ASAccess);
                                    cmd0.Parameters.AddWithValue("@AllowHCIASubmission", isAdmin ? 1 : tempUser.AllowHCIASubmission);
                                    cmd0.Parameters.AddWithValue("@AllowHCIACreate", isAdmin ? 1 : tempUser.AllowHCIACreate);
                                    cmd0.Parameters.AddWithValue("@PMCreatedPatientAccess", tempUser.PMCreatedPatientAccess);
                                    cmd0.Parameters.AddWithValue("@PMCreateCharges", isAdmin ? 1 : tempUser.PMCreateCharges);
                                    cmd0.Parameters.AddWithValue("@PMEditCharges", isAdmin ? 1 : tempUser.PMEditCharges);
                                    cmd0.Parameters.AddWithValue("@PMDeleteCharges", isAdmin ? 1 : tempUser.PMDeleteCharges);
                                    cmd0.Parameters.AddWithValue("@PMAccessCustomCol", isAdmin ? 1 : tempUser.PMAccessCustomCol);
                                    cmd0.Parameters.AddWithValue("@PMSoapNotesAdd", isAdmin ? 1 : tempUser.PMSoapNotesAdd);
                                    cmd0.Parameters.AddWithValue("@PMSoapNotesDelete", isAdmin ? 1 : tempUser.PMSoapNotesDelete);
                                    cmd0.Parameters.AddWithValue("@PMCorrespondenceAdd", isAdmin ? 1 : tempUser.PMCorrespondenceAdd);
                                    cmd0.Parameters.AddWithValue("@PMCorrespondenceDelete", isAdmin ? 1 : tempUser.PMCorrespondenceDelete);
                                    cmd0.Parameters.AddWithValue("@PMEditPatientStatus", isAdmin ? 1 : tempUser.PMEditPatientStatus);
                                    cmd0.Parameters.AddWithValue("@PMEditCaseStatus", isAdmin ? 1 : tempUser.PMEditCaseStatus);
                                    cmd0.Parameters.AddWithValue("@eBroadCastAccess", isAdmin ? 0x1 : tempUser.eBroadCastAccess);
                                    cmd0.Parameters.AddWithValue("@CreatePaymentFromAppts", isAdmin ? 1 : tempUser.CreatePaymentFromAppts);
                                    cmd0.Parameters.AddWithValue("@PMAddPatient", isAdmin ? 1 : tempUser.PMAddPatient);
                                    cmd0.Parameters.AddWithValue("@AddAppointmentNote", isAdmin ? 1 : tempUser.AddAppointmentNote);
                                    cmd0.Parameters.AddWithValue("@EditAppointmentNote", isAdmin ? 1 : tempUser.EditAppointmentNote);
                                    cmd0.Parameters.AddWithValue("@DeleteAppointmentNote", isAdmin ? 1 : tempUser.DeleteAppointmentNote);
                                    // Admin gets both EM and EXRC enabled with role id 3. For
                                    // other users, a null EXRC flag counts as false.
                                    cmd0.Parameters.AddWithValue("@EMIsAvailable", isAdmin || tempUser.EMIsAvailable);
                                    cmd0.Parameters.AddWithValue("@EMUserRoleId", isAdmin ? 3 : (tempUser.EMUserRoleId ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@EXRCIsAvailable", isAdmin || (tempUser.EXRCIsAvailable ?? false));
                                    cmd0.Parameters.AddWithValue("@EXRCUserRoleId", isAdmin ? 3 : (tempUser.EXRCUserRoleId ?? (object)DBNull.Value));
                                    cmd0.Parameters.AddWithValue("@BackupAccess", isAdmin ? 0x1 : (tempUser.BackupAccess ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMPaperwork", isAdmin ? 0x1 : (tempUser.PMPaperwork ?? 0));
                                    cmd0.Parameters.AddWithValue("@HCAITracking", isAdmin ? 0x1 : (tempUser.HCAITracking ?? 0));
                                    cmd0.Parameters.AddWithValue("@BatchBilling", isAdmin ? 0x1 : (tempUser.BatchBilling ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMAlertsAndReminders", isAdmin ? 0x1 : (tempUser.PMAlertsAndReminders ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMCorrespondence", isAdmin ? 0x1 : (tempUser.PMCorrespondence ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMCorrespondenceEdit", isAdmin ? 0x1 : (tempUser.PMCorrespondenceEdit ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMShowCaseUnbilled", isAdmin ? 0x1 : (tempUser.PMShowCaseUnbilled ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMCharges", isAdmin ? 0x1 : (tempUser.PMCharges ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMAccountActivity", isAdmin ? 0x1 : (tempUser.PMAccountActivity ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMSoapNotes", isAdmin ? 0x1 : (tempUser.PMSoapNotes ?? 0));
                                    cmd0.Parameters.AddWithValue("@ReportManagerAccess", isAdmin ? 0x1 : (tempUser.ReportManagerAccess ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMTrackingTab", isAdmin ? 0x1 : (tempUser.PMTrackingTab ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMSoapNotesEdit", isAdmin ? 0x1 : (tempUser.PMSoapNotesEdit ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMShowCaseBalance", isAdmin ? 0x1 : (tempUser.PMShowCaseBalance ?? 0));
                                    cmd0.Parameters.AddWithValue("@PrefDisplayAllAppts", isAdmin ? 0x1 : (tempUser.PrefDisplayAllAppts ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMBillingStatement", isAdmin ? 0x1 : (tempUser.PMBillingStatement ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMReferral", isAdmin ? 0x1 : (tempUser.PMReferral ?? 0));
                                    cmd0.Parameters.AddWithValue("@chkSOAPCantBeAccessedByOthers", isAdmin ? 0x1 : (tempUser.chkSOAPCantBeAccessedByOthers ?? 0));
                                    cmd0.Parameters.AddWithValue("@PMAccess", isAdmin ? 0x1 : (tempUser.PMAccess ?? 0));
                                    cmd0.ExecuteNonQuery();
                                }
                            }
                        }
                    }

                    // remove TempUsers
                    if (!setReadOnly)
                    {
                        // The backup is deleted only after every restore update has succeeded. If
                        // one throws, TempUsers stays, and the next restore call runs again over
                        // all users.
                        dbConnection.Execute("DELETE TempUsers");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only shown. Callers continue as if the change had happened and cannot
                // tell that it failed.
                MessageBox.Show(ex.Message);
            }
        }

        #endregion sqlUserUpdate
    }
}
