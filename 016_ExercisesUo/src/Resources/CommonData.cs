/*
 * Gives the exercises module its shared static state and helpers: it forwards login, database and
 * role data from the base client's CommonData, derives feature permissions from the user's
 * exercise role, and talks to the remote exercise service by sending commands through
 * AbstractProcessCommunicator. PhysioTecGET and PhysioTecPUT carry every remote call; the user,
 * client, program and client-update helpers build a command from the PhysiotecSettings that
 * GetPhysiotecSettings reads (and creates or repairs) in the database. Errors from those calls go
 * through HandlePhysiotecError, which on an authorization failure clears the cached PhysioTecUsers
 * and AllClients and may open the settings menu on MainViewModel. SendTrialRequest queues a
 * trial-request email after checking the mail server settings, and the message-box helpers show
 * every dialog.
 */
namespace Exercises.Uo.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Data.SqlClient;
    using System.Data.Entity;
    using global::Veldenia.Models;
    using Client = global::Client;
    using Uo.ViewModels;
    using Client.Base.Models;
    using Client.Base.Resources;
    using Uo.Dialogs;
    using WPFCustomMessageBox;
    using UniversalInfrastructure.Communication.ExercisesProcess;
    using BaseCommunications.TCP.AbstractLayer;
    using System.Threading.Tasks;
    using UniversalInfrastructure.AbstractLayer;
    using System.Globalization;
    using System.Configuration;
    using System.Text.RegularExpressions;
    using PhysioTec.Lib.Model;
    using Exercises.Uo.Models;
    using DocumentLauncher;
    using System.Diagnostics;
    using System.Net.Mail;

    public static class CommonData
    {
        /// <summary>
        /// Passed as the waiting-time argument to every SendCommandToUniversalTransport call in
        /// PhysioTecGET and PhysioTecPUT.
        /// </summary>
        private const int ResponseWaitingTime = 300000;
        public const string PhysioTecBaseUrl = "https://hep.physiotec.ca/api/";

        public const string DefaultEntityId = "PHYSIOTEC_ENTITY_ID";

        /// <summary>
        /// Folder that SendTrialRequest builds the mail tool's executable path from; it already
        /// ends in a backslash, so a relative path is appended directly.
        /// </summary>
        public const string UoPath = @"C:\Program Files\Pelterel\Universal CPR\";

        #region Properties

        public static string AppId => "Exercises";

        /// <summary>
        /// Reads and writes the base client's selected database, so a change made here is seen by
        /// every reader of the base property, including the ServerMachineName and ConnectionString
        /// used for remote commands.
        /// </summary>
        public static DbDescription SelectedDbDescription
        {
            get
            {
                return Client.Base.Resources.CommonData.SelectedDbDescription;
            }
            set
            {
                Client.Base.Resources.CommonData.SelectedDbDescription = value;
            }
        }

        public static IEnumerable<DbDescription> DbDescriptions => Client.Base.Resources.CommonData.DbDescriptions;
        public static string LoggedInInformation => Client.Base.Resources.CommonData.LoggedInInformation;
        public static bool StoredProcedureExists(string procedureName) => Client.Base.Resources.CommonData.StoredProcedureExists(procedureName);
        public static User User => Client.Base.Resources.CommonData.User;
        /// <summary>
        /// Admin and sa rights both lapse once the base data reports the licence as expired, even
        /// when the base flag itself is still set.
        /// </summary>
        public static bool IsAdminUser => Client.Base.Resources.CommonData.IsAdminUser && !Client.Base.Resources.CommonData.IsExpired;
        public static bool IsSa { get => Client.Base.Resources.CommonData.IsSa && !Client.Base.Resources.CommonData.IsExpired; }
        /// <summary>
        /// True only for users who may manage module users and only while no user row has
        /// EXRCIsActive set; each read opens a new database context and runs a query.
        /// </summary>
        public static bool ShowSettingsOnStart
        {
            get
            {
                if (!ManageModuleUsersEnabled) return false;
                using (var db = new UniversalCPRContext())
                    return !db.Users.Any(u => u.EXRCIsActive == true);
            }
        }

        public static string BusinessName => Client.Base.Resources.CommonData.BusinessName;
        /// <summary>
        /// Grants access to sa users, or to an unexpired user whose exercise role maps to a
        /// privilege list containing ConfigureConnection; a user with no exercise role gets false
        /// unless they are sa.
        /// </summary>
        public static bool ConfigureConnectionSettingsEnabled
        {
            get => IsSa || (!Client.Base.Resources.CommonData.IsExpired && User.EXRCUserRoleId.HasValue &&
                ExerciseUserRoleHelper.UserRolePrivileges[(ExerciseUserRoleEnum)User.EXRCUserRoleId.Value]
                    .Any(p => p == ExercisePrivilegeEnum.ConfigureConnection));
        }
        /// <summary>
        /// Same pattern as above with admin instead of sa and the ManageModuleUsers privilege;
        /// ConfigureSettingsEnabled and ShowSettingsOnStart both depend on this result.
        /// </summary>
        public static bool ManageModuleUsersEnabled
        {
            get => IsAdminUser || (!Client.Base.Resources.CommonData.IsExpired && User.EXRCUserRoleId.HasValue &&
                ExerciseUserRoleHelper.UserRolePrivileges[(ExerciseUserRoleEnum)User.EXRCUserRoleId.Value]
                    .Any(p => p == ExercisePrivilegeEnum.ManageModuleUsers));
        }
        public static bool CreateProgramsEnabled
        {
            get => IsAdminUser || (!Client.Base.Resources.CommonData.IsExpired && User.EXRCUserRoleId.HasValue &&
                ExerciseUserRoleHelper.UserRolePrivileges[(ExerciseUserRoleEnum)User.EXRCUserRoleId.Value]
                    .Any(p => p == ExercisePrivilegeEnum.CreatePrograms));
        }
        /// <summary>
        /// Unlike the three properties above, this one has no expiry check in the role branch, so a
        /// user whose role lists SearchAndPreviewPrograms keeps this right after expiry; admins
        /// still lose it through IsAdminUser.
        /// </summary>
        public static bool SearchAndPreviewProgramsEnabled
        {
            get => IsAdminUser || (User.EXRCUserRoleId.HasValue &&
                ExerciseUserRoleHelper.UserRolePrivileges[(ExerciseUserRoleEnum)User.EXRCUserRoleId.Value]
                    .Any(p => p == ExercisePrivilegeEnum.SearchAndPreviewPrograms));
        }
        public static bool ConfigureSettingsEnabled => ManageModuleUsersEnabled;

        /// <summary>
        /// Must be set before HandlePhysiotecError handles an authorization failure, because that
        /// path reads OwnerWindow from it and replaces CurrentViewModel.
        /// </summary>
        public static MainViewModel MainViewModel { get; set; }

        public static string CreateDocumentId(string type, string id) => Client.Base.Resources.CommonData.CreateDocumentId(type, id);

        #endregion Properties

        #region Private Common Functions
        /// <summary>
        /// Shows nothing for a null or empty message. Any other message that does not start with
        /// the authorization text is shown, except when silent is true and the message contains
        /// "Unknown program id". For example, a silent refresh that returns that text stays quiet,
        /// while the same text with silent false opens an error box.
        /// </summary>
        private static void HandlePhysiotecError(UniversalCPR dbContext, string exceptionMessage, string messageHeader, bool silent)
        {
            if (string.IsNullOrEmpty(exceptionMessage)) return;
            if (exceptionMessage.StartsWith("Unauthorized access"))
            {
                // Clearing the caches makes the next GetPhysioTecUsers or GetPhysioTecClients call
                // fetch fresh data instead of returning true straight away.
                ResetAccess();
                // When any local user is already linked to a remote user id, the rejection is
                // reported as a failed connection and no settings screen opens.
                if (dbContext.Users.Any(u => !string.IsNullOrEmpty(u.EXRCUserId)))
                {
                    PromptMessage("Physiotec did not authorize this connection. Try again. If the problem persists, please Contact us.", "Physiotec authorization failed");
                    return;
                }
                // Users without the settings right cannot start a trial request, so they only see
                // the error text with a note to contact the director.
                if (!ConfigureSettingsEnabled)
                {
                    ErrorMessage(exceptionMessage + Environment.NewLine + "You are not authorized to create a Trial Request. Please contact the director.", messageHeader);
                    return;
                }
                var needCredentials = dbContext.Users.Any(u => u.EXRCUserId != null && u.EXRCUserId != "");
                // Opens the settings menu with the trial-request command, so a user with the right
                // can start a trial from this error.
                MainViewModel.CurrentViewModel = new SettingsMenuViewModel(MainViewModel.OwnerWindow, MainViewModel, needCredentials, "TrialRequestCommand");
            }
            else
                if (!silent || !exceptionMessage.Contains("Unknown program id"))
                ErrorMessage(exceptionMessage, messageHeader);
        }

        /// <summary>
        /// Also called from HandlePhysiotecError after an authorization failure; after this call
        /// both cached arrays are null until the next successful fetch.
        /// </summary>
        public static void ResetAccess()
        {
            PhysioTecUsers = null;
            AllClients = null;
        }

        /// <summary>
        /// Returns NotConfigured when there is no mail settings row or its IntegrationMethod is
        /// empty; otherwise it returns the row's own check result as an int, compared with
        /// EMSettingsCheckResult values by the caller.
        /// </summary>
        private static int CheckMailServerSettings(UniversalCPR dbContext)
        {
            var emSettings = dbContext.EM_Settings.FirstOrDefault();
            if (!string.IsNullOrEmpty(emSettings?.IntegrationMethod)) return emSettings.CheckMailServerSettings();
            return (int)EMSettingsCheckResult.NotConfigured;
        }

        /// <summary>
        /// Quotes one value as a command-line argument using the backslash and quote rules of the
        /// Windows command line, so the launched program receives it as a single argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // An empty or null value still becomes a pair of quotes, which keeps the positions of
            // the following arguments intact.
            if (string.IsNullOrEmpty(value)) return "\"\"";
            // Every quote gets a backslash, and any backslashes right before it are doubled so
            // they stay literal; for example a\" becomes a\\\" inside the quotes.
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so the closing quote added next is not escaped;
            // C:\dir\ becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Either sends the user to the mail settings and returns, or queues the trial email and
        /// records the request in the exercise settings, all saved by one SaveChanges at the end.
        /// </summary>
        public static void SendTrialRequest(UniversalCPR dbContext)
        {
            var currentDate = DateTime.Now;
            // First throws InvalidOperationException when EXRC_Settings has no row, so the
            // settings row must exist before this is called.
            var exrcSettings = dbContext.EXRC_Settings.First();
            var emSettingsCheckResult = CheckMailServerSettings(dbContext);
            // Any result other than SettingsCorrect ends the method without queueing an email;
            // only NotConfigured and FailedToSet offer to open the mail tool.
            if (emSettingsCheckResult != (int)EMSettingsCheckResult.SettingsCorrect)
            {
                // The executable path is wrapped in quotes itself because UoPath contains spaces.
                var eBroadcastCommand = '"' + UoPath + @"DaltaVel\eBroadcast.exe" + '"';

                // Passes login, password, server and database name as quoted arguments, followed
                // by two fixed words that are not quoted and must stay free of spaces.
                var eBroadcastArguments = " " + QuoteArgument(Client.Base.Resources.CommonData.UserLogin) + " " + QuoteArgument(Client.Base.Resources.CommonData.UserPassword) + " " +
                                            QuoteArgument(Client.Base.Resources.CommonData.SelectedDbDescription.ServerName) + " " +
                                            QuoteArgument(Client.Base.Resources.CommonData.SelectedDbDescription.DatabaseName) + " " + "ShowMailSettings" + " " + "Email";
                var runEBroadcast = false;
                if (emSettingsCheckResult == (int)EMSettingsCheckResult.NotConfigured)
                {
                    if (Confirm("Mail Server settings for your clinic are not configured. You can configure mails server settings in eBroadcast and try again.", "Failed to submit", "Configure mail server", "Close"))
                        runEBroadcast = true;
                }
                else if (emSettingsCheckResult == (int)EMSettingsCheckResult.FailedToSet)
                {
                    if (Confirm("The system failed to submit Free Trial Request. Please check Mail Server settings in eBroadcast and try again.", "Failed to submit", "Go to Mail Server Settings", "Cancel"))
                        runEBroadcast = true;
                }

                // The mail tool is only started after the user agrees in one of the dialogs above;
                // in every case of this branch the method returns without queueing.
                if (runEBroadcast)
                    new System.Diagnostics.Process { StartInfo = { FileName = eBroadcastCommand, Arguments = eBroadcastArguments } }.Start();
                return;
            }

            // Field values are joined into the HTML as they are, and the website paragraph is left
            // out when trialClinicSite is null or empty.
            var body = "<HTML><BODY>" +
                "<P>Hi Physiotec,</P>" +
                "<P>Please subscribe us for a free trial with the following information:</P><P/>" +
                "<P>Clm ID: " + exrcSettings.clm_id + "</P>" +
                "<P>Clinic name: " + exrcSettings.trialClinicName + "</P>" +
                "<P>Contact name: " + exrcSettings.trialContactName + "</P>" +
                "<P>Location: " + exrcSettings.trialClinicAddress + "</P>" +
                "<P>Email: " + exrcSettings.trialClinicEmail + "</P>" +
                "<P>Phone: " + exrcSettings.trialPhone + "</P>" +
                (!string.IsNullOrEmpty(exrcSettings.trialClinicSite) ? "<P>Website: " + exrcSettings.trialClinicSite + "</P>" : "") +
                "<P/>" +
                "<P>This is an automated email sent from <a href='pelterel.example'>Universal Office</a></P>" +
                "</BODY></HTML>";

            // The key depends only on the current day, so every request on the same day looks up
            // the same queue entry instead of adding a second one.
            var uniqueKey = ("Exercises_" + currentDate.ToString("yyyy-MM-dd")).GetHashCode().ToString(CultureInfo.InvariantCulture);
            var dt = currentDate.Date;
            // Only an email entry created since midnight today, with the same key, counts as
            // already queued.
            var queuedEmail = dbContext.EM_EmailQueue.FirstOrDefault(m => m.DeliveryType == "Email" && m.UniqueKey == uniqueKey && m.Created >= dt);
            if (queuedEmail != null)
            {
                // Resetting the created time, processing time and error puts the existing entry
                // back into the queue with the new body, so a request sent again on the same day
                // reuses one entry.
                queuedEmail.Created = currentDate;
                queuedEmail.ProcessedOn = null;
                queuedEmail.ProcessingError = null;
                queuedEmail.EmailBody = body;
            }
            else
            {
                // The recipient comes from the TrialRequestSendTo app setting; a new queue entry
                // is added only when no entry for today exists.
                var emailTo = ConfigurationManager.AppSettings["TrialRequestSendTo"];
                dbContext.AddToEmailQueueSimple(emailTo, DeliveryType.Email, body, "Free Trial Request from " + exrcSettings.trialClinicName, uniqueKey, AppId);
            }
            // The settings row remembers the key and time of this request; trialIsSended is
            // cleared to null, so its sent state is unset again until something updates it.
            exrcSettings.trialUniqueKey = uniqueKey;
            exrcSettings.trialDateSubmit = currentDate;
            exrcSettings.trialIsSended = null;
            dbContext.SaveChanges();
        }

        /// <summary>
        /// Returns the entity id, account number and API type needed by every remote command, or
        /// null when either id is still empty. With silent true, no error boxes are shown but the
        /// database repairs still happen.
        /// </summary>
        public static PhysiotecSettings GetPhysiotecSettings(UniversalCPR dbContext, bool silent = false)
        {
            var connData = dbContext.EXRC_Settings.FirstOrDefault();
            if (connData == null)
            {
                var bc = dbContext.Business_Center.FirstOrDefault();
                // A missing settings row is created with Id 1, the default entity, the business
                // center's CANO as clm_id and empty credentials, and is saved at once.
                connData = new EXRC_Settings { Id = 1, entity = DefaultEntityId, clm_id = bc?.CANO, login = string.Empty, password = string.Empty, exerciseType = 0, physiotecApiType = (int)PhysiotecApiTypeEnum.HEP_API_Type };
                dbContext.EXRC_Settings.Add(connData);
                dbContext.SaveChanges();
                // With no business center account number, the new row has an empty clm_id, so a
                // non-silent call shows this error and then the entity/clm_Id error before
                // returning null.
                if (!silent)
                {
                    if (string.IsNullOrEmpty(bc?.CANO))
                        ErrorMessage("No Account Number in Business Center!", "Error");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(connData.entity))
                {
                    // A failed save of the default entity is ignored, but the value is still set
                    // on the tracked row and used below.
                    try
                    {
                        connData.entity = DefaultEntityId;
                        dbContext.SaveChanges();
                    }
                    catch { }
                }
                // An empty clm_id is filled again from the first business center row each time
                // this runs, so a number added there later is picked up.
                if (string.IsNullOrEmpty(connData.clm_id))
                {
                    var bc = dbContext.Business_Center.FirstOrDefault();
                    connData.clm_id = bc?.CANO;
                    dbContext.SaveChanges();
                    if (!silent)
                    {
                        if (string.IsNullOrEmpty(bc?.CANO))
                            ErrorMessage("No Account Number in Business Center!", "Error");
                    }
                }
            }

            var entityId = connData.entity;
            var clmId = connData.clm_id;
            // Both values must be non-empty; for example, a row with the default entity but no
            // business center number still ends here with null.
            if (string.IsNullOrEmpty(entityId) || string.IsNullOrEmpty(clmId))
            {
                if (!silent)
                    ErrorMessage("No Physiotec entity_id/clm_Id!", "Error");
                return null;
            }
            return new PhysiotecSettings { EntityId = entityId, ClmId = clmId, PhysiotecApiType = connData.physiotecApiType };
        }

        /// <summary>
        /// Sends a read command to the transport on a background task while the wait indicator
        /// shows, then reports errors. It returns the answered command only when it came back
        /// without an exception message, and null on a null connData, an exception or any reported
        /// error.
        /// </summary>
        public static async Task<AbstractExerciseCommand> PhysioTecGET(UniversalCPR dbContext, PhysiotecSettings connData, string message, AbstractExerciseCommand command, bool silent = false)
        {
            AbstractExerciseCommand returns = null;

            // Returns before WaitBegin, so a missing settings object shows no wait indicator and
            // no message.
            if (connData == null) return null;

            string exceptionMessage = null;

            MainWindow.WaitBegin();
            // The task writes the captured command, exceptionMessage and returns variables, and
            // the code after the await reads them. A Task created with new and started with Start
            // runs on the thread pool, so UI work inside it is posted to the dispatcher.
            var task = new Task(() =>
            {
                try
                {
                    // The command is replaced by the transport's answer, so ChannelError and
                    // ExceptionMessage are read from the reply; if the call throws, the original
                    // command stays in place.
                    command = AbstractProcessCommunicator.SendCommandToUniversalTransport<AbstractExerciseCommand>(command, SelectedDbDescription.ServerMachineName, 48655, ResponseWaitingTime);
                    exceptionMessage = command.ExceptionMessage;
                    if (string.IsNullOrEmpty(exceptionMessage))
                        returns = command;

                    // WaitEnd is posted to the UI thread on success here and in the catch on
                    // failure, so the wait indicator is closed on both paths.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => MainWindow.WaitEnd()));
                }
                catch (Exception ex)
                {
                    exceptionMessage = "PhysioTecGET: " + ex.Message;
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MainWindow.WaitEnd();
                        // After a thrown exception, the same exceptionMessage is also passed to
                        // HandlePhysiotecError below, so a second error box can appear.
                        ErrorMessage(exceptionMessage, "Error");
                    }));
                }
            });
            task.Start();
            // After the await, the code continues on the caller's synchronization context, which
            // lets the messages below open dialogs directly when the caller is on the UI thread.
            await task;

            const string messageHeader = "Physiotec access";
            // A channel error takes priority over an exception message: only the channel error is
            // shown, and HandlePhysiotecError is not run.
            if (command?.ChannelError != null)
            {
                // The channel error is converted before its message is shown; a null message is
                // shown as an empty prompt rather than skipped.
                command.ChannelError = AbstractCommunicator.ErrorConvert(command.ChannelError);
                PromptMessage(command.ChannelError.Message ?? string.Empty, messageHeader);
            }
            else
                HandlePhysiotecError(dbContext, exceptionMessage, messageHeader, silent);
            // A command with a channel error but an empty exception message is still returned,
            // because returns was set on the background task.
            return returns;
        }

        /// <summary>
        /// Works like PhysioTecGET but closes the wait indicator in a finally block and returns
        /// only whether the answered command reported IsSuccess. It is false on a null connData, an
        /// exception or an exception message, and also when the reply says it failed.
        /// </summary>
        public static async Task<bool> PhysioTecPUT(UniversalCPR dbContext, PhysiotecSettings connData, string message, AbstractExerciseCommand command, bool silent = false)
        {
            AbstractExerciseCommand returns = null;
            if (connData == null) return false;

            string exceptionMessage = null;

            MainWindow.WaitBegin();
            var task = new Task(() =>
            {
                try
                {
                    command = AbstractProcessCommunicator.SendCommandToUniversalTransport<AbstractExerciseCommand>(command, SelectedDbDescription.ServerMachineName, 48655, ResponseWaitingTime);
                    exceptionMessage = command.ExceptionMessage;
                    if (string.IsNullOrEmpty(exceptionMessage))
                        returns = command;
                }
                catch (Exception ex)
                {
                    // This thread-side error box is followed by HandlePhysiotecError with the same
                    // text after the await, so a failing call can show two messages.
                    exceptionMessage = "PhysioTecPUT: " + ex.Message;
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ErrorMessage(exceptionMessage, "Error");
                    }));
                }
                finally
                {
                    // The finally block posts WaitEnd whether the send succeeded or threw, so
                    // every started call closes the wait indicator.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => MainWindow.WaitEnd()));
                }

            });
            task.Start();
            await task;

            const string messageHeader = "Physiotec PUT";
            if (command?.ChannelError != null)
            {
                command.ChannelError = AbstractCommunicator.ErrorConvert(command.ChannelError);
                PromptMessage(command.ChannelError.Message ?? string.Empty, messageHeader);
            }
            else
                HandlePhysiotecError(dbContext, exceptionMessage, messageHeader, silent);
            // returns stays null when an exception message came back, so the null-coalescing false
            // covers both errors and missing replies.
            return returns?.IsSuccess ?? false;
        }

        /// <summary>
        /// Returns true at once when the users are already cached; connData must not be null here
        /// because its fields are read before PhysioTecGET checks it.
        /// </summary>
        public static async Task<bool> GetPhysioTecUsers(UniversalCPR dbContext, PhysiotecSettings connData)
        {
            if (PhysioTecUsers != null) return true;

            var command = new ExerciseGetUsersCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, User.UserName, SelectedDbDescription.ConnectionString);
            var result = await PhysioTecGET(dbContext, connData, "Get users list", command) as ExerciseGetUsersCommand;
            // A failed call or an empty Result leaves the cache null and returns false, so the
            // next call tries again.
            if (result?.Result == null) return false;
            // The reply carries the user list as bytes that are turned back into a PhPerson array
            // and cached until ResetAccess runs.
            PhysioTecUsers = AbstractCommunicator.ObjectFromByteArray(result.Result) as PhPerson[];
            return true;
        }

        /// <summary>
        /// Fetches and caches all remote clients, keeping only those that match a local client
        /// case; returns true at once when the list is already cached.
        /// </summary>
        public static async Task<bool> GetPhysioTecClients(UniversalCPR dbContext, PhysiotecSettings connData)
        {
            if (AllClients != null) return true;
            var command = new ExerciseGetClientsAllCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, User.UserName, SelectedDbDescription.ConnectionString);
            var result = await PhysioTecGET(dbContext, connData, "Get clients list", command) as ExerciseGetClientsAllCommand;
            if (result?.Result == null) return false;
            AllClients = AbstractCommunicator.ObjectFromByteArray(result.Result) as PhPerson[];
            // The filter runs in memory on the fetched array and queries Client_Case once per
            // remote client. A client is kept when its Id equals a case's CaseID or the text of
            // its client_id; for example, remote ids "12" and "40" with only a case whose
            // client_id is 12 leave just "12".
            if (AllClients != null && AllClients.Any())
                AllClients = AllClients.Where(c => dbContext.Client_Case.Any(cs => (cs.CaseID == c.Id || cs.client_id.ToString() == c.Id)))
                    .ToArray();
            return AllClients != null;
        }

        /// <summary>
        /// Not cached: each call sends a new request for the given client id and returns null when
        /// the call fails or the reply has no result.
        /// </summary>
        public static async Task<PhPerson> GetPhysioTecClient(UniversalCPR dbContext, PhysiotecSettings connData, string client_id)
        {
            var command = new ExerciseGetClientCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, User.UserName, SelectedDbDescription.ConnectionString)
            { ClientId = client_id };
            var result = await PhysioTecGET(dbContext, connData, "Get client", command) as ExerciseGetClientCommand;
            if (result?.Result == null) return null;
            return AbstractCommunicator.ObjectFromByteArray(result.Result) as PhPerson;
        }

        /// <summary>
        /// Returns false only when the user chose to update and the update call failed. Matching
        /// details, or a user who keeps the remote details, return true with nothing sent.
        /// </summary>
        public static async Task<bool> ModifyClient(UniversalCPR dbContext, PhysiotecSettings connData, string userId, PhPerson findClient, Client_Case clientCase)
        {
            var clientId = clientCase.Client.Id;

            // Without braces, the Confirm block below is the only statement under this if, so the
            // dialog appears only when first name, last name or email differ.
            if (findClient.Firstname != clientCase.Client.first_name ||
                findClient.Lastname != clientCase.Client.last_name ||
                findClient.Email != clientCase.Client.Email)


                if (Confirm("The client details in Physiotec are different from what you have in Universal Office.",
                    "Update client details?", "Update Physiotec", "Keep as is and continue"))
                {
                    var locale = string.Empty;
                    // The client's language is matched case-insensitively against the known
                    // languages to get its exact spelling; for example "french" becomes "French"
                    // and then "fr-CA".
                    if (!string.IsNullOrEmpty(clientCase.Client.Language) && ExerciseUsersViewModel.Languages.Any(l => l.ToLower() == clientCase.Client.Language.ToLower()))
                    {
                        locale = ExerciseUsersViewModel.Languages.FirstOrDefault(l => l.ToLower() == clientCase.Client.Language.ToLower());
                        if (string.IsNullOrEmpty(locale)) // THIS IS AN EXTRAORDINARY SITUATION
                            locale = "English";
                    }
                    // A client with no language, or one not in the list, leaves locale empty,
                    // which Language2Locale maps to its default "en_US".
                    locale = Language2Locale(locale);

                    // Sends the local names and trimmed email under the given remote user id, so
                    // the remote client takes the local details.
                    var command = new ExerciseModifyClientCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, User.UserName, SelectedDbDescription.ConnectionString)
                    {
                        UserId = userId,
                        ClientId = clientId,
                        FirstName = clientCase.Client.first_name,
                        LastName = clientCase.Client.last_name,
                        Locale = locale,
                        Email = clientCase.Client.Email?.Trim()
                    };

                    var result = await PhysioTecPUT(dbContext, connData, "Modify client", command);
                    if (!result) return false;

                    // After a successful update, the in-memory remote record is given the same
                    // values, so a second comparison in the same session finds no difference.
                    findClient.Firstname = clientCase.Client.first_name;
                    findClient.Lastname = clientCase.Client.last_name;
                    findClient.Email = clientCase.Client.Email?.Trim();
                }
            return true;
        }

        /// <summary>
        /// Reads the settings with error messages on, then asks the transport to refresh programs
        /// for this database; the result is the reply's IsSuccess, or false when the settings are
        /// missing.
        /// </summary>
        public static async Task<bool> RefreshPrograms(UniversalCPR dbContext)
        {
            var connData = GetPhysiotecSettings(dbContext);
            if (connData == null) return false;
            var command = new ExerciseGetProgramsCommand(connData.EntityId, connData.ClmId, connData.PhysiotecApiType, User.UserName, SelectedDbDescription.ConnectionString)
            {
                DbName = dbContext.GetDatabaseName()
            };
            return await PhysioTecPUT(dbContext, connData, "Refresh programs", command);
        }

        #endregion Private Common Functions

        #region Public Common Functions
        /// <summary>
        /// Caches filled by GetPhysioTecUsers and GetPhysioTecClients; they can only be set inside
        /// this class, and ResetAccess clears both.
        /// </summary>
        public static PhPerson[] PhysioTecUsers { get; private set; }
        public static PhPerson[] AllClients { get; private set; }

        /// <summary>
        /// Exact, case-sensitive match on three language names; any other value, including an empty
        /// one, falls to the default.
        /// </summary>
        public static string Language2Locale(string language)
        {
            switch (language)
            {
                case "French":
                    return "fr-CA";

                case "Spanish":
                    return "es-US";

                case "English":
                    return "en-US";

                // The default uses an underscore, unlike the three named cases; for example
                // "german" or "english" in lower case both return "en_US".
                default:
                    return "en_US";
            }
        }

        /// <summary>
        /// Matches the locale's prefix case-insensitively, so "ES-us" gives "Spanish"; a null
        /// locale throws because ToLower is called on it.
        /// </summary>
        public static string Locale2Language(string locale)
        {
            if (locale.ToLower().StartsWith("en"))
                return "English";

            if (locale.ToLower().StartsWith("es"))
                return "Spanish";

            if (locale.ToLower().StartsWith("fr"))
                return "French";

            // Unknown prefixes fall back to English, so Locale2Language(Language2Locale(x)) is
            // "English" for any x other than French or Spanish.
            return "English";
        }
        /// <summary>
        /// Created on first use and kept until CloseDocumentLauncher disposes it; the next read
        /// after that creates a new one.
        /// </summary>
        public static DocumentLauncher DocumentLauncher => _documentLauncher ?? (_documentLauncher = new DocumentLauncher());

        private static DocumentLauncher _documentLauncher;
        /// <summary>
        /// If Dispose throws, the exception is swallowed and the field keeps the old instance,
        /// because the null assignment comes after Dispose.
        /// </summary>
        public static void CloseDocumentLauncher()
        {
            if (_documentLauncher == null) return;
            try
            {
                _documentLauncher.Dispose();
                _documentLauncher = null;
            }
            catch { }
        }
        #endregion Public Common Functions

        #region Message box functions - using WPFCustomMessageBox & ConfirmDialog
        /// <summary>
        /// Displays error data (text, header, exception) in Error Message Box for the user
        /// </summary>
        /// <param name="message">Text of the mesage</param>
        /// <param name="caption">Header of the mesage</param>
        public static void ErrorMessage(string message, string caption = "Error")
        {
            Client.Base.Resources.CommonData.ErrorMessage(message, caption);
        }

        /// <summary>
        /// Displays error data (exception) in Error Message Box for the user
        /// </summary>
        /// <param name="ex">Exception to display</param>
        /// <param name="deep">Show last (deep = 0) or inner (Impossible because of ERROR in TCP Communication)</param>
        public static void ErrorMessage(Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, deep);
        }

        /// <summary>
        /// Displays error data (exception) in Error Message Box for the user
        /// </summary>
        /// <param name="ex">Exception to display</param>
        /// <param name="caption">Header of the mesage</param>
        public static void ErrorMessage(Exception ex, string caption)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, caption);
        }

        /// <summary>
        /// Displays warning data (text, header, exception) in Warning Message Box for the user
        /// </summary>
        /// <param name="message">Text of the mesage</param>
        /// <param name="caption">Header of the mesage</param>
        public static void WarningMessage(string message, string caption = "Warning")
        {
            Client.Base.Resources.CommonData.WarningMessage(message, caption);
        }

        /// <summary>
        /// Displays warning data (exception) in Warning Message Box for the user
        /// </summary>
        /// <param name="ex">Exception to display</param>
        /// <param name="deep">Show last (deep = 0) or inner (Impossible because of ERROR in TCP Communication)</param>
        public static void WarningMessage(Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.WarningMessage(ex, deep);
        }

        /// <summary>
        /// Displays warning data (exception) in Warning Message Box for the user
        /// </summary>
        /// <param name="ex">Exception to display</param>
        /// <param name="caption">Header of the mesage</param>
        public static void WarningMessage(Exception ex, string caption, int deep = 0)
        {
            Client.Base.Resources.CommonData.WarningMessage(ex, caption, deep);
        }

        /// <summary>
        /// Builds a XAML FlowDocument from the message parts and shows it in a ConfirmDialog; true
        /// only when ShowDialog returns true, so closing the dialog counts as no.
        /// </summary>
        public static bool Confirm(RunMessage[] message, string caption, string okText, string cancelText)
        {
            // Each part becomes a Hyperlink or a 14-point Consolas Run. Plain parts keep their
            // spaces through xml:space, and bold or italic parts get their styles. Text and links
            // are put in without escaping, so they must already be valid XAML content.
            var confirm = new ConfirmDialog("<FlowDocument PagePadding=\"2,0,2,0\" AllowDrop=\"False\" " +
                "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Paragraph>" +
                message.Aggregate("", (current, elem) => current + ((elem.IsHLink ?
                    "<Hyperlink FontSize=\"14\" NavigateUri=\"" + elem.RefHLink + "\">" + elem.Text + "</Hyperlink>" :
                    "<Run Focusable=\"False\" FontFamily=\"Consolas\"" + (elem.Italic ? " FontStyle=\"Italic\"" : "") +
                    (elem.Bold ? " FontSize=\"14\" FontWeight=\"Bold\"" : " FontSize=\"14\"") +
                    (!elem.Italic && !elem.Bold ? " xml:space=\"preserve\"" : "") +
                    ">" + elem.Text + "</Run>"))) +
                "</Paragraph></FlowDocument>", caption, okText, cancelText);
            return confirm.ShowDialog() == true;
        }

        /// <summary>
        /// Displays confirm data (question, header) in Confirm Message Box for the user
        /// </summary>
        /// <param name="message">Text of the mesage - question</param>
        /// <param name="caption">Header of the mesage</param>
        /// <param name="yesText">Text of the button "Yes"</param>
        /// <param name="noText">Text of the button "No"</param>
        /// <returns>TRUE - user answer is YES</returns>
        public static bool Confirm(string message, string caption, string yesText = "Yes", string noText = "No")
        {
            // True only when the user picks the button shown with yesText; the other button or
            // closing the box gives false.
            return WPFCustomMessageBox.CustomMessageBox.ShowYesNo(message, caption, yesText, noText, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Displays prompt data (text, header) in Prompt Message Box for the user
        /// </summary>
        /// <param name="message">Text of the mesage</param>
        /// <param name="caption">Header of the mesage</param>
        public static void PromptMessage(string message, string caption = "Prompt")
        {
            Client.Base.Resources.CommonData.PromptMessage(message, caption);
        }

        /// <summary>
        /// Uses the same markup as the Confirm overload above, but passes an empty cancel text and
        /// ignores the dialog result, so it only informs the user.
        /// </summary>
        public static void PromptMessageWithHyperLink(RunMessage[] message, string caption, string okText = "Ok")
        {
            var confirm = new ConfirmDialog("<FlowDocument PagePadding=\"2,0,2,0\" AllowDrop=\"False\" " +
                "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Paragraph>" +
                message.Aggregate("", (current, elem) => current + ((elem.IsHLink ?
                    "<Hyperlink FontSize=\"14\" NavigateUri=\"" + elem.RefHLink + "\">" + elem.Text + "</Hyperlink>" :
                    "<Run Focusable=\"False\" FontFamily=\"Consolas\"" + (elem.Italic ? " FontStyle=\"Italic\"" : "") +
                    (elem.Bold ? " FontSize=\"14\" FontWeight=\"Bold\"" : " FontSize=\"14\"") +
                    (!elem.Italic && !elem.Bold ? " xml:space=\"preserve\"" : "") +
                    ">" + elem.Text + "</Run>"))) +
                "</Paragraph></FlowDocument>", caption, okText, string.Empty);
            confirm.ShowDialog();
        }
        #endregion
    }
}
