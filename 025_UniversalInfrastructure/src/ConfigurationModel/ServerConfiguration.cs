/*
 * Exposes the server's settings as read-only typed properties on a ConfigurationBase subclass.
 * Each scalar setting is a getter that calls the base's GetPropertyValue<T> with a lambda naming
 * the property itself, and carries a [ConfigurationProperty] marker and a [DefaultValue] whose
 * type matches the getter's. Two array properties read named sections through
 * GetConfigurationSection instead: one rebuilds its array on every read, the other caches it.
 * Constructing an instance publishes it through the static CurrConfig field, which stays null
 * until the first construction.
 */
using System.Xml.Serialization;
using System.Linq;
using System.ComponentModel;
using UniversalInfrastructure.ConfigurationManagment;

namespace UniversalInfrastructure.ConfigurationModel
{
	/// <summary>
	/// No property here has a setter, so values can change only through the base class or the
	/// configuration source behind it.
	/// </summary>
	public class ServerConfiguration : ConfigurationBase
    {
        /// <summary>
        /// The assembly goes to the base unchanged; this class does nothing with it besides
        /// publishing the new instance.
        /// </summary>
        public ServerConfiguration(System.Reflection.Assembly assembly): base( assembly )
        {
            // Each construction overwrites CurrConfig, so after several constructions it refers to
            // the last one built, and earlier instances are no longer reachable through it.
            CurrConfig = this;
        }

        /// <summary>
        /// Rebuilt on every read with no caching, unlike Processes below, so each access makes a
        /// new GetConfigurationSection call and returns a new array.
        /// </summary>
        public Assembly[] Assemblies
        {
            get
            {
                // The as-cast yields null both when the section is absent and when it is of
                // another type, and the next line treats those two cases the same.
                var assemblies = GetConfigurationSection("AssemblySettings") as AssemblySection;

                // OfType<Assembly>() drops elements that are not Assembly, and the ?? fallback
                // means callers get an empty array rather than null. For example, a missing
                // AssemblySettings section gives a zero-length array that can be looped over
                // safely.
                return assemblies?.Assemblies.OfType<Assembly>().ToArray() ?? new Assembly[0];
            }
        }

        /// <summary>
        /// Cache for Processes; it stays null until the first read fills it.
        /// </summary>
        private Process[] _processes;
        public Process[] Processes
        {
            get
            {
                // Only the first read looks up the section; the array it builds, even an empty
                // one, is kept and returned from then on, so changes to ProcessSettings after that
                // read are not seen through this property.
                if (_processes == null)
                {
                    var processes = GetConfigurationSection("ProcessSettings") as ProcessSection;

                    // Missing or wrongly typed sections give an empty array, which is cached like
                    // any other result, so a missing section is never looked up again.
                    _processes = processes?.Processes.OfType<Process>().ToArray() ?? new Process[0];
                }
                return _processes;
            }
        }

        /// <summary>
        /// Public and writable, so code outside the constructor can also replace or clear it.
        /// </summary>
        public static ServerConfiguration CurrConfig;

        [ConfigurationProperty]
        [DefaultValue(false)]
        public bool ISTEST
        {
            // Every scalar getter follows this form: the type argument has to match the property's
            // own type and the [DefaultValue] above it, and the lambda must name the same property
            // it sits in. A copied getter that still names another property would quietly return
            // that property's value.
            get { return GetPropertyValue<bool>(() => ISTEST); }
        }

        [ConfigurationProperty]
        [DefaultValue(5000)]
        public int CheckInterval
        {
            get { return GetPropertyValue<int>(() => CheckInterval); }
        }

        [ConfigurationProperty]
        [DefaultValue(20000)]
        public int CheckIntervalDeviation
        {
            get { return GetPropertyValue<int>(() => CheckIntervalDeviation); }
        }

        /// <summary>
        /// The default is a fixed absolute folder path, so a machine that installs elsewhere needs
        /// this set explicitly.
        /// </summary>
        [ConfigurationProperty]
        [DefaultValue(@"C:\Program Files\Pelterel\Universal CPR\UniversalService\ErrorLog\")]
        public string ErrorLogPath
        {
            get { return GetPropertyValue<string>(() => ErrorLogPath); }
        }

        [ConfigurationProperty]
        [DefaultValue(31)]
        public int ErrorLifetime
        {
            get { return GetPropertyValue<int>(() => ErrorLifetime); }
        }

        [ConfigurationProperty]
        [DefaultValue(100)]
        public int MaxNumErrorFiles
        {
            get { return GetPropertyValue<int>(() => MaxNumErrorFiles); }
        }

        /// <summary>
        /// String defaults are not consistent in this class: some are the empty string, as here,
        /// and others are null, so code that tests whether a setting is unset has to allow for
        /// both.
        /// </summary>
        [ConfigurationProperty]
        [DefaultValue("")]
        public string FileTransferRootPath
        {
            get { return GetPropertyValue<string>(() => FileTransferRootPath); }
        }

        [ConfigurationProperty]
        [DefaultValue(@"FileTransfer")]
        public string FileTransport
        {
            // The default is a bare name, not a path, unlike FileTransferRootPath just above.
            get { return GetPropertyValue<string>(() => FileTransport); }
        }

        [ConfigurationProperty]
        [DefaultValue(835)]
        public int TcpFileTransferPort
        {
            get { return GetPropertyValue<int>(() => TcpFileTransferPort); }
        }

        [ConfigurationProperty]
        [DefaultValue(10000)]
        public int ContainerUnitLifetime
        {
            get { return GetPropertyValue<int>(() => ContainerUnitLifetime); }
        }

        [ConfigurationProperty]
        [DefaultValue(1000)]
        public int ContainerManagerCacheFlushInterval
        {
            get { return GetPropertyValue<int>(() => ContainerManagerCacheFlushInterval); }
        }

        [ConfigurationProperty]
        [DefaultValue("203.0.113.10")]
        public string OnlineBookingAddress
        {
            get { return GetPropertyValue<string>(() => OnlineBookingAddress); }
        }

        [ConfigurationProperty]
        [DefaultValue(48680)]
        public int OnlineBookingPort
        {
            get { return GetPropertyValue<int>(() => OnlineBookingPort); }
        }

        [ConfigurationProperty]
        [DefaultValue(0)]
        public int OnlineBookingTestPort
        {
            // A default of zero here, and for OnlineBookingRequestTimeout below, is a plain
            // integer; this class gives zero no special meaning, so how it is treated depends on
            // the reader.
            get { return GetPropertyValue<int>(() => OnlineBookingTestPort); }
        }

        [ConfigurationProperty]
        [DefaultValue(120000)]
        public int OnlineBookingMaxInactivityTime
        {
            get { return GetPropertyValue<int>(() => OnlineBookingMaxInactivityTime); }
        }

		[ConfigurationProperty]
		[DefaultValue(400)]
		public int OnlineBookingRequestInterval
		{
			get { return GetPropertyValue<int>(() => OnlineBookingRequestInterval); }
		}

		[ConfigurationProperty]
		[DefaultValue(120000)]
		public int OnlineBookingDelayAfterError
		{
			get { return GetPropertyValue<int>(() => OnlineBookingDelayAfterError); }
		}

		[ConfigurationProperty]
		[DefaultValue(0)]
		public int OnlineBookingRequestTimeout
		{
			get { return GetPropertyValue<int>(() => OnlineBookingRequestTimeout); }
		}

		[ConfigurationProperty]
		[DefaultValue(null)]
		public string OnlineBookingExecutionStrategy
		{
			// Null by default, like the server name below, so readers of these two get null unless
			// they are configured.
			get { return GetPropertyValue<string>(() => OnlineBookingExecutionStrategy); }
		}

		[ConfigurationProperty]
		[DefaultValue(null)]
		public string OnlineBookingPelterelServerName
		{
			get { return GetPropertyValue<string>(() => OnlineBookingPelterelServerName); }
		}

        [ConfigurationProperty]
        [DefaultValue(null)]
        public string TelusApiConfigPath
        {
            get { return GetPropertyValue<string>(() => TelusApiConfigPath); }
        }

        /// <summary>
        /// The installed release's Install.xml that the update process reports; null reads the install folder's.
        /// </summary>
        [ConfigurationProperty]
        [DefaultValue(null)]
        public string ReleaseFilePath
        {
            get { return GetPropertyValue<string>(() => ReleaseFilePath); }
        }

		[ConfigurationProperty]
		[DefaultValue("2.16.840.1.113883.3.368.10.1.1")]
		public string RECEIVER_APPLICATION_IDENTIFIER_ROOT
		{
			// This group of upper-case settings holds fixed identifier and address strings used as
			// defaults. They are read exactly as stored, and nothing here checks or reformats
			// them.
			get { return GetPropertyValue<string>(() => RECEIVER_APPLICATION_IDENTIFIER_ROOT); }
		}

		[ConfigurationProperty]
		[DefaultValue("switch")]
		public string RECEIVER_APPLICATION_IDENTIFIER_EXT
		{
			get { return GetPropertyValue<string>(() => RECEIVER_APPLICATION_IDENTIFIER_EXT); }
		}

		[ConfigurationProperty]
		[DefaultValue("2.16.840.1.113883.3.6081")]
		public string SENDING_APPLICATION_IDENTIFIER_ROOT
		{
			get { return GetPropertyValue<string>(() => SENDING_APPLICATION_IDENTIFIER_ROOT); }
		}

		[ConfigurationProperty]
		[DefaultValue(@"/P/V3_20090316L/XML/FICR_AR060004CA")]
		public string SENDING_NETWORK_ADDRESS_VALUE__Suffix
		{
			get { return GetPropertyValue<string>(() => SENDING_NETWORK_ADDRESS_VALUE__Suffix); }
		}

		[ConfigurationProperty]
		[DefaultValue("http://172.31.9.216:443/P/V3_20090316L/XML/FICR_AR062004CA")]
		public string RECEIVER_NETWORK_ADDRESS_VALUE
		{
			// Has the same default as RECEIVER_NETWORK_ADDRESS_VALUE__Nullify below, so the two
			// differ only when one of them is set separately.
			get { return GetPropertyValue<string>(() => RECEIVER_NETWORK_ADDRESS_VALUE); }
		}

		[ConfigurationProperty]
		[DefaultValue("http://172.31.9.216:443/P/V3_20090316L/XML/FICR_AR062004CA")]
		public string RECEIVER_NETWORK_ADDRESS_VALUE__Nullify
		{
			get { return GetPropertyValue<string>(() => RECEIVER_NETWORK_ADDRESS_VALUE__Nullify); }
		}

		[ConfigurationProperty]
		[DefaultValue("2.16.840.1.113883.3.368.10.2.6")]
		public string SENDING_SOFTWARE_VERSION_NUMBER_CONTENT
		{
			get { return GetPropertyValue<string>(() => SENDING_SOFTWARE_VERSION_NUMBER_CONTENT); }
		}

		[ConfigurationProperty]
		[DefaultValue("UniversalOffice")]
		public string SENDING_APPLICATION_SOFTWARE_NAME_CONTENT
		{
			get { return GetPropertyValue<string>(() => SENDING_APPLICATION_SOFTWARE_NAME_CONTENT); }
		}


		[ConfigurationProperty]
		[DefaultValue("2.16.840.1.113883.3.368.10.1.6")]
		public string NOT_REGISTERED_INSURANCE_OID
		{
			get { return GetPropertyValue<string>(() => NOT_REGISTERED_INSURANCE_OID); }
		}
		[ConfigurationProperty]
		[DefaultValue("990002")]
		public string NOT_REGISTERED_INSURANCE_INSURER_ID
		{
			// A string, not an int, even though the default contains only digits, so any leading
			// zeros in a configured value are kept as typed.
			get { return GetPropertyValue<string>(() => NOT_REGISTERED_INSURANCE_INSURER_ID); }
		}

		[ConfigurationProperty]
		[DefaultValue(30000)]
		public int MAXLOGITEMS
		{
			get { return GetPropertyValue<int>(() => MAXLOGITEMS); }
		}

		[ConfigurationProperty]
		[DefaultValue("ON")]
		public string AUDITLOGGING
		{
			// The switch is a free-form string rather than a bool, so values are compared as text
			// and nothing here limits them to a fixed set.
			get { return GetPropertyValue<string>(() => AUDITLOGGING); }
		}

		[ConfigurationProperty]
		[DefaultValue(null)]
		public string ChiroPhysioRequestPath
		{
			get { return GetPropertyValue<string>(() => ChiroPhysioRequestPath); }
		}

		[ConfigurationProperty]
		[DefaultValue(null)]
		public string ChiroPhysioReponsePath
		{
			get { return GetPropertyValue<string>(() => ChiroPhysioReponsePath); }
		}

        [ConfigurationProperty]
        [DefaultValue(null)]
        public string PredeterminationChiroPhysioRequestPath
        {
            get { return GetPropertyValue<string>(() => PredeterminationChiroPhysioRequestPath); }
        }

        [ConfigurationProperty]
        [DefaultValue(null)]
        public string PredeterminationChiroPhysioReponsePath
        {
            get { return GetPropertyValue<string>(() => PredeterminationChiroPhysioReponsePath); }
        }

		[ConfigurationProperty]
		[DefaultValue(null)]
		public string NullifyChiroPhysioRequestPath
		{
			get { return GetPropertyValue<string>(() => NullifyChiroPhysioRequestPath); }
		}

		[ConfigurationProperty]
		[DefaultValue(null)]
		public string NullifyChiroPhysioReponsePath
		{
			get { return GetPropertyValue<string>(() => NullifyChiroPhysioReponsePath); }
		}

		[ConfigurationProperty]
		[DefaultValue(20000)]
		public int SubmissionDely
		{
			// An integer with no unit in its name, like the other interval and delay settings;
			// this class does not convert or range-check any of them.
			get { return GetPropertyValue<int>(() => SubmissionDely); }
		}

		//----------------------WSIB----------------------------
		[ConfigurationProperty]
		[DefaultValue("")]
		public string WsibRequestPath
		{
		    // The path settings in this group default to the empty string rather than null.
		    get { return GetPropertyValue<string>(() => WsibRequestPath); }
		}

		[ConfigurationProperty]
		[DefaultValue("")]
		public string WsibAcknowledgementReponsePath
		{
		    get { return GetPropertyValue<string>(() => WsibAcknowledgementReponsePath); }
		}

		[ConfigurationProperty]
		[DefaultValue("")]
		public string WsibAdjudicationReponsePath
		{
		    get { return GetPropertyValue<string>(() => WsibAdjudicationReponsePath); }
		}

		[ConfigurationProperty]
		[DefaultValue("")]
		public string WsibPaymentAdviseReponsePath
		{
		    get { return GetPropertyValue<string>(() => WsibPaymentAdviseReponsePath); }
		}

		[ConfigurationProperty]
		[DefaultValue("")]
		public string WsibVoidRequestPath
		{
		    get { return GetPropertyValue<string>(() => WsibVoidRequestPath); }
		}

		[ConfigurationProperty]
		[DefaultValue("")]
		public string WsibVoidAcknowledgementReponsePath
		{
		    get { return GetPropertyValue<string>(() => WsibVoidAcknowledgementReponsePath); }
		}

		[ConfigurationProperty]
		[DefaultValue("")]
		public string WsibPollRequestTempReponsePath
		{
			get { return GetPropertyValue<string>(() => WsibPollRequestTempReponsePath); }
		}

        [ConfigurationProperty]
        [DefaultValue("")]
        public string WsibPaymentAdviseReponseWithErrorsPath
        {
            get { return GetPropertyValue<string>(() => WsibPaymentAdviseReponseWithErrorsPath); }
        }

        [ConfigurationProperty]
        [DefaultValue("")]
        public string WsibAdjudicationReponseWithErrorsPath
        {
            get { return GetPropertyValue<string>(() => WsibAdjudicationReponseWithErrorsPath); }
        }

        [ConfigurationProperty]
		[DefaultValue(3)]
		public int PollInterval
		{
		    // Its default of 3 is far smaller than the other interval defaults, so its unit cannot
		    // be assumed to match theirs.
		    get { return GetPropertyValue<int>(() => PollInterval); }
		}

		[ConfigurationProperty]
		[DefaultValue("6:00 PM")]
		public string RestoreWsibInboxDocumentsTime 
		{ 
		    // Held as a clock-time string, not a TimeSpan or DateTime, so parsing it and the
		    // format that parsing accepts are left to whatever reads it.
		    get { return GetPropertyValue<string>(() => RestoreWsibInboxDocumentsTime); }
		}

		[ConfigurationProperty]
		[DefaultValue(5000)]
		public int TestProcessCheckpointTimerCount
		{
			get { return GetPropertyValue<int>(() => TestProcessCheckpointTimerCount); }
		}

		[ConfigurationProperty]
		[DefaultValue(10)]
		public int TestProcessExceptionTimerCount
		{
			get { return GetPropertyValue<int>(() => TestProcessExceptionTimerCount); }
		}


        [ConfigurationProperty]
        [DefaultValue(6)]
        public int UpdateHCAIStatusLogDeepInMonth
        {
            // A plain count; any date arithmetic based on it is done by the reader.
            get { return GetPropertyValue<int>(() => UpdateHCAIStatusLogDeepInMonth); }
        }

        [ConfigurationProperty]
        [DefaultValue(20 * 60)]
        public int OhipUserMinUpdateIntervalSeconds
        {
            get { return GetPropertyValue<int>(() => OhipUserMinUpdateIntervalSeconds); }
        }

        [ConfigurationProperty]
        [DefaultValue("UserFiles")]
        public string UserFilesRootDirectory
        {
            get { return GetPropertyValue<string>(() => UserFilesRootDirectory); }
        }

        [ConfigurationProperty]
        [DefaultValue(600)]
        public int SessionTimeoutInSeconds
        { 
            get { return GetPropertyValue<int>(() => SessionTimeoutInSeconds); }
        }

	    [ConfigurationProperty]
	    [DefaultValue(999)]
        public int Temporary_MaxNumberOfActiveUsersPermitedByLicense
        {
	        // Returned as configured, with no lower or upper bound applied here.
	        get { return GetPropertyValue<int>(() => Temporary_MaxNumberOfActiveUsersPermitedByLicense);}
        }

	    [ConfigurationProperty]
	    [DefaultValue(true)]
        public bool EnableOHIPDex
        {
	        // Both this flag and EnableWSIBDex below default to true, so these features are on
	        // unless configured off.
	        get { return GetPropertyValue<bool>(() => EnableOHIPDex);}
        }

	    [ConfigurationProperty]
	    [DefaultValue(true)]
        public bool EnableWSIBDex
        {
	        get { return GetPropertyValue<bool>(()=> EnableWSIBDex); }
        }

	    [ConfigurationProperty]
	    [DefaultValue(10000)]
        public int AuditTrailSizeAtStartup
        {
	        get { return GetPropertyValue<int>(() => AuditTrailSizeAtStartup); }
        }

        [ConfigurationProperty]
	    [DefaultValue(@"C:\Program Files\Pelterel\Universal CPR\Ohip\Data")]
        public string DataFolderPath
        {
	        get { return GetPropertyValue<string>(() => DataFolderPath); }
        }

        /// <summary>
        /// Declared with ConfigurationProperty(true), as are BackupEmailUsername and
        /// BackupEmailPassword below, while the other settings use the parameterless form. Whatever
        /// the argument does is handled by the attribute and the base, so keep it on these three
        /// when moving or copying them.
        /// </summary>
        [ConfigurationProperty(true)]
        [DefaultValue("")]
        public string PostMarkAccountToken
        {
            get { return GetPropertyValue<string>(() => PostMarkAccountToken); }
        }

        /// <summary>
        /// The MailChimp API root ({0} takes the key's data centre) and the PostMark API URL; empty keeps the services' own.
        /// </summary>
        [ConfigurationProperty]
        [DefaultValue("")]
        public string MailChimpServerUrl
        {
            get { return GetPropertyValue<string>(() => MailChimpServerUrl); }
        }

        [ConfigurationProperty]
        [DefaultValue("")]
        public string PostMarkApiUrl
        {
            // The empty-string default is the value that the summary on MailChimpServerUrl says
            // keeps the service's own URL.
            get { return GetPropertyValue<string>(() => PostMarkApiUrl); }
        }

        [ConfigurationProperty]
        [DefaultValue("")]
        public string BackupEmailHost
        {
            // The host, username and password all default to empty, so the backup mail settings
            // need explicit values, while the port and SSL flag have usable defaults.
            get { return GetPropertyValue<string>(() => BackupEmailHost); }
        }

        [ConfigurationProperty(true)]
        [DefaultValue("")]
        public string BackupEmailUsername
        {
            get { return GetPropertyValue<string>(() => BackupEmailUsername); }
        }

        [ConfigurationProperty(true)]
        [DefaultValue("")]
        public string BackupEmailPassword
        {
            get { return GetPropertyValue<string>(() => BackupEmailPassword); }
        }

        [ConfigurationProperty]
        [DefaultValue(587)]
        public int BackupEmailPort
        {
            get { return GetPropertyValue<int>(() => BackupEmailPort); }
        }

        [ConfigurationProperty]
        [DefaultValue(true)]
        public bool BackupEmailSsl
        {
            // Defaults to true alongside port 587; a configuration that changes one of these two
            // should be checked against the other.
            get { return GetPropertyValue<bool>(() => BackupEmailSsl); }
        }
    }
}
