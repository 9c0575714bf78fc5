/*
 * Holds the flat set of string values for one outgoing claim message, one property per message
 * element, with fixed codes, defaults read from ServerConfiguration.CurrConfig, and
 * caller-supplied values living side by side. Property names follow a convention: the part before
 * the first "__" is the element name, and anything after it marks a variant (such as __Referrer or
 * __SecondInsurance) or a section marker. SetValue and AddValue use that convention to ask the
 * _Api for the element and write the answer into the named property by reflection, scalar or
 * per-line-item dictionary respectively. Every property initializer, including the configuration
 * reads and a DNS lookup, runs on construction before the constructor stamps the message
 * timestamp.
 */
using static eClaimsAPI.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UniversalInfrastructure.ConfigurationModel;

namespace EClaimsLib.Model
{
    
    /// <summary>
    /// Contains one Message that can be dispatched (converted into a valid dispatchable message)
    /// </summary>
    [Serializable]
    public class DispatchData
    {

        #region formats //-------------------------------------------------------------------------------------------------------------------
        
        /// <summary>
        /// Full timestamp pattern consumed by FormatDateTime: 14 digits of date and time, a literal
        /// dot, four fractional-second digits, then the UTC offset. The offset comes out of zzz as,
        /// for example, "-05:00", and FormatDateTime strips the colon so it ends as "-0500".
        /// </summary>
        public const string DateTimeFormat = "yyyyMMddHHmmss.ffffzzz";
        /// <summary>
        /// Same as DateTimeFormat without the fractional seconds; FormatDateTimeShort strips the
        /// colon in the offset the same way.
        /// </summary>
        public const string DateTimeFormatShort = "yyyyMMddHHmmsszzz";
        /// <summary>
        /// Date-only pattern with no offset, so it contains no colon to strip.
        /// </summary>
        public const string DateFormat = "yyyyMMdd";
        
        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region hasSection convention //-----------------------------------------------------------------------------------------------------
        
        /// <summary>
        /// Members whose names end in this suffix hold their own name with the suffix removed; for
        /// example PATIENT__Section holds "PATIENT". Each such initializer repeats the literal
        /// "__Section" inside Replace rather than reading this constant, so the two have to stay
        /// identical.
        /// </summary>
        public const string SectionSuffix = "__Section";

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region CANO Properties //-----------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Plain settable string with no default, so it stays null until a caller assigns it.
        /// </summary>
        public string CANO { set; get; }
        
        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region Run Flag Properties //-------------------------------------------------------------------------------------------------------

        public bool IsRecordLog { set; get; }

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region Security Properties //-------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The three provider credential properties have no initializer and are never assigned
        /// inside this class, so they are null until the caller fills them.
        /// </summary>
        public string ProviderUserName { set; get; }

        public string ProviderPassword { set; get; }

        public string ProviderLicense { set; get; }

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region TOTAL_BILLED_AMOUNT_VALUE and MESSAGE_IDENTIFIER_ROOT used in two places //-------------------------------------------------

        /// <summary>
        /// Also read back through INVOICE_SUBTOTAL_VALUE, so whatever is stored here is emitted for
        /// both the total and the invoice subtotal.
        /// </summary>
        public string TOTAL_BILLED_AMOUNT_VALUE { set; get; }

        public string MESSAGE_IDENTIFIER_ROOT { get; set; }
        
        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:INTERACTION { protected set; get; } //-------------------------------------------------------------------------

        /// <summary>
        /// Assigned only in the constructor, through FormatDateTime on the local clock; the
        /// protected setter lets a subclass restamp it.
        /// </summary>
        public string MESSAGE_TIMESTAMP_VALUE { protected set; get; }
        /// <summary>
        /// Fixed dotted identifier used as a default; the protected setter means only a derived
        /// class can replace it.
        /// </summary>
        public string INTERACTION_TYPE_ROOT { protected set; get; } = "2.16.840.1.113883.1.6";
        /// <summary>
        /// No default and a protected setter, so it stays null unless a derived class assigns it.
        /// </summary>
        public string INTERACTION_TYPE_EXT { protected set; get; }
        /// <summary>
        /// Same rule as INTERACTION_TYPE_EXT: null until a derived class sets it.
        /// </summary>
        public string RECEIVER_NETWORK_ADDRESS_VALUE { protected set; get; }

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:SENDING_APPLICATION { private set; get; } ---------------------------------------- 

        public string SENDING_APPLICATION_IDENTIFIER_ROOT { set; get; }

        public string SENDING_APPLICATION_IDENTIFIER_EXT { set; get; }

        public string SENDING_APPLICATION_SOFTWARE_NAME { private set; get; }

        #endregion -----------------------------------------------------------

        #region SDTC:ACKNOWLEDGEMENT { protected set; get; } //-------------------------------------------------------------------------

        public string ACKNOWLEDGMENT_CODE_VALUE { set; get; }
        public string ACKNOWLEDGED_MESSAGE_ID_ROOT { set; get; }

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:ROUTING { set; get; } //-------------------------------------------------------------------------

        public string ROUTING_TYPE_CONTENT { set; get; }

        public string ROUTING_NAME_CONTENT { set; get; }

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:EVENT { set; get; } //---------------------------------------------------------------------------

        public string EVENT_IDENTIFIER_ROOT { set; get; }
        public string EVENT_IDENTIFIER_EXT { set; get; }
        /// <summary>
        /// Protected setter with no default: a derived class is expected to supply the event code,
        /// while EVENT_TYPE_CD_SYS below already carries its code system.
        /// </summary>
        public string EVENT_TYPE_CD { protected set; get; }
        public string EVENT_TYPE_CD_SYS { protected set; get; } = "2.16.840.1.113883.1.18";
        public string EVENT_TYPE_ORIG { set; get; }
        public string EVENT_EFFECTIVE_PERIOD_CENTER { set; get; }
        public string EVENT_EFFECTIVE_PERIOD_LOW { set; get; }
        /// <summary>
        /// Defaults to the same "NI" marker that EVENT_EFFECTIVE_PERIOD_HIGH_NULL_FLAVOR holds; a
        /// derived class may replace the value, but the null-flavor companion has a private setter
        /// and stays "NI".
        /// </summary>
        public string EVENT_EFFECTIVE_PERIOD_HIGH { protected set; get; } = "NI";
        public string EVENT_EFFECTIVE_PERIOD_HIGH_NULL_FLAVOR { private set; get; } = "NI";
        public string EVENT_EFFECTIVE_PERIOD_WIDTH { set; get; }
        public string EVENT_EFFECTIVE_PERIOD_WIDTH_UNIT { set; get; }
        /// <summary>
        /// Kept as the text "true" rather than a bool because every emitted element value in this
        /// class is a string.
        /// </summary>
        public string CASCADE_RESPONSIBILITY_INDICATOR { protected set; get; } = "true";
        
        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:CONFORMANCE --------------------------------------------

        /// <summary>
        /// Section-name member: its value is "CONFORMANCE_PROFILE_IDENTIFIERS", its own name minus
        /// the suffix.
        /// </summary>
        public string CONFORMANCE_PROFILE_IDENTIFIERS__Section { private set; get; } = "CONFORMANCE_PROFILE_IDENTIFIERS__Section".Replace("__Section", string.Empty);
        /// <summary>
        /// Root and extension are both protected defaults, so a derived message type can swap the
        /// conformance profile without touching callers.
        /// </summary>
        public string CONFORMANCE_PROFILE_IDENTIFIERS_ROOT { protected set; get; } = "2.16.840.1.113883.3.368.10.1.7";
        public string CONFORMANCE_PROFILE_IDENTIFIERS_EXT { protected set; get; } = "eClaimsPhysioChiro";

        #endregion -----------------------------------------------------------

        #region SDTC:PROCESSING { protected set; get; } ----------------------

        /// <summary>
        /// Defaults to "P"; protected so a derived class can change the processing code.
        /// </summary>
        public string PROCESSING_CODE_VALUE { protected set; get; } = "P";

        #endregion --------------------------------------------

        #region SDTC:ACKNOWLEDGEMENT { protected set; get; } ---------------------------

        /// <summary>
        /// Defaults to "NE"; protected so a derived class can change the requested acknowledgement
        /// type.
        /// </summary>
        public string DESIRED_ACKNOWLEDGMENT_TYPE_VALUE { protected set; get; } = "NE";

        #endregion ----------------------

        #region SDTC:RECEIVER { protected set; get; } ----------------------

        /// <summary>
        /// Read from ServerConfiguration.CurrConfig each time an instance is built, so an existing
        /// instance keeps the values that were current at its construction.
        /// </summary>
        public string RECEIVER_APPLICATION_IDENTIFIER_ROOT { protected set; get; } = ServerConfiguration.CurrConfig.RECEIVER_APPLICATION_IDENTIFIER_ROOT;

        public string RECEIVER_APPLICATION_IDENTIFIER_EXT { protected set; get; } = ServerConfiguration.CurrConfig.RECEIVER_APPLICATION_IDENTIFIER_EXT;

        #endregion ----------------------

        #region SDTC:SENDER ------------------------------------------------

        /// <summary>
        /// Copied from configuration at construction; the private setter means nothing outside this
        /// class can flip it afterwards.
        /// </summary>
        public bool ISTEST { private set; get; } = ServerConfiguration.CurrConfig.ISTEST;
        public string SENDING_NETWORK_ADDRESS_VALUE { private set; get; } = "http://" + GetIpAddress() + ServerConfiguration.CurrConfig.SENDING_NETWORK_ADDRESS_VALUE__Suffix;

        #endregion ----------------------

        #region SDTC:SENDING_SOFTWARE { private set; get; } ------------------------------------------


        /// <summary>
        /// Section name and configured content sit side by side: the __Section value names the
        /// element ("SENDING_APPLICATION_SOFTWARE_NAME") and the _CONTENT value comes from
        /// configuration.
        /// </summary>
        public string SENDING_APPLICATION_SOFTWARE_NAME__Section { private set; get; } = "SENDING_APPLICATION_SOFTWARE_NAME__Section".Replace("__Section", string.Empty);
        public string SENDING_APPLICATION_SOFTWARE_NAME_CONTENT { private set; get; } = ServerConfiguration.CurrConfig.SENDING_APPLICATION_SOFTWARE_NAME_CONTENT;

        public string SENDING_SOFTWARE_VERSION_NUMBER__Section { private set; get; } = "SENDING_SOFTWARE_VERSION_NUMBER__Section".Replace("__Section", string.Empty);
        public string SENDING_SOFTWARE_VERSION_NUMBER_CONTENT {  private set; get; } = ServerConfiguration.CurrConfig.SENDING_SOFTWARE_VERSION_NUMBER_CONTENT;

        #endregion ----------------------

        #region SDTC:ROUTING ----------------------

        /// <summary>
        /// Both routing section names follow the suffix convention; ROUTING_NAME__Section yields
        /// "ROUTING_NAME".
        /// </summary>
        public string ROUTING_INSTRUCTION_LINES__Section { private set; get; } = "ROUTING_INSTRUCTION_LINES__Section".Replace("__Section", string.Empty);
        public string ROUTING_NAME__Section { private set; get; } = "ROUTING_NAME__Section".Replace("__Section", string.Empty);

        #endregion ----------------------

        #region SDTC:EVENT --------------------

        /// <summary>
        /// Yields "EVENT_EFFECTIVE_PERIOD", the section that groups the EVENT_EFFECTIVE_PERIOD_*
        /// values above.
        /// </summary>
        public string EVENT_EFFECTIVE_PERIOD__Section { private set; get; } = "EVENT_EFFECTIVE_PERIOD__Section".Replace("__Section", string.Empty);

        #endregion ----------------------


        #region SDTC:PATIENT -----------

        /// <summary>
        /// Section name "PATIENT", grouping the patient properties that follow.
        /// </summary>
        public string PATIENT__Section { private set; get; } = "PATIENT__Section".Replace("__Section", string.Empty);
        public string PATIENT_NAME_GIVEN_VALUE { set; get; }
        public string PATIENT_NAME_USE { private set; get; } = "L";
        /// <summary>
        /// Declared as a public field rather than a property, so a Type.GetProperty lookup such as
        /// the one in SetValue and AddValue does not find it under this name.
        /// </summary>
        public string PATIENT_NAME_GIVEN__Section = "PATIENT_NAME_GIVEN__Section".Replace("__Section", string.Empty);
        public string PATIENT_NAME_FAMILY { set; get; }
        /// <summary>
        /// NullOrEmpty("") returns null, so the qualifier starts out null rather than empty and
        /// stays that way because its setter is private.
        /// </summary>
        public string PATIENT_NAME_GIVEN_QUALIFIER { private set; get; } = NullOrEmpty("");
        public string PATIENT_NAME_PREFIX { set; get; }
        public string PATIENT_GENDER_CD { set; get; }
        public string PATIENT_GENDER_CD_SYS { private set; get; } = "2.16.840.1.113883.5.1";
        public string PATIENT_BIRTH_DATE_VALUE { set; get; }
        public string PATIENT_IDENTIFIER__Section { private set; get; } = "PATIENT_IDENTIFIER__Section".Replace("__Section", string.Empty);
        public string PATIENT_IDENTIFIER_ROOT { set; get; }
        /// <summary>
        /// Fixed null-flavor marker kept next to PATIENT_IDENTIFIER_ROOT and
        /// PATIENT_IDENTIFIER_EXT, which have no defaults.
        /// </summary>
        public string PATIENT_IDENTIFIER_NULL_FLAVOR { private set; get; } = "NI";
        public string PATIENT_IDENTIFIER_EXT { set; get; }
        /// <summary>
        /// Another section name declared as a public field; its value is
        /// "PATIENT_CONTACT_PHONE_AND_EMAILS".
        /// </summary>
        public string PATIENT_CONTACT_PHONE_AND_EMAILS__Section = "PATIENT_CONTACT_PHONE_AND_EMAILS__Section".Replace("__Section", string.Empty);
        public string PATIENT_CONTACT_PHONE_AND_EMAILS_VALUE { set; get; }
        public string PATIENT_CONTACT_PHONE_AND_EMAILS_USE { set; get; }
        /// <summary>
        /// Fixed "UNK" marker paired with the contact value and use properties, which callers set.
        /// </summary>
        public string PATIENT_CONTACT_PHONE_AND_EMAILS_NULL_FLAVOR { private set; get; } = "UNK";

        #endregion -------------------------

        #region SDTC:PROVIDER { set; get; } //------------------------------------------------------------------------

        /// <summary>
        /// Caller-set provider type; the CHIRO, PHYSIO and MD members below hold the fixed codes it
        /// can be compared with or set to.
        /// </summary>
        public string PROVIDER_TYPE_CD { set; get; }

        /// <summary>
        /// The "__Referrer" part is a variant marker: SetValue(api, "PROVIDER_TYPE_CD__Referrer")
        /// asks the _Api for element "PROVIDER_TYPE_CD" and stores the answer here instead of in
        /// PROVIDER_TYPE_CD. The same pattern holds for every __Referrer property below.
        /// </summary>
        public string PROVIDER_TYPE_CD__Referrer { set; get; }
        /// <summary>
        /// SetValue on this name also looks up element "PROVIDER_TYPE_CD"; only the property
        /// written differs.
        /// </summary>
        public string PROVIDER_TYPE_CD__LicensingBodyOid { set; get; }
        /// <summary>
        /// The three provider-type codes have private setters, so they are fixed per instance.
        /// </summary>
        public string PROVIDER_TYPE_CD__CHIRO { private set; get; } = "CHIRO";
        public string PROVIDER_TYPE_CD__PHYSIO { private set; get; } = "PHYSIO";
        public string PROVIDER_TYPE_CD__MD { private set; get; } = "MD";
        public string PROVIDER_TYPE_CD_SYS { private set; get; } = "2.16.840.1.113883.2.20.5.3";
        public string PROVIDER_IDENTIFIERS__Section { private set; get; } = "PROVIDER_IDENTIFIERS__Section".Replace("__Section", string.Empty);
        public string PROVIDER_IDENTIFIERS_ROOT { private set; get; } = "2.16.840.1.113883.3.368.10.1.3";
        /// <summary>
        /// SetValue on either this name or PROVIDER_IDENTIFIERS_EXT__CprId reads the same element,
        /// "PROVIDER_IDENTIFIERS_EXT", into a separate property.
        /// </summary>
        public string PROVIDER_IDENTIFIERS_EXT__LicenseId { set; get; }
        public string PROVIDER_IDENTIFIERS_EXT__CprId { set; get; }
        public string PROVIDER_PERSON__Section { private set; get; } = "PROVIDER_PERSON__Section".Replace("__Section", string.Empty);
        public string PROVIDER_NAME_USE { private set; get; } = "L";
        public string PROVIDER_NAME_GIVEN__Section { private set; get; } = "PROVIDER_NAME_GIVEN__Section".Replace("__Section", string.Empty);
        public string PROVIDER_NAME_GIVEN_VALUE { set; get; }
        public string PROVIDER_NAME_GIVEN_VALUE__Referrer { set; get; }
        /// <summary>
        /// Starts out null, because NullOrEmpty turns the empty string into null.
        /// </summary>
        public string PROVIDER_NAME_GIVEN_QUALIFIER { private set; get; } = NullOrEmpty(string.Empty);
        public string PROVIDER_NAME_FAMILY { set; get; }
        public string PROVIDER_NAME_FAMILY__Referrer { set; get; }
        public string PROVIDER_NAME_PREFIX { set; get; }
        public string PROVIDER_NAME_PREFIX__Referrer { set; get; }
        public string PROVIDER_ADDRESS__Section { private set; get; } = "PROVIDER_ADDRESS__Section".Replace("__Section", string.Empty);
        /// <summary>
        /// Fixed address-use code "WP"; SERVICE_LOCATION_ADDRESS_USE uses the same value.
        /// </summary>
        public string PROVIDER_ADDRESS_USE { private set; get; } = "WP";
        public string PROVIDER_ADDRESS_STREET { set; get; }
        public string PROVIDER_ADDRESS_STREET__Referrer { set; get; }
        public string PROVIDER_ADDRESS_CITY { set; get; }
        public string PROVIDER_ADDRESS_CITY__Referrer { set; get; }
        public string PROVIDER_ADDRESS_STATE { set; get; }
        public string PROVIDER_ADDRESS_STATE__Referrer { set; get; }
        public string PROVIDER_ADDRESS_STATE_CD { set; get; }
        public string PROVIDER_ADDRESS_STATE_CD__Referrer { set; get; }
        public string PROVIDER_ADDRESS_POSTAL_CODE { set; get; }
        public string PROVIDER_ADDRESS_POSTAL_CODE__Referrer { set; get; }
        /// <summary>
        /// Country name and code, for both the provider and the referrer address, are fixed values
        /// with private setters, so the country cannot be set through SetValue from outside.
        /// </summary>
        public string PROVIDER_ADDRESS_COUNTRY { private set; get; } = "Canada";
        public string PROVIDER_ADDRESS_COUNTRY_CD { private set; get; } = "CA";
        public string PROVIDER_ADDRESS_COUNTRY__Referrer { private set; get; } = "Canada";
        public string PROVIDER_ADDRESS_COUNTRY_CD__Referrer { private set; get; } = "CA";

        #endregion ---------------------------------------------------------

        #region SDTC:SUPERVISED_BY { set; get; } //-------------------------------------------------------------------

        /// <summary>
        /// Section name "SUPERVISED_BY"; no value properties of its own in this region.
        /// </summary>
        public string SUPERVISED_BY__Section { private set; get; } = "SUPERVISED_BY__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:HealthcareWorker { set; get; } //---------------------------------------------------------------------------

        /// <summary>
        /// Section name "HEALTHCARE_WORKER"; the sub-regions split its values into __User and
        /// __Provider variants that both resolve to the same element names.
        /// </summary>
        public string HEALTHCARE_WORKER__Section { private set; get; } = "HEALTHCARE_WORKER__Section".Replace("__Section", string.Empty);

        #region User

        public string HEALTHCARE_WORKER_IDENTIFIER__Section { private set; get; } = "HEALTHCARE_WORKER_IDENTIFIER__Section".Replace("__Section", string.Empty);
        /// <summary>
        /// SetValue on "HEALTHCARE_WORKER_IDENTIFIER_EXT__User" reads element
        /// "HEALTHCARE_WORKER_IDENTIFIER_EXT"; the __Provider counterpart reads the same element.
        /// </summary>
        public string HEALTHCARE_WORKER_IDENTIFIER_EXT__User { set; get; }
        public string HEALTHCARE_WORKER_NAME_USE { private set; get; } = "L";
        public string HEALTHCARE_WORKER_NAME_FAMILY__User { set; get; }
        public string HEALTHCARE_WORKER_NAME_PREFIX__User { set; get; }
        #endregion
        #region Provider

        /// <summary>
        /// The two identifier roots differ only in their last number and are kept as fixed
        /// alternatives; both names resolve to element "HEALTHCARE_WORKER_IDENTIFIER_ROOT" under
        /// the "__" convention.
        /// </summary>
        public string HEALTHCARE_WORKER_IDENTIFIER_ROOT__3 { private set; get; } = "2.16.840.1.113883.3.368.10.1.3";
        public string HEALTHCARE_WORKER_IDENTIFIER_ROOT__5 { private set; get; } = "2.16.840.1.113883.3.368.10.1.5";
        public string HEALTHCARE_WORKER_IDENTIFIER_EXT__Provider { set; get; }
        public string HEALTHCARE_WORKER_NAME_FAMILY__Provider { set; get; }
        public string HEALTHCARE_WORKER_NAME_PREFIX__Provider { set; get; }
        #endregion
        #region

        /// <summary>
        /// Section name "HEALTHCARE_WORKER_NAME_GIVEN", shared by the __Provider and __User
        /// given-name values below.
        /// </summary>
        public string HEALTHCARE_WORKER_NAME_GIVEN__Section { private set; get; } = "HEALTHCARE_WORKER_NAME_GIVEN__Section".Replace("__Section", string.Empty);
        public string HEALTHCARE_WORKER_NAME_GIVEN_VALUE__Provider { set; get; }
        public string HEALTHCARE_WORKER_NAME_GIVEN_VALUE__User { set; get; }
        /// <summary>
        /// Null from the start, through NullOrEmpty(string.Empty).
        /// </summary>
        public string HEALTHCARE_WORKER_NAME_GIVEN_QUALIFIER { private set; get; } = NullOrEmpty(string.Empty);

        #endregion

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:LICENSED_ENTITY { set; get; } //-----------------------------------------------------------------

        /// <summary>
        /// Both license-number parts are caller-set with no defaults.
        /// </summary>
        public string LICENSE_NUMBER_ROOT { set; get; }
        public string LICENSE_NUMBER_EXT { set; get; }

        /// <summary>
        /// Section name "LICENSED_ENTITY".
        /// </summary>
        public string LICENSED_ENTITY__Section { private set; get; } = "LICENSED_ENTITY__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:RESPONSIBLE_ORGANIZATION { set; get; } //--------------------------------------------------------

        /// <summary>
        /// Fixed root; only the extension and the name are caller-set.
        /// </summary>
        public string ORGANIZATION_IDENTIFIER_ROOT { private set; get; } = "2.16.840.1.113883.3.368.10.1.3";
        public string ORGANIZATION_IDENTIFIER_EXT { set; get; }
        public string ORGANIZATION_NAME_CONTENT { set; get; }

        /// <summary>
        /// Section name "RESPONSIBLE_ORGANIZATION".
        /// </summary>
        public string RESPONSIBLE_ORGANIZATION__Section { private set; get; } = "RESPONSIBLE_ORGANIZATION__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:CREATED_BY { set; get; } //----------------------------------------------------------------------

        /// <summary>
        /// Section name "CREATED_BY"; no value properties of its own in this region.
        /// </summary>
        public string CREATED_BY__Section { private set; get; } = "CREATED_BY__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:ENTERED_BY { set; get; } //----------------------------------------------------------------------

        /// <summary>
        /// Section name "ENTERED_BY"; no value properties of its own in this region.
        /// </summary>
        public string ENTERED_BY__Section { private set; get; } = "ENTERED_BY__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:SERVICE_LOCATION { set; get; } //----------------------------------------------------------------

        /// <summary>
        /// Caller-set with no default and no formatting here; FormatDateTime or FormatDateTimeShort
        /// can produce a matching string.
        /// </summary>
        public string TIME_OF_CREATION_VALUE { set; get; }
        public string SERVICE_LOCATION_IDENTIFIER_ROOT { private set; get; } = "2.16.840.1.113883.3.368.10.1.4";
        public string SERVICE_LOCATION_INFORMATION__Section { private set; get; } = "SERVICE_LOCATION_INFORMATION__Section".Replace("__Section", string.Empty);
        public string SERVICE_LOCATION_IDENTIFIER_EXT { set; get; }
        /// <summary>
        /// Service-location type and its code system are fixed with private setters.
        /// </summary>
        public string SERVICE_LOCATION_TYPE_CD { private set; get; } = "PROFF";
        public string SERVICE_LOCATION_TYPE_CD_SYS { private set; get; } = "2.16.840.1.113883.5.111";
        public string SERVICE_LOCATION_NAME_CONTENT { set; get; }
        public string SERVICE_LOCATION_ADDRESS_USE { private set; get; } = "WP";
        /// <summary>
        /// Alternative address-use code "H", kept beside the default "WP"; the "__Predetermination"
        /// suffix marks a variant of SERVICE_LOCATION_ADDRESS_USE.
        /// </summary>
        public string SERVICE_LOCATION_ADDRESS_USE__Predetermination { private set; get; } = "H";
        public string SERVICE_LOCATION_ADDRESS_STREET { set; get; }
        public string SERVICE_LOCATION_ADDRESS_CITY { set; get; }
        public string SERVICE_LOCATION_ADDRESS_POSTAL_CODE { set; get; }
        public string SERVICE_LOCATION_ADDRESS_STATE { set; get; }
        public string SERVICE_LOCATION_ADDRESS_STATE_CD { set; get; }
        /// <summary>
        /// Country fixed to "Canada" / "CA", as for the provider address.
        /// </summary>
        public string SERVICE_LOCATION_ADDRESS_COUNTRY { private set; get; } = "Canada";
        public string SERVICE_LOCATION_ADDRESS_COUNTRY_CD { private set; get; } = "CA";
        public string SERVICE_LOCATION_PHONES_AND_EMAILS__Section { private set; get; } = "SERVICE_LOCATION_PHONES_AND_EMAILS__Section".Replace("__Section", string.Empty);
        /// <summary>
        /// Value and use both start null through NullOrEmpty and have private setters, so only the
        /// "NI" null flavor on the next lines carries content.
        /// </summary>
        public string SERVICE_LOCATION_PHONES_AND_EMAILS_VALUE { private set; get; } = NullOrEmpty(string.Empty);
        public string SERVICE_LOCATION_PHONES_AND_EMAILS_NULL_FLAVOR { private set; get; } = "NI";
        public string SERVICE_LOCATION_PHONES_AND_EMAILS_USE { private set; get; } = NullOrEmpty(string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:RECORDED_AT { set; get; } //---------------------------------------------------------------------

        /// <summary>
        /// Section name "RECORDED_AT".
        /// </summary>
        public string RECORDED_AT__Section { private set; get; } = "RECORDED_AT__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:CREATED_AT { set; get; } //----------------------------------------------------------------------

        /// <summary>
        /// Section name "CREATED_AT".
        /// </summary>
        public string CREATED_AT__Section { private set; get; } = "CREATED_AT__Section".Replace("__Section", string.Empty);
        #endregion

        #region SDTC:PAYMENT_REQUEST_FOR { set; get; } //-------------------------------------------------------------

        /// <summary>
        /// PAYMENT_REQUEST_FOR and INVOICE_ELEMENT_GROUP section names live in this region.
        /// </summary>
        public string PAYMENT_REQUEST_FOR__Section { private set; get; } = "PAYMENT_REQUEST_FOR__Section".Replace("__Section", string.Empty);
        public string INVOICE_ELEMENT_GROUP__Section { private set; get; } = "INVOICE_ELEMENT_GROUP__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:INVOICE_ELEMENT_GROUP { set; get; } //-----------------------------------------------------------

        /// <summary>
        /// Grouping identifier root and extension are caller-set with no defaults.
        /// </summary>
        public string INVOICE_GROUPING_IDENTIFIERS_ROOT { set; get; }
        public string INVOICE_GROUPING_IDENTIFIERS_EXT { set; get; }
        /// <summary>
        /// Read-only mirror of TOTAL_BILLED_AMOUNT_VALUE with no setter, so it cannot be the target
        /// of SetValue; set the total instead.
        /// </summary>
        public string INVOICE_SUBTOTAL_VALUE { get { return TOTAL_BILLED_AMOUNT_VALUE;} }

        /// <summary>
        /// Caller-set invoice type; the __ProductsOnly, __ServicesOnly and __ProductsAndServices
        /// members hold the fixed codes to choose from.
        /// </summary>
        public string INVOICE_TYPE_CD { set; get; }
        /// <summary>
        /// Fixed choice codes with protected setters, so only a derived class can alter them.
        /// </summary>
        public string INVOICE_TYPE_CD__ProductsOnly { protected set; get; } = "CPINV";
        public string INVOICE_TYPE_CD__ServicesOnly { protected set; get; } = "CSINV";
        /// <summary>
        /// SetValue on this name, or on INVOICE_TYPE_CD__SUBMITTED, reads element
        /// "INVOICE_TYPE_CD"; the variant suffix only picks which property receives it.
        /// </summary>
        public string INVOICE_TYPE_CD__ADJUDICATED { set; get; }

        public string INVOICE_TYPE_CD__ProductsAndServices { protected set; get; } = "CSPINV";
        public string INVOICE_TYPE_CD__SUBMITTED { set; get; }
        public string INVOICE_TYPE_CD_SYS { protected set; get; } = "2.16.840.1.113883.5.4";
        /// <summary>
        /// SetValue on either the __ADJUDICATED or the __SUBMITTED name resolves to element
        /// "INVOICE_TYPE_CD_SYS".
        /// </summary>
        public string INVOICE_TYPE_CD_SYS__ADJUDICATED { set; get; }
        public string INVOICE_TYPE_CD_SYS__SUBMITTED { set; get; }

        /// <summary>
        /// Fixed code system for the caller-set override code on the next line.
        /// </summary>
        public string INVOICE_OVERRIDE_CODE_CD_SYS { private set; get; } = "2.16.840.1.113883.5.4";
        public string INVOICE_OVERRIDE_CODE_CD { set; get; }

        /// <summary>
        /// INVOICE_OVERRIDE, INVOICE_COMPONENT, SEQUENCE_NUMBER and INVOICE_ELEMENT_DETAILS section
        /// names follow the suffix convention.
        /// </summary>
        public string INVOICE_OVERRIDE__Section { private set; get; } = "INVOICE_OVERRIDE__Section".Replace("__Section", string.Empty);
        public string INVOICE_COMPONENT__Section { private set; get; } = "INVOICE_COMPONENT__Section".Replace("__Section", string.Empty);
        public string SEQUENCE_NUMBER__Section { private set; get; } = "SEQUENCE_NUMBER__Section".Replace("__Section", string.Empty);
        /// <summary>
        /// Caller-set sequence number; no default.
        /// </summary>
        public string SEQUENCE_NUMBER_VALUE { set; get; }
        public string INVOICE_ELEMENT_DETAILS__Section { private set; get; } = "INVOICE_ELEMENT_DETAILS__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:SUBMITTED_INVOICE_INFORMATION { set; get; } //---------------------------------------------------

        /// <summary>
        /// Per-line-item values, one dictionary per element, filled only through AddValue with a
        /// caller-chosen key; AddValue(api, "SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems", "1")
        /// stores element "SUBMITTED_PRODUCT_SERVICE_CODE_CD" under key "1". Using the same key for
        /// every dictionary keeps one line's values aligned. The private setters keep each
        /// instance's dictionary fixed, and Dictionary.Add rejects a repeated key.
        /// </summary>
        public Dictionary<string, string> SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems { private set; get; } = new Dictionary<string, string>();
        public Dictionary<string, string> SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS__LineItems { private set; get; } = new Dictionary<string, string>();
        public Dictionary<string, string> SUBMITTED_UNIT_QUANTITY_VALUE__LineItems { private set; get; } = new Dictionary<string, string>();
        public Dictionary<string, string> SUBMITTED_UNIT_QUANTITY_UNIT__LineItems { private set; get; } = new Dictionary<string, string>();
        public Dictionary<string, string> SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems { private set; get; } = new Dictionary<string, string>();
        public Dictionary<string, string> SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR__LineItems { private set; get; } = new Dictionary<string, string>();
        public Dictionary<string, string> SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems { private set; get; } = new Dictionary<string, string>();
        /// <summary>
        /// Element "SUBMITTED_INVOICE_LINE_AMOUNT_VALUE" feeds this dictionary.
        /// </summary>
        public Dictionary<string, string> SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems { private set; get; } = new Dictionary<string, string>();
        /// <summary>
        /// Splitting on "__" keeps only the first part, so this dictionary is also filled from
        /// element "SUBMITTED_INVOICE_LINE_AMOUNT_VALUE", the same element as the previous one.
        /// </summary>
        public Dictionary<string, string> SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__COMPONENT_INVOICE_ELEMENT__LineItems{ private set; get; } = new Dictionary<string, string>();
        /// <summary>
        /// Section name "SUBMITTED_INVOICE_INFORMATION".
        /// </summary>
        public string SUBMITTED_INVOICE_INFORMATION__Section { private set; get; } = "SUBMITTED_INVOICE_INFORMATION__Section".Replace("__Section", string.Empty);
        public string SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT { set; get; }
        public string SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT { set; get; }

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:POLICY { set; get; } //--------------------------------------------------------------------------

        //insurance
        public bool IS_SECOND_INSURANCE_EXIST { set; get; }
        /// <summary>
        /// Primary-policy values pair with __SecondInsurance variants; both forms resolve to the
        /// same element name in SetValue, so only the property written distinguishes them.
        /// </summary>
        public string POLICY_ID_ROOT { set; get; }
        public string POLICY_ID_ROOT__SecondInsurance { set; get; }
        public string POLICY_ID_EXT { set; get; }
        public string POLICY_ID_EXT__SecondInsurance { set; get; }
        public string POLICY_TYPE_CD { set; get; }
        /// <summary>
        /// Fixed code system, protected so a derived class can change it.
        /// </summary>
        public string POLICY_TYPE_CD_SYS { protected set; get; } = "2.16.840.1.113883.5.4";

        /// <summary>
        /// Section names "POLICY" and "POLICY_TYPE".
        /// </summary>
        public string POLICY__Section { private set; get; } = "POLICY__Section".Replace("__Section", string.Empty);
        public string POLICY_TYPE_CD__SecondInsurance { set; get; }
        public string POLICY_TYPE__Section { private set; get; } = "POLICY_TYPE__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:POLICY_HOLDER { set; get; } //-------------------------------------------------------------------

        /// <summary>
        /// Policy-holder identifier root and extension are caller-set with no defaults.
        /// </summary>
        public string POLICY_HOLDER_IDENTIFIER_ROOT { set; get; }
        public string POLICY_HOLDER_IDENTIFIER_EXT { set; get; }
        /// <summary>
        /// Fixed code system and name-use code with private setters.
        /// </summary>
        public string POLICY_HOLDER_CD_SYS { private set; get; } = "2.16.840.1.113883.5.111";
        public string POLICY_HOLDER_USE { private set; get; } = "L";
        public string POLICY_HOLDER_NAME_FAMILY { set; get; }
        /// <summary>
        /// Null from the start through NullOrEmpty.
        /// </summary>
        public string POLICY_HOLDER_NAME_GIVEN_QUALIFIER { private set; get; } = NullOrEmpty(string.Empty);
        public string POLICY_HOLDER_NAME_PREFIX { set; get; }
        public string POLICY_HOLDER_NAME_GIVEN_VALUE { set; get; }
        public string POLICY_HOLDER_BIRTH_DATE_VALUE { set; get; }
        /// <summary>
        /// Section names for the policy-holder identification, identifier, person, given name and
        /// birth date follow the suffix convention.
        /// </summary>
        public string POLICY_HOLDER_IDENTIFICATION__Section { private set; get; } = "POLICY_HOLDER_IDENTIFICATION__Section".Replace("__Section", string.Empty);
        /// <summary>
        /// SetValue on a __SecondInsurance name reads the same element as its primary counterpart,
        /// for example "POLICY_HOLDER_IDENTIFIER_ROOT".
        /// </summary>
        public string POLICY_HOLDER_IDENTIFIER_ROOT__SecondInsurance { set; get; }
        public string POLICY_HOLDER_IDENTIFIER_EXT__SecondInsurance { set; get; }
        public string POLICY_HOLDER_IDENTIFIER__Section { private set; get; } = "POLICY_HOLDER_IDENTIFIER__Section".Replace("__Section", string.Empty);
        public string POLICY_HOLDER_PERSON__Section { private set; get; } = "POLICY_HOLDER_PERSON__Section".Replace("__Section", string.Empty);
        public string POLICY_HOLDER_NAME_USE { private set; get; } = "L";
        public string POLICY_HOLDER_NAME_FAMILY__SecondInsurance { set; get; }
        public string POLICY_HOLDER_NAME_PREFIX__SecondInsurance { set; get; }
        public string POLICY_HOLDER_NAME_GIVEN__Section { private set; get; } = "POLICY_HOLDER_NAME_GIVEN__Section".Replace("__Section", string.Empty);
        public string POLICY_HOLDER_NAME_GIVEN_VALUE__SecondInsurance { set; get; }
        public string POLICY_HOLDER_BIRTH_DATE_VALUE__SecondInsurance { set; get; }
        public string POLICY_HOLDER_BIRTH_DATE__Section { private set; get; } = "POLICY_HOLDER_BIRTH_DATE__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:CARRIER { set; get; } //-------------------------------------------------------------------------

        /// <summary>
        /// Carrier identity, with __SecondInsurance twins below that read the same elements through
        /// SetValue.
        /// </summary>
        public string CARRIER_ID_ROOT { set; get; }
        public string CARRIER_ID_EXT { set; get; }
        public string CARRIER_NAME_VALUE { set; get; }
        /// <summary>
        /// Section name "CARRIER_IDENTIFICATION".
        /// </summary>
        public string CARRIER_IDENTIFICATION__Section { private set; get; } = "CARRIER_IDENTIFICATION__Section".Replace("__Section", string.Empty);
        public string CARRIER_ID_ROOT__SecondInsurance { set; get; }
        public string CARRIER_ID_EXT__SecondInsurance { set; get; }
        public string CARRIER_NAME_VALUE__SecondInsurance { set; get; }
        /// <summary>
        /// Second-insurance covered-party and relationship values are declared here, but under the
        /// "__" convention they still resolve to the COVERED_PARTY_* and relationship elements.
        /// </summary>
        public string COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance { set; get; }
        public string COVERED_PARTY_IDENTIFIER_EXT__SecondInsurance { set; get; }
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD__SecondInsurance { set; get; }
        public string PERSONAL_RELATIONSHIP_TYPE_CD__SecondInsurance { set; get; }

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:COVERED_PARTY { set; get; } //-------------------------------------------------------------------

        /// <summary>
        /// Covered-party identifier root and extension are caller-set with no defaults.
        /// </summary>
        public string COVERED_PARTY_IDENTIFIER_ROOT { set; get; }
        public string COVERED_PARTY_IDENTIFIER_EXT { set; get; }
        /// <summary>
        /// Caller-set relationship code; the fixed codes below are the values it can take.
        /// </summary>
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD { set; get; }

        /// <summary>
        /// Fixed "NI" null flavor for the covered-party identifier.
        /// </summary>
        public string COVERED_PARTY_IDENTIFIER_NULL_FLAVOR { private set; get; } = "NI";
        /// <summary>
        /// Code system shared with PERSONAL_RELATIONSHIP_TYPE_CD_SYS; both are protected defaults.
        /// </summary>
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS { protected set; get; } = "2.16.840.1.113883.5.111";
        /// <summary>
        /// Fixed relationship codes with private setters.
        /// </summary>
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD__FullTimeStudent { private set; get; } = "FSTUD";
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD__PartTimeStudent { private set; get; } = "PSTUD";
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD__FamilyDependent { private set; get; } = "FAMDEP";
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD__HandicappedDependent { private set; get; } = "HANDIC";
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD__Self { private set; get; } = "SELF";

        /// <summary>
        /// Caller-set personal relationship code; the CHILD, DOMPART and SPS members below hold the
        /// fixed codes.
        /// </summary>
        public string PERSONAL_RELATIONSHIP_TYPE_CD { set; get; }





        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:PERSONAL_RELATIONSHIP------------------------------------------

        /// <summary>
        /// Protected default code system for the personal relationship type.
        /// </summary>
        public string PERSONAL_RELATIONSHIP_TYPE_CD_SYS { protected set; get; } = "2.16.840.1.113883.5.111";
        /// <summary>
        /// Fixed personal-relationship codes with private setters.
        /// </summary>
        public string PERSONAL_RELATIONSHIP_TYPE_CD__Child { private set; get; } = "CHILD";
        public string PERSONAL_RELATIONSHIP_TYPE_CD__DomesticPartner { private set; get; } = "DOMPART";
        public string PERSONAL_RELATIONSHIP_TYPE_CD__Spouse { private set; get; } = "SPS";

        /// <summary>
        /// Section name "PERSONAL_RELATIONSHIP".
        /// </summary>
        public string PERSONAL_RELATIONSHIP__Section { private set; get; } = "PERSONAL_RELATIONSHIP__Section".Replace("__Section", string.Empty);
        #endregion -----------------------------------


        #region SDTC:PERSON {set; get;} ---------------------------------------------

        /// <summary>
        /// Fixed name-use code "L", the same default used for the patient, provider, policy holder
        /// and healthcare worker names.
        /// </summary>
        public string PERSON_NAME_USE { private set; get; } = "L";
        public string PERSON_NAME_FAMILY { set; get; }
        public string PERSON_NAME_PREFIX { set; get; }
        public string PERSON_NAME_GIVEN_VALUE { set; get; }
        /// <summary>
        /// NullOrEmpty("") yields null, so the qualifier starts out null.
        /// </summary>
        public string PERSON_NAME_GIVEN_QUALIFIER { private set; get; } = NullOrEmpty("");
        public string PERSON_GENDER_CD { set; get; }
        /// <summary>
        /// Fixed gender code system, identical to PATIENT_GENDER_CD_SYS.
        /// </summary>
        public string PERSON_GENDER_CD_SYS { private set; get; } = "2.16.840.1.113883.5.1";
        public string PERSON_DATE_OF_BIRTH_VALUE { set; get; }

        /// <summary>
        /// Section names "PERSON_NAME_GIVEN", "PERSON_GENDER" and "PERSON_DATE_OF_BIRTH".
        /// </summary>
        public string PERSON_NAME_GIVEN__Section { private set; get; } = "PERSON_NAME_GIVEN__Section".Replace("__Section", string.Empty);
        public string PERSON_GENDER__Section { private set; get; } = "PERSON_GENDER__Section".Replace("__Section", string.Empty);
        public string PERSON_DATE_OF_BIRTH__Section { private set; get; } = "PERSON_DATE_OF_BIRTH__Section".Replace("__Section", string.Empty);

        #endregion -------------------------------------------------------

        #region SDTC:INCIDENT { protected set; get; } //--------------------------------------------------------------

        /// <summary>
        /// Caller-set incident date or time; no formatting is applied here.
        /// </summary>
        public string INCIDENT_DATE_OR_TIME_VALUE { set; get; }
        /// <summary>
        /// Caller-set incident type; MVA, WPA and OTHER below are the fixed codes.
        /// </summary>
        public string INCIDENT_TYPE_CD { set; get; }
        public string INCIDENT_TYPE_CD__MVA { private set; get; } = "MVA";
        public string INCIDENT_TYPE_CD__WPA { private set; get; } = "WPA";
        public string INCIDENT_TYPE_CD__OTHER { private set; get; } = "OTHER";
        /// <summary>
        /// Fixed code system; section name "INCIDENT_INFORMATION" follows.
        /// </summary>
        public string INCIDENT_TYPE_CD_SYS { private set; get; } = "2.16.840.1.113883.5.4";
        public string INCIDENT_INFORMATION__Section { private set; get; } = "INCIDENT_INFORMATION__Section".Replace("__Section", string.Empty);

        #endregion //------------------------------------------------------------------------------------------------------------------------

        #region SDTC:ERRORS_OR_WARNINGS { set; get; } //--------------------------------------------------------------

        /// <summary>
        /// Caller-set message type with no default.
        /// </summary>
        public string MESSAGE_TYPE { set; get; }

        /// <summary>
        /// Response code, code system and original text are all caller-set.
        /// </summary>
        public string RESPONSE_CODE_CD { set; get; }
        public string RESPONSE_CODE_CD_SYS { set; get; }
        public string RESPONSE_CODE_ORIG { set; get; }
        /// <summary>
        /// Defaults to "I"; protected so a derived class can change it.
        /// </summary>
        public string RESPONSE_TYPE_VALUE { protected set; get; } = "I";

        /// <summary>
        /// Caller-set description and referenced-location text, each with a matching section name
        /// below.
        /// </summary>
        public string MESSAGE_DESCRIPTION_CONTENT { set; get; }
        public string REFERENCED_MESSAGE_LOCATIONS_CONTENT { set; get; }

        /// <summary>
        /// Unlike the other section names, these two have public setters, so a caller can overwrite
        /// them.
        /// </summary>
        public string ERRORS_OR_WARNINGS__Section { set; get; } = "ERRORS_OR_WARNINGS__Section".Replace("__Section", string.Empty);
        public string MESSAGE_DESCRIPTION__Section { set; get; } = "MESSAGE_DESCRIPTION__Section".Replace("__Section", string.Empty);
        public string REFERENCED_MESSAGE_LOCATIONS__Section { private set; get; } = "REFERENCED_MESSAGE_LOCATIONS__Section".Replace("__Section", string.Empty);
        public string CAUSED__Section { private set; get; } = "CAUSED__Section".Replace("__Section", string.Empty);
        /// <summary>
        /// Issue type, priority and details are caller-set triples of code, code system and
        /// original text.
        /// </summary>
        public string ISSUE_TYPE_CD { set; get; }
        public string ISSUE_TYPE_CD_SYS {  set; get; }
        public string ISSUE_TYPE_ORIG { set; get; }
        public string ISSUE_PRIORITY_CD { set; get; }
        public string ISSUE_PRIORITY_CD_SYS { set; get; }
        public string ISSUE_PRIORITY_ORIG { set; get; }
        public string ISSUE_DETAILS_CONTENT { set; get; }
        public string ISSUE_DETAILS__Section { private set; get; } = "ISSUE_DETAILS__Section".Replace("__Section", string.Empty);
        public string MESSAGE_ISSUE_LOCATION_CONTENT { set; get; }
        /// <summary>
        /// Section name "MESSAGE_ISSUE_LOCATION", the last of the section markers in this region.
        /// </summary>
        public string MESSAGE_ISSUE_LOCATION__Section { private set; get; } = "MESSAGE_ISSUE_LOCATION__Section".Replace("__Section", string.Empty);

        #endregion

        /// <summary>
        /// All property initializers, including the configuration reads and the DNS lookup for
        /// SENDING_NETWORK_ADDRESS_VALUE, run before this body, so an exception from them surfaces
        /// from the constructor.
        /// </summary>
        public DispatchData()
        {
            // Stamps the message with the local time of construction, not the time of dispatch.
            MESSAGE_TIMESTAMP_VALUE = FormatDateTime(DateTime.Now);
        }

        /// <summary>
        /// Fills one scalar string property from the _Api: the element name is derived from the
        /// property name, looked up, and written back by reflection. The target must be a public
        /// instance property of type string with a setter; a wrong or misspelled name, matched
        /// case-sensitively, makes GetProperty return null.
        /// </summary>
        public void SetValue(_Api telusApi, string propertyName)
        {
            // Keeps the text before the first "__": "PROVIDER_NAME_FAMILY__Referrer" gives
            // "PROVIDER_NAME_FAMILY", and a name with no "__" is used whole. Because empty entries
            // are removed, a leading "__" is skipped; an empty name yields no entries and indexing
            // [0] throws.
            string elementName = propertyName.Split(new string[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];

            // The element name, not the property name, is what the _Api is asked for, so every
            // variant of one element reads the same value.
            string val = telusApi.getValue(elementName);

            // Writes the string into the property named in full, so the variant suffix decides
            // which member receives it.
            GetType().GetProperty(propertyName).SetValue(this, val);
        }

        /// <summary>
        /// Appends one line-item value: same element-name derivation as SetValue, but the target is
        /// one of the __LineItems dictionaries and the value is stored under key.
        /// </summary>
        public void AddValue(_Api telusApi, string propertyName, string key)
        {
            // For "SUBMITTED_UNIT_QUANTITY_VALUE__LineItems" this yields
            // "SUBMITTED_UNIT_QUANTITY_VALUE".
            string elementName = propertyName.Split(new string[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];

            string val = telusApi.getValue(elementName);

            // Reads the dictionary instance itself, so the call below mutates the one held by this
            // object.
            object obj = GetType().GetProperty(propertyName).GetValue(this);

            // Calls the dictionary's public Add(key, value) through reflection. A repeated key
            // makes Dictionary.Add throw, which Invoke surfaces wrapped in a
            // TargetInvocationException; a string-typed target has no Add method and fails on the
            // null MethodInfo.
            _ = obj.GetType().GetMethod("Add").Invoke(obj, new object[] { key, val });
        }
        
        /// <summary>
        /// Formats with DateTimeFormat and then removes every colon, which here only appears in the
        /// offset; a time of 14:07:09.1234 at offset -05:00 ends as "140709.1234-0500" after the
        /// eight date digits.
        /// </summary>
        public static string FormatDateTime(DateTime dt)
        {
            return dt.ToString(DateTimeFormat).Replace(":", string.Empty);
        }

        /// <summary>
        /// Same as FormatDateTime without fractional seconds: the same time ends as "140709-0500".
        /// </summary>
        public static string FormatDateTimeShort(DateTime dt)
        {
            return dt.ToString(DateTimeFormatShort).Replace(":", string.Empty);
        }

        /// <summary>
        /// Maps both null and "" to null and returns any other string unchanged, so whitespace such
        /// as " " passes through.
        /// </summary>
        protected static string NullOrEmpty(string str)
        {
            return (string.IsNullOrEmpty(str)) ? null : str;
        }

        /// <summary>
        /// Resolves this machine's host name and returns the first IPv4 address in the order DNS
        /// lists them, or null when there is none. A resolution failure throws out of
        /// Dns.GetHostEntry, and because SENDING_NETWORK_ADDRESS_VALUE calls this from its
        /// initializer, that exception escapes the DispatchData constructor.
        /// </summary>
        public static string GetIpAddress()
        {
            return Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .Where(item => item.AddressFamily == AddressFamily.InterNetwork)
                .FirstOrDefault()?.ToString();
        }
    }
}
