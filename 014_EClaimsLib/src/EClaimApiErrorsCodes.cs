/*
 * Maps each negative result code of the claims API to its English message text, and exposes the
 * same codes as named integer constants. IsKnownCode tests whether a code is in the table, and
 * GetDescription returns its text by direct lookup. A caller should therefore test first, because
 * GetDescription throws KeyNotFoundException for an absent code. Many texts end in a space, a
 * colon or "error=" so that the caller can append a detail after them, such as a file or section
 * name.
 */
namespace EClaimsLib
{
    /// <summary>
    /// The attribute marks the type as serializable, but every member is static or const, so an
    /// instance carries no data.
    /// </summary>
    [System.Serializable()]
    internal class EClaimApiErrorsCodes
    {
        /// <summary>
        /// Keys are 0 and -2 through -63, and -1 is not in the table. Each key matches one of the
        /// constants below, and the text lives only here, so a new code needs both an entry here
        /// and a constant. For example, -13 yields "Failed to open API config file " and the caller
        /// appends the file name after the trailing space.
        /// </summary>
        private static readonly System.Collections.Generic.IDictionary<int, string> Codes = new System.Collections.Generic.Dictionary<int, string>()
        {
            {0,"OK"},
            {-2,"Failed to find in the domain file a message named "},
            {-3,"Failed to load territory configuration file "},
            {-4,"Failed to load domain configuration file "},
            {-5,"Failed to load template file "},
            {-6,"Failed to load mapping file "},
            {-7,"Failed to load the XML response string."},
            {-8,"Failed to save the XML response string to the file."},
            {-9,"Failed to find in the domain.cfg file the definition for interactionId "},
            {-10,"Failed to find LOCATION for  "},
            {-11,"Failed to find ACTION for  "},
            {-12,"Failed to find OPERATION for  "},
            {-13,"Failed to open API config file "},
            {-14,"Failed to find in the template a variable named "},
            {-15,"Server name (exp: 'TELUS') must be set before calling this function."},
            {-16,"SOAP error:"},
            {-17,"Send failed: "},
            {-18,"Failed to find in territory.cfg definition of the server named "},
            {-19,"Credentials must be set before calling this function."},
            {-20,"Failed to find in the template a section named: "},
            {-21,"Section you are trying to add is defined as read only in mapping file: "},
            {-22,"Failed to find interactionId in the given response message."},
            {-23,"Failed to find attribute XPATH for section/value "},
            {-24,"Failed to find attribute WRITE for section "},
            {-25,"Wrong parameter value passed to function."},
            {-26,"Failed validation rule for section "},
            {-27,"Failed validation rule for value "},
            {-28,"The business validation (as defined in the mapping file) of xml message failed."},
            {-29,"Internal error (see details in the log file). Please retry and if the error persists contact customer support."},
            {-30,"Unknown type used for quantity."},
            {-31,"Unknown type used for time."},
            {-32,"Quantity type was already set."},
            {-33,"Timing type was already set."},
            {-34,"Failed to instantiate the messaging COM object."},
            {-35,"Failed to instantiate the queuing COM object."},
            {-36,"Failed to instantiate the security COM object."},
            {-37,"Failed to instantiate the password mgmt COM object."},
            {-38,"Failed to instantiate the transmitter COM object."},
            {-39,"Failed to instantiate the logger COM object."},
            {-40,"Failed to instantiate the polling COM object."},
            {-41,"Failed to initialize the Polling component."},
            {-42,"Failed to initialize the Queuing component."},
            {-43,"Polling was no enabled."},
            {-44,"Queuing was no enabled."},
            {-45,"Failed to generate a unique file name for queuing."},
            {-46,"Failed to save message to queue: error="},
            {-47,"Failed to open the queue manager file."},
            {-48,"Failed to create user data folder: error="},
            {-49,"Failed to read queued message: error="},
            {-50,"Failed to initialize the Transmitter component."},
            {-51,"User name may not be empty."},
            {-52,"Password may not be empty."},
            {-53,"EHR role may not be null."},
            {-54,"Failed to set namespace xmlns urn:hl7-org:v3 at the document root level."},
            {-55,"Failed to clean up nullFlavor attributes."},
            {-56,"Bad XPATH for section "},
            {-57,"Bad definition for server URL: "},
            {-58,"Server URL must start with https://, but it is "},
            {-59,"Failed to find definition of variable named "},
            {-60,"Name of the section or value cannot be empty."},
            {-61,"Argument cannot be empty."},
            {-62,"Language must be either [fr] or [en]."},
            {-63,"Failed to find the definition for section named "}
        };

        /// <summary>
        /// Returns true only for keys in the table, so it is false for -1, for any positive value,
        /// and for EClaimClientIsOk (15).
        /// </summary>
        public static bool IsKnownCode(int errorCode)
        {
            return Codes.ContainsKey(errorCode);
        }

        /// <summary>
        /// Indexes the dictionary without TryGetValue, so an unknown code raises
        /// KeyNotFoundException instead of returning null or empty text; call IsKnownCode first
        /// when the code comes from outside. The returned text is the fixed prefix only, with no
        /// detail appended.
        /// </summary>
        public static string GetDescription(int errorCode)
        {            
            return Codes[errorCode];
        }

        /// <summary>
        /// This positive value is outside the error table, so GetDescription(15) throws and
        /// IsKnownCode(15) is false.
        /// </summary>
        public const int EClaimClientIsOk = 15;

        /// <summary>
        /// The constants from here down repeat the table keys one for one; changing a value here
        /// without changing the table makes IsKnownCode false for that constant.
        /// </summary>
        public const int SUCCESS = 0;
        public const int MSG_NAME_NOT_FOUND = -2;
        public const int LOAD_TERRITORY_CFG = -3;
        public const int LOAD_DOMAIN_CFG = -4;
        public const int LOAD_TEMPLATE = -5;
        public const int LOAD_MAPPING = -6;
        public const int LOAD_RESPONSE = -7;
        public const int SAVE_RESPONSE = -8;
        public const int MSG_TYPE_NOT_FOUND = -9;
        public const int LOCATION_NOT_FOUND = -10;
        public const int ACTION_NOT_FOUND = -11;
        public const int OPERATION_NOT_FOUND = -12;
        public const int LOAD_API_CONFIG = -13;
        public const int VAR_NOT_FOUND = -14;
        public const int SET_SERVER = -15;
        /// <summary>
        /// The SOAP (-16) and SEND (-17) texts end in a colon, which leaves room for the fault or
        /// send detail.
        /// </summary>
        public const int SOAP = -16;
        public const int SEND = -17;
        public const int SERVER_NAME = -18;
        public const int CREDENTIALS = -19;
        public const int SECT_NOT_FOUND = -20;
        public const int SECT_READ_ONLY = -21;
        public const int INTERACTIONID = -22;
        public const int XPATH_MISSING = -23;
        public const int WRITE_MISSING = -24;
        public const int BAD_PARAM = -25;
        public const int RULE_SECTION = -26;
        public const int RULE_VALUE = -27;
        public const int VALIDATION = -28;
        public const int GENERAL = -29;
        public const int QTY_UNKNOWN_TYPE = -30;
        public const int TIME_UNKNOWN_TYPE = -31;
        public const int QTY_TYPE_SET = -32;
        public const int TIME_TYPE_SET = -33;
        public const int CREATE_MESSAGING = -34;
        public const int CREATE_QUEUING = -35;
        public const int CREATE_SECURITY = -36;
        public const int CREATE_PSWDMGMT = -37;
        public const int CREATE_TRANSMITTER = -38;
        public const int CREATE_LOGGER = -39;
        public const int CREATE_POLLING = -40;
        public const int INIT_POLLING = -41;
        public const int INIT_QUEUING = -42;
        public const int POLLING_DISABLED = -43;
        public const int QUEUING_DISABLED = -44;
        public const int QUEUE_GEN_FILE = -45;
        /// <summary>
        /// The QUEUING (-46), FOLDER (-48) and QUEUING_READ (-49) texts end in "error=", so they
        /// are built to take an error value appended after them.
        /// </summary>
        public const int QUEUING = -46;
        public const int QUEUE_OPEN_FILE = -47;
        public const int FOLDER = -48;
        public const int QUEUING_READ = -49;
        public const int INIT_TRANSMITTER = -50;
        public const int USER_NAME = -51;
        public const int PASSWORD = -52;
        public const int ROLE = -53;
        public const int NAMESPACE = -54;
        public const int NULL_FLAVOR = -55;
        public const int SECTION_XPATH = -56;
        public const int INCORRECT_URI = -57;
        public const int NOT_HTTPS = -58;
        public const int VAR_DEF_NOT_FOUND = -59;
        public const int VAR_EMPTY = -60;
        /// <summary>
        /// ARG_EMPTY (-61) covers any empty argument, while VAR_EMPTY (-60) covers an empty section
        /// or value name.
        /// </summary>
        public const int ARG_EMPTY = -61;
        public const int LANG = -62;
        public const int SECT_NOT_DEFINED = -63;
    }
}
