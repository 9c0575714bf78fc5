/*
 * Gives the eClaims module one static entry point for session data and UI helpers. Most members
 * forward to the shared Client.Base.Resources.CommonData, so they report whatever that class holds
 * at the time of each read. The class adds its own logic in three places: working out the current
 * user's eClaims role, the permission flags built on that role, and a database query for the last
 * payment distribution mode. Every permission flag reads the expiry state first, then IsSa or the
 * role, so resolving the role drives most of what the UI enables. It also shows a yes/no box with
 * custom buttons and holds the claim terms text in English and French.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Base.Models;
using Veldenia.Models;
using WPFCustomMessageBox;

namespace eClaim.Resources
{
    /// <summary>
    /// Represents common data
    /// </summary>
    public static class CommonData
    {
        #region Fields

        /// <summary>
        /// User role
        /// </summary>
        private static eClaimsUserRole _eClaimsUserRole;

        #endregion

        #region Properties

        /// <summary>
        /// App id
        /// </summary>
        public static string AppId
        {
            get => Client.Base.Resources.CommonData.AppId;
        }

        /// <summary>
        /// Default database name
        /// </summary>
        public static string DefaultDataBaseName
        {
            get => Client.Base.Resources.CommonData.DefaultDataBaseName;
        }

        /// <summary>
        /// Db description
        /// </summary>
        public static Client.Base.Resources.DbDescription SelectedDbDescription
        {
            get => Client.Base.Resources.CommonData.SelectedDbDescription;
            // The setter writes through to the shared base class, so a new selection is seen by
            // every caller that reads the base property, not just by this module.
            set => Client.Base.Resources.CommonData.SelectedDbDescription = value;
        }

        /// <summary>
        /// Db descriptions
        /// </summary>
        public static IEnumerable<Client.Base.Resources.DbDescription> DbDescriptions
        {
            get => Client.Base.Resources.CommonData.DbDescriptions;
        }

        /// <summary>
        /// Gets LoggedIn Information string
        /// </summary>
        public static string LoggedInInformation
        {
            get => Client.Base.Resources.CommonData.LoggedInInformation;
        }

        /// <summary>
        /// Gets GetServiceCodesPage
        /// </summary>
        public static string GetServiceCodesPage
        {
            // Returns a fixed string equal to the property's own name, so callers can use it as a
            // stable key without a database or base-class lookup.
            get => "GetServiceCodesPage";
        }

        /// <summary>
        /// Gets stored procedures
        /// </summary>
        public static IEnumerable<StoredProcedureInfo> StoredProcedures
        {
            get => Client.Base.Resources.CommonData.StoredProcedures;
        }
        
        /// <summary>
        /// Gets database constants
        /// </summary>
        public static IEnumerable<EClaimsConstant> DbConstants
        {
            get => Client.Base.Resources.CommonData.DbConstants;
        }

        /// <summary>
        /// Checks if stored procedure with entered name exists in database
        /// </summary>
        /// <param name="procedureName">procedure name</param>
        /// <returns>exists or not</returns>
        public static bool StoredProcedureExists(string procedureName)
        {
            // The existence check is done entirely by the base class; this method adds no caching
            // or name handling of its own.
            return Client.Base.Resources.CommonData.StoredProcedureExists(procedureName);
        }

        /// <summary>
        /// Gets IsAdminUser
        /// </summary>
        public static bool IsAdminUser
        {
            get => Client.Base.Resources.CommonData.IsAdminUser;
        }

        /// <summary>
        /// Gets IsSa
        /// </summary>
        public static bool IsSa
        {
            get => Client.Base.Resources.CommonData.IsSa;
        }

        /// <summary>
        /// Read from the shared base on each access, so it follows any change of logged-in user
        /// without being cached here.
        /// </summary>
        public static User User { get => Client.Base.Resources.CommonData.User; }
        /// <summary>
        /// Takes the first of the user's eClaims parameter rows; with no rows FirstOrDefault gives
        /// null, and the role getter below then resolves to null through its ?. access.
        /// </summary>
        public static eClaimsUserParameter UserParameter { get => User.eClaimsUserParameters.FirstOrDefault(); }

        /// <summary>
        /// Resolves the role that the permission flags in this class use, caching the result in
        /// _eClaimsUserRole.
        /// </summary>
        public static eClaimsUserRole eClaimsUserRole
        {
            get
            {
                // A cached Viewer role is final: once the expired branch has loaded it, later
                // reads return it without checking IsExpired again or touching the database.
                if (_eClaimsUserRole?.UserRole == "Viewer")
                {
                    return _eClaimsUserRole;
                }

                // When the session is expired, the role is replaced by the Viewer row from the
                // database, whatever the user's own role is.
                if (Client.Base.Resources.CommonData.IsExpired)
                {
                    // A new context is opened and disposed for this one query, so each lookup that
                    // reaches this branch hits the database.
                    using (UniversalCPRContext context = new UniversalCPRContext())
                    {
                        // FirstOrDefault leaves the cache null if no Viewer row exists, and the
                        // next read will query again.
                        _eClaimsUserRole =
                            context.eClaimsUserRoles.FirstOrDefault(item => item.UserRole == "Viewer");
                    }
                }
                else
                {
                    // When the session is not expired the role is taken from the user's first
                    // parameter row on every read, so a change to that row is picked up at once.
                    _eClaimsUserRole = UserParameter?.eClaimsUserRole;
                }

                // The value returned is always the one just stored in the cache. Each permission
                // flag is false while expired, and otherwise true when IsSa is set or its own role
                // flag is true. A null role gives false because ?. == true turns null into false.
                return _eClaimsUserRole;
            }
        }

        /// <summary>
        /// Common provinces
        /// </summary>
        public static IEnumerable<Province> Provinces => Client.Base.Resources.CommonData.Provinces;

        public static string BusinessName
        {
            get => Client.Base.Resources.CommonData.BusinessName;
        }
        
        /// <summary>
        /// The flag ConfigureSettingsEnabled further down needs at least one of six role flags
        /// (providers, users, participating insurers, licensing bodies, provider types, service
        /// codes). DeleteDraft and EditMemo do not count towards it.
        /// </summary>
        public static IEnumerable<Tax> Taxes
        {
            get => Client.Base.Resources.CommonData.Taxes;
        }

        /// <summary>
        /// Gets managing draft deleting enabled
        /// </summary>
        public static bool DeleteDraftEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || eClaimsUserRole?.DeleteDraft == true);


        /// <summary>
        /// Gets configuring providers enabled
        /// </summary>
        public static bool ConfigureProvidersEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || eClaimsUserRole?.ConfigureProviders == true);

        /// <summary>
        /// Gets managing users enabled
        /// </summary> 
        public static bool ManageUsersEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || eClaimsUserRole?.ManageUsers == true);
        
        /// <summary>
        /// Gets configuring participating insurers (telus) enabled
        /// </summary>  
        public static bool ConfigureParticipatingTELUSEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || eClaimsUserRole?.ConfigureParticipatingInsurers == true);
        
        /// <summary>
        /// Gets configuring licensing bodies enabled
        /// </summary>   
        public static bool ConfigureLicensingBodiesEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || eClaimsUserRole?.ConfigureLicensingBodies == true);     

        /// <summary>
        /// Gets configuring provider types enabled
        /// </summary>    
        public static bool ConfigureProviderTypesEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || eClaimsUserRole?.ConfigureProviderTypes == true);
        
        /// <summary>
        /// Gets configuring service codes enabled
        /// </summary>   
        public static bool ConfigureServiceCodesEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || eClaimsUserRole?.ConfigureServiceCodes == true);

        /// <summary>
        /// Gets edit memo enabled
        /// </summary>   
        public static bool EditMemoEnabled => !Client.Base.Resources.CommonData.IsExpired && (IsSa || eClaimsUserRole?.EditMemo == true);

        /// <summary>
        /// Gets configuring settings enabled
        /// </summary>   
        public static bool ConfigureSettingsEnabled => !Client.Base.Resources.CommonData.IsExpired &&
                                                       (eClaimsUserRole.ConfigureProviders ||
                                                        eClaimsUserRole.ManageUsers ||
                                                        eClaimsUserRole.ConfigureParticipatingInsurers ||
                                                        eClaimsUserRole.ConfigureLicensingBodies ||
                                                        eClaimsUserRole.ConfigureProviderTypes ||
                                                        eClaimsUserRole.ConfigureServiceCodes);

        /// <summary>
        /// Last payment distribution is auto
        /// </summary>
        public static bool IsAutoPaymentDistribution
        {
            // Reports whether the newest eClaims payment distribution log that is not an insurer
            // distribution was automatic. With no such log it reports false.
            get
            {
                // The context is disposed before the getter returns, so the query and the Find
                // must both finish inside this block.
                using (var context = new UniversalCPRContext())
                {
                    // The query is deferred, so Any and Max below each run their own database
                    // query against the same filter.
                    var paymentDistribution =
                        context.PaymentDistributionLogs.Where(item => item.ModuleName == "eClaims" && !item.IsInsurerPaymentDistribution);

                    // Max on an empty sequence of non-nullable ids would throw, so the empty case
                    // has to return early.
                    if (!paymentDistribution.Any())
                    {
                        return false;
                    }

                    // The highest Id counts as the latest log. For example, matching logs with ids
                    // 3, 7 and 12 load row 12, and its flag is the result.
                    var lastLog = context.PaymentDistributionLogs.Find(paymentDistribution.Max(lastItem => lastItem.Id));

                    return lastLog.IsAutoPaymentDistribution;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates document id by type and id
        /// </summary>
        /// <param name="type">document type</param>
        /// <param name="id">document id</param>
        public static string CreateDocumentId(string type, string id)
        {
            // The format of the combined id is set entirely by the base class.
            return Client.Base.Resources.CommonData.CreateDocumentId(type, id);
        }

        /// <summary>
        /// Shows error message
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="caption">caption</param>
        public static void ErrorMessage(string message, string caption = "Error")
        {
            // The default caption "Error" applies only to this overload. The exception overloads
            // leave the caption to the base class.
            Client.Base.Resources.CommonData.ErrorMessage(message, caption);
        }

        /// <summary>
        /// Shows error message
        /// </summary>
        /// <param name="ex">exception</param>
        /// <param name="deep">deep</param>
        public static void ErrorMessage(System.Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, deep);
        }
        
        /// <summary>
        /// Shows error message
        /// </summary>
        /// <param name="ex">exception</param>
        /// <param name="caption">caption</param>
        /// <param name="deep">deep</param>
        public static void ErrorMessage(System.Exception ex, string caption, int deep = 0)
        {
            Client.Base.Resources.CommonData.ErrorMessage(ex, caption,deep);
        }

        /// <summary>
        /// Shows warning message
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="caption">caption</param>
        public static void WarningMessage(string message, string caption = "Warning")
        {
            Client.Base.Resources.CommonData.WarningMessage(message, caption);
        }

        /// <summary>
        /// Shows warning message
        /// </summary>
        /// <param name="ex">exception</param>
        /// <param name="deep">deep</param>
        public static void WarningMessage(System.Exception ex, int deep = 0)
        {
            Client.Base.Resources.CommonData.WarningMessage(ex, deep);
        }
        
        /// <summary>
        /// Shows warning message
        /// </summary>
        /// <param name="ex">exception</param>
        /// <param name="caption">caption</param>
        /// <param name="deep">deep</param>
        public static void WarningMessage(System.Exception ex, string caption, int deep = 0)
        {
            Client.Base.Resources.CommonData.WarningMessage(ex, caption,deep);
        }

        /// <summary>
        /// Asks user to confirm action
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="caption">caption</param>
        public static bool Confirm(string message, string caption = "")
        {
            // An empty default caption is passed through unchanged, so the base class decides how
            // a blank title is shown.
            return Client.Base.Resources.CommonData.Confirm(message, caption);
        }

        /// <summary>
        /// Unlike Confirm, this calls CustomMessageBox directly so the two buttons can carry custom
        /// text. The icon is always the question image.
        /// </summary>
        public static bool ConfirmCustom(string message, string caption, string yesText = "Yes", string noText = "No")
        {
            // Only a Yes result counts as confirmation. Any other MessageBoxResult, including
            // closing the box, returns false.
            return CustomMessageBox.ShowYesNo(message, caption, yesText, noText, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes;
        }

        /// <summary>
        /// Shows prompt message
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="caption">caption</param>
        public static void PromptMessage(string message, string caption = "Prompt")
        {
            Client.Base.Resources.CommonData.PromptMessage(message, caption);
        }

        /// <summary>
        /// Each clause ends with CRLF and long clauses are pre-wrapped across several lines, so the
        /// text is shown with these exact line breaks. The private setter means only this class can
        /// replace it.
        /// </summary>
        public static string TermsAndConditionsEnglish { get; private set; } = $"I certify that the information being submitted is true and complete. \r\n" +
                        $"I certify that the total claim amount charged does not exceed the amount charged to a cash paying customer or any other payer.\r\n" +
                        $"I certify that all goods and services being claimed herein have been received by the Plan Member and/or his/her spouse and/or\r\n" +
                        $"dependents, and have not been previously paid for by this or any other plan.\r\n" +
                        $"I certify that the Plan Member and/or his/her spouse and/or dependents has agreed to the collection, use and disclosure of personal\r\n" +
                        $"information for the purposes described in the Authorization and Consent form, and that I am retaining a copy of the signed\r\n" +
                        $"Authorization and Consent form signed by the Plan Member.\r\n" +
                        $"I understand that the Payer makes the final decision on the eligibility of all Claims and that submitting false, inaccurate or medically\r\n" +
                        $"unnecessary claims will result in the immediate suspension and/or permanent termination of the ability to submit claims\r\n" +
                        $"electronically, and may also lead to the requirement to repay the claim and/or submission of complaints to law enforcement, the\r\n" +
                        $"appropriate regulatory college or association, and/or civil action as appropriate.\r\n" +
                        $"I understand that an audit related to this submission may be conducted and the auditor is to be supplied with unrestricted access to\r\n" +
                        $"such things including, but not limited to clinical, billing, patient and business records, as they relate to the submission of this claim.\r\n" +
                        $"If I am asked to participate in a fraud, know someone that I believe is participating in a fraud or believe someone is using my\r\n" +
                        $"identity without my permission, I will contact the police, my regulatory body and/or my professional association.";

        /// <summary>
        /// French counterpart of the English text, with its clauses in the same order and the same
        /// CRLF wrapping, so the two versions can be shown side by side or swapped.
        /// </summary>
        public static string TermsAndConditionsFrench { get; private set; } = $"J’atteste que les renseignements soumis sont complets et exacts.\r\n" +
                        $"J’atteste que le montant total réclamé n’excède pas le montant facturé à un client qui a payé au comptant ou à tout autre type de\r\n" +
                        $"payeur.\r\n" +
                        $"J’atteste que tous les biens et services réclamés ont effectivement été fournis au bénéficiaire du régime/à son conjoint ou à sa\r\n" +
                        $"conjointe et/ou à ses personnes à charge et n’ont pas déjà été remboursés en vertu de ce régime ni de tout autre régime.\r\n" +
                        $"J’atteste que le bénéficiaire du régime, son conjoint ou sa conjointe ainsi que ses personnes à charge ont autorisé la collecte,\r\n" +
                        $"l’utilisation et la divulgation de leurs données personnelles aux fins décrites dans un formulaire d’autorisation et de consentement\r\n" +
                        $"dont je possède une copie signée par le bénéficiaire du régime.\r\n" +
                        $"Je comprends que le payeur décide ultimement de l’admissibilité de toutes les réclamations et que si je soumets des réclamations\r\n" +
                        $"inexactes, fausses ou non nécessaires sur le plan médical, je me verrai immédiatement interdit d’accès au programme de\r\n" +
                        $"réclamations électroniques, de façon temporaire ou permanente, et peut également conduire à l’obligation de rembourser la\r\n" +
                        $"réclamation ainsi qu’à une plainte qui pourrait être déposée à mon encontre, soit à la police, à l’autorité réglementaire ou à\r\n" +
                        $"l’association appropriée ou encore dans le cadre d’un recours en justice civile.\r\n" +
                        $"Je comprends que je pourrai faire l’objet d’une vérification relativement aux présentes et que je devrai alors fournir au vérificateur\r\n" +
                        $"libre accès à tout le matériel lié aux réclamations, soit, sans toutefois s’y limiter, les dossiers cliniques, les registres de facturation,\r\n" +
                        $"les dossiers des patients et les documents professionnels.\r\n" +
                        $"Si on me demande de participer à une fraude, que je connaissais quelqu'un qui, selon moi, participe à une fraude ou croit que\r\n" +
                        $"quelqu'un utilise mon identité sans ma permission, je communiquerai avec la police, mon organisme de réglementation et/ou mon\r\n" +
                        $"association professionnelle.";

        #endregion
    }
}
