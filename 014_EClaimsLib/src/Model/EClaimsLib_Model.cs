/*
 * Holds the data exchanged with the claims API: response classes filled one property at a time
 * from the API, and request classes that carry caller-set fields next to fixed codes and section
 * names. AbstractResponseData.SetValue reads a value from an eClaimsAPI.Api._Api object by a key
 * taken from the property name, then writes it into that property by reflection, so property names
 * double as API keys. Each request constructor stamps its interaction type, its event type and a
 * receiver address read from ServerConfiguration.CurrConfig, which must be reachable before any
 * request is built. The classes at the end hold nested parts of an adjudication response.
 */
using EClaimsLib.Model.Nullify;
using EClaimsLib.Model.Predetermination;
using System;
using System.Collections.Generic;
namespace EClaimsLib.Model
{
    /// <summary>
    /// Holds the common header fields of every response kind, plus the nested objects and lists
    /// found in all of them; the subclasses add the payment or invoice parts of their own message.
    /// </summary>
    [Serializable]
    public class AbstractResponseData
    {
        /// <summary>
        /// Defaults to false, and nothing in this class sets it.
        /// </summary>
        public bool ISPARSED { get; set; }
        #region dynamic for envlope
        /// <summary>
        /// Each property here is named after the API key it is read with, because SetValue derives
        /// both the key and the target property from one name; renaming a property means its key no
        /// longer matches.
        /// </summary>
        public string MESSAGE_IDENTIFIER_ROOT { get; set; }
        public string MESSAGE_TIMESTAMP_VALUE { get; set; }
        public string RESPONSE_TYPE_VALUE { get; set; }
        public string INTERACTION_TYPE_ROOT { get; set; }
        public string INTERACTION_TYPE_EXT { get; set; }
        public string PROCESSING_CODE_VALUE { get; set; }
        public string DESIRED_ACKNOWLEDGMENT_TYPE_VALUE { get; set; }
        public string RECEIVER_NETWORK_ADDRESS_VALUE { get; set; }
        public string RECEIVER_APPLICATION_IDENTIFIER_ROOT { get; set; }
        public string RECEIVER_APPLICATION_IDENTIFIER_EXT { get; set; }
        public string SENDING_NETWORK_ADDRESS_VALUE { get; set; }
        public string SENDING_APPLICATION_IDENTIFIER_ROOT { get; set; }
        public string SENDING_APPLICATION_IDENTIFIER_EXT { get; set; }
        public string ACKNOWLEDGMENT_CODE_VALUE { get; set; }
        public string ACKNOWLEDGED_MESSAGE_ID_ROOT { get; set; }
        public string EVENT_IDENTIFIER_ROOT { get; set; }
        public string EVENT_IDENTIFIER_EXT { get; set; }
        public string EVENT_TYPE_CD { get; set; }
        public string EVENT_TYPE_CD_SYS { get; set; }
        public string EVENT_TYPE_ORIG { get; set; }
        public string CASCADE_RESPONSIBILITY_INDICATOR { get; set; }
        #endregion

        /// <summary>
        /// Copies one value from the API into the property named propertyName. The key passed to
        /// getValue is the part of the name before the first "__", so variant properties that share
        /// a base name, such as X__A and X__B, read the same API value. Errors are not caught: a
        /// name with no non-empty part throws IndexOutOfRangeException, and a name with no matching
        /// public property makes GetProperty return null, so the next call throws
        /// NullReferenceException.
        /// </summary>
        public void SetValue(eClaimsAPI.Api._Api telusApi, string propertyName)
        {
            // RemoveEmptyEntries drops empty pieces, so "PAYEE_IDENTIFIER_EXT__Provider" gives
            // ["PAYEE_IDENTIFIER_EXT", "Provider"] and [0] is the key, while a plain name such as
            // "EVENT_TYPE_CD" gives itself.
            var key = propertyName.Split(new[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];
            var value = telusApi.getValue(key);
            // The full property name, suffix included, selects the target, and the value is
            // assigned as returned, so it must be assignable to that property's type or
            // PropertyInfo.SetValue throws ArgumentException.
            GetType().GetProperty(propertyName).SetValue(this, value);
        }
        /// <summary>
        /// The nested objects and lists are created with the instance and have private setters, so
        /// they start non-null, only this class can replace them, and callers fill them in place.
        /// </summary>
        public CONFORMANCE_PROFILE_IDENTIFIERS CONFORMANCE_PROFILE_IDENTIFIERS { get; private set; } = new CONFORMANCE_PROFILE_IDENTIFIERS();
        public List<ERRORS_OR_WARNINGS> ERRORS_OR_WARNINGS { get; private set; } = new List<ERRORS_OR_WARNINGS>();
        public EVENT_EFFECTIVE_PERIOD EVENT_EFFECTIVE_PERIOD { get; private set; } = new EVENT_EFFECTIVE_PERIOD();
        public PATIENT PATIENT { get; private set; } = new PATIENT();
        public List<CAUSED> CAUSED { get; private set; } = new List<CAUSED>();
    }
    /// <summary>
    /// Response to a predetermination request: the common data plus the intended payment date,
    /// total and reason, with no payee or payor parts.
    /// </summary>
    public class PredeterminationResponseData : AbstractResponseData
    {
        public PAYMENT_INTENT_DATE_TIME PAYMENT_INTENT_DATE_TIME { get; private set; } = new PAYMENT_INTENT_DATE_TIME();
        public TOTAL_INTENT_PAYMENT_AMOUNT TOTAL_INTENT_PAYMENT_AMOUNT { get; private set; } = new TOTAL_INTENT_PAYMENT_AMOUNT();
        /// <summary>
        /// The qualified name fixes this to the PAYMENT_REASON type in the Predetermination
        /// namespace, while ResponseData uses the unqualified name.
        /// </summary>
        public Predetermination.PAYMENT_REASON PAYMENT_REASON { get; private set; } = new Predetermination.PAYMENT_REASON();
    }
    /// <summary>
    /// Response to a nullify request: the invoice grouping, type and subtotal fields are plain
    /// settable strings, and the prior adjudication results sit in one nested object.
    /// </summary>
    public class NullifyResponseData: AbstractResponseData
    {
        public string INVOICE_GROUPING_IDENTIFIERS_ROOT { get; set; }
        public string INVOICE_GROUPING_IDENTIFIERS_EXT { get; set; }
        public string INVOICE_TYPE_CD { get; set; }
        public string INVOICE_TYPE_CD_SYS { get; set; }
        public string INVOICE_SUBTOTAL_VALUE { get; set; }
        public Nullify.PREVIOUS_ADJUDICATION_RESULTS PREVIOUS_ADJUDICATION_RESULTS { get; private set; } = new Nullify.PREVIOUS_ADJUDICATION_RESULTS();

    }
    /// <summary>
    /// Response to a claim request: the intended payment date and total, the payee and payor, and
    /// the payment reason.
    /// </summary>
    [Serializable]
    public class ResponseData : AbstractResponseData
    {
        public PAYMENT_INTENT_DATE_TIME PAYMENT_INTENT_DATE_TIME { get; private set; } = new PAYMENT_INTENT_DATE_TIME();
        public TOTAL_INTENT_PAYMENT_AMOUNT TOTAL_INTENT_PAYMENT_AMOUNT { get; private set; } = new TOTAL_INTENT_PAYMENT_AMOUNT();
        public PAYEE_IDENTIFICATION PAYEE_IDENTIFICATION { get; private set; } = new PAYEE_IDENTIFICATION();
        public PAYOR_ORGANIZATION PAYOR_ORGANIZATION { get; private set; } = new PAYOR_ORGANIZATION();
        public PAYMENT_REASON PAYMENT_REASON { get; private set; } = new PAYMENT_REASON();
    }
    #region Request   
    /// <summary>
    /// Claim request: caller-set payee and cross-reference fields sit next to read-only values
    /// fixed at construction, such as address use and country codes, identifier roots, the act mood
    /// and section names. Line-item data is held in dictionaries, one per field.
    /// </summary>
    [Serializable]
    public class RequestData : DispatchData
    {
        // RMB_IN010206
        // PREDECESSOR_CROSS_REFERENCE
        public string CROSS_REFERENCE_IDENTIFIER_ROOT { get; set; }
        public string CROSS_REFERENCE_IDENTIFIER_EXT { get; set; }

        // PAYEE_IDENTIFICATION
        public string PAYEE_NAME_FAMILY { get; set; }
        public string PAYEE_NAME_PREFIX { get; set; }
        public string RELATIONSHIP_CODE { get; set; }
        public string PAYEE_NAME_GIVEN_VALUE { get; set; }
        public string PAYEE_ADDRESS_STREET { get; set; }
        public string PAYEE_ADDRESS_CITY { get; set; }
        public string PAYEE_ADDRESS_POSTAL_CODE { get; set; }
        public string PAYEE_ADDRESS_STATE { get; set; }
        public string PAYEE_ADDRESS_STATE_CD { get; set; }
        /// <summary>
        /// Properties that share a base name before "__" are variants of one field: split the way
        /// SetValue splits, PAYEE_IDENTIFIER_ROOT__Provider_LicensingBody and
        /// PAYEE_IDENTIFIER_ROOT__PolicyHolder both reduce to PAYEE_IDENTIFIER_ROOT.
        /// </summary>
        public string PAYEE_IDENTIFIER_ROOT__Provider_LicensingBody { get; set; }
        public string PAYEE_IDENTIFIER_ROOT__PolicyHolder { get; set; }
        public string PAYEE_IDENTIFIER_EXT { get; set; }
        public string PAYEE_IDENTIFIER_EXT__Provider { get; set; }
        public string PAYEE_IDENTIFIER_EXT__LicenseNumber { get; set; }
        public string PAYEE_IDENTIFIER_EXT__UserName { get; set; }
        public string PAYEE_IDENTIFIER_EXT__Organization { get; set; }

        // PAYEE_ORGANIZATION
        public string PAYEE_ORGANIZATION_NAME_CONTENT { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_STREET { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_CITY { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_STATE { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_STATE_CD { get; set; }

        // BILLABLE_CLINICAL_SERVICE
        // PROCEDURE_CODE_CD__LineItens
        // PROCEDURE_CODE_CD_SYS__LineItens
        // DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens
        // DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens

        // BILLABLE_CLINICAL_PRODUCT
        // TIME_OF_SALE_LOW__LineItens
        // TIME_OF_SALE_HIGH__LineItens
        // PRODUCT_CODE_CD__LineItens
        // PRODUCT_CODE_CD_SYS__LineItens

        #region Field conststants
        public string ItemCategory__Product { get; private set; } = "Product";

        /// <summary>
        /// The interpolation wraps a literal and Replace strips the suffix, so a property whose
        /// name ends in __Section holds the bare section name, here "PREDECESSOR_CROSS_REFERENCE".
        /// Every __Section property below follows this pattern.
        /// </summary>
        public string PREDECESSOR_CROSS_REFERENCE__Section { get; private set; } = $"{"PREDECESSOR_CROSS_REFERENCE__Section"}".Replace("__Section", string.Empty);
        
        /// <summary>
        /// These fixed values have private setters, so a caller can read but not change them; a
        /// different name use, address use or country needs a change here.
        /// </summary>
        public string PAYEE_NAME_USE { get; private set; } = "L";
        public string PAYEE_NAME_GIVEN_QUALIFIER { get; private set; } = NullOrEmpty(string.Empty);
        public string PAYEE_ADDRESS_USE { get; private set; } = "WP";
        public string PAYEE_ADDRESS_COUNTRY { get; private set; } = "Canada";
        public string PAYEE_ORGANIZATION_ADDRESS_USE { get; private set; } = "WP";
        public string PAYEE_ORGANIZATION_ADDRESS_COUNTRY { get; private set; } = "Canada";

        public string PAYEE_IDENTIFICATION__Section { get; private set; } = $"{"PAYEE_IDENTIFICATION__Section"}".Replace("__Section", string.Empty);
        public string PAYEE_PERSON__Section { get; private set; } = $"{"PAYEE_PERSON__Section"}".Replace("__Section", string.Empty);
        public string PAYEE_NAME_GIVEN__Section { get; private set; } = $"{"PAYEE_NAME_GIVEN__Section"}".Replace("__Section", string.Empty);
        public string PAYEE_ADDRESS__Section { get; private set; } = $"{"PAYEE_ADDRESS__Section"}".Replace("__Section", string.Empty);
        public string PAYEE_ADDRESS_COUNTRY_CD { get; private set; } = "CA";
        public string PAYEE_IDENTIFIER__Section { get; private set; } = $"{"PAYEE_IDENTIFIER__Section"}".Replace("__Section", string.Empty);
        /// <summary>
        /// The Provider and Organization identifier roots hold the same string, while the
        /// LicensingBody and PolicyHolder roots above are left to the caller.
        /// </summary>
        public string PAYEE_IDENTIFIER_ROOT__Provider { get; private set; } = "2.16.840.1.113883.3.368.10.1.3";
        public string PAYEE_IDENTIFIER_ROOT__Organization { get; private set; } = "2.16.840.1.113883.3.368.10.1.3";
        public string PAYEE_ORGANIZATION__Section { get; private set; } = $"{"PAYEE_ORGANIZATION__Section"}".Replace("__Section", string.Empty);
        public string PAYEE_ORGANIZATION_ADDRESS__Section { get; private set; } = $"{"PAYEE_ORGANIZATION_ADDRESS__Section"}".Replace("__Section", string.Empty);
        public string PAYEE_ORGANIZATION_ADDRESS_COUNTRY_CD { get; private set; } = "CA";

        public string ACT_MOOD { get; private set; } = "EVN";
        public string BILLABLE_CLINICAL_SERVICE__Section { get; private set; } = $"{"BILLABLE_CLINICAL_SERVICE__Section"}".Replace("__Section", string.Empty);

        // BILLABLE_CLINICAL_SERVICE
        public Dictionary<string, string> PROCEDURE_CODE_CD__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PROCEDURE_CODE_CD_SYS__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens { get; private set; } = new Dictionary<string, string>();

        // BILLABLE_CLINICAL_PRODUCT
        public string BILLABLE_CLINICAL_PRODUCT__Section { get; private set; } = $"{"BILLABLE_CLINICAL_PRODUCT__Section"}".Replace("__Section", string.Empty);
        /// <summary>
        /// The product code and its code system are single values for the whole request, while
        /// per-item values go in the dictionaries below.
        /// </summary>
        public string BILLABLE_CLINICAL_PRODUCT_CODE_CD { get; private set; } = "SALE";
        public string BILLABLE_CLINICAL_PRODUCT_CODE_CD_SYS { get; private set; } = "2.16.840.1.113883.5.4";
        public Dictionary<string, string> TIME_OF_SALE_LOW__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TIME_OF_SALE_HIGH__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PRODUCT_CODE_CD__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PRODUCT_CODE_CD_SYS__LineItens { get; private set; } = new Dictionary<string, string>();
        public string PERFORMER__Section { get; private set; } = $"{"PERFORMER__Section"}".Replace("__Section", string.Empty);
        public string SERVICE_PERFORMER__Section { get; private set; } = $"{"SERVICE_PERFORMER__Section"}".Replace("__Section", string.Empty);

        public string REFERRER__Section { get; private set; } = $"{"REFERRER__Section"}".Replace("__Section", string.Empty);
        public string SERVICE_REFERRER__Section { get; private set; } = $"{"SERVICE_REFERRER__Section"}".Replace("__Section", string.Empty);
        #endregion
        /// <summary>
        /// Sets inherited members: the claim interaction and event type codes, and the receiver
        /// address. The address is read from ServerConfiguration.CurrConfig during construction, so
        /// a null CurrConfig makes the constructor throw NullReferenceException.
        /// </summary>
        public RequestData()
        {
            INTERACTION_TYPE_EXT = "FICR_IN600104CA";
            RECEIVER_NETWORK_ADDRESS_VALUE = UniversalInfrastructure.ConfigurationModel.ServerConfiguration.CurrConfig.RECEIVER_NETWORK_ADDRESS_VALUE;
            EVENT_TYPE_CD = "FICR_TE600101CA";

        }
    }
    /// <summary>
    /// Predetermination request: it declares the same line-item dictionaries and section names as
    /// RequestData but has no payee fields, and adds an event reason with its code system and an
    /// override note section.
    /// </summary>
    public class PredeterminationRequestData : DispatchData
    {
        // RMB_IN700202

        // REASON
        public string EVENT_REASON_CD { get; set; }

        // BILLABLE_CLINICAL_SERVICE
        // PROCEDURE_CODE_CD__LineItens
        // PROCEDURE_CODE_CD_SYS__LineItens
        // DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens
        // DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens

        // BILLABLE_CLINICAL_PRODUCT
        // TIME_OF_SALE_LOW__LineItens
        // TIME_OF_SALE_HIGH__LineItens
        // PRODUCT_CODE_CD__LineItens
        // PRODUCT_CODE_CD_SYS__LineItens

        #region Field conststants
        public string ItemCategory__Product { get; private set; } = "Product";

        public string EVENT_REASON__Section { get; private set; } = $"{"EVENT_REASON__Section"}".Replace("__Section", string.Empty);
        /// <summary>
        /// Two reason codes are offered: the EnteredInError one is fixed, while AlteredDecision has
        /// a public setter and EVENT_REASON_CD_SYS a protected one, so callers or subclasses can
        /// change those.
        /// </summary>
        public string EVENT_REASON_CD__EnteredInError { get; private set; } = "EIE";
        public string EVENT_REASON_CD__AlteredDecision { get; set; } = "ALTD";
        public string EVENT_REASON_CD_SYS { get; protected set; } = "2.16.840.1.113883.5.8";

        public string INVOICE_OVERRIDE_NOTE__Section { get; private set; } = $"{"INVOICE_OVERRIDE_NOTE__Section"}".Replace("__Section", string.Empty);
        /// <summary>
        /// Starts empty and has a private setter, so the note content stays empty unless this class
        /// changes it.
        /// </summary>
        public string INVOICE_OVERRIDE_NOTE_CONTENT { get; private set; } = string.Empty;

        public string ACT_MOOD { get; private set; } = "EVN";
        public string BILLABLE_CLINICAL_SERVICE__Section { get; private set; } = $"{"BILLABLE_CLINICAL_SERVICE__Section"}".Replace("__Section", string.Empty);

        // BILLABLE_CLINICAL_SERVICE
        public Dictionary<string, string> PROCEDURE_CODE_CD__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PROCEDURE_CODE_CD_SYS__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens { get; private set; } = new Dictionary<string, string>();

        // BILLABLE_CLINICAL_PRODUCT
        public string BILLABLE_CLINICAL_PRODUCT__Section { get; private set; } = $"{"BILLABLE_CLINICAL_PRODUCT__Section"}".Replace("__Section", string.Empty);
        public string BILLABLE_CLINICAL_PRODUCT_CODE_CD { get; private set; } = "SALE";
        public string BILLABLE_CLINICAL_PRODUCT_CODE_CD_SYS { get; private set; } = "2.16.840.1.113883.5.4";
        public Dictionary<string, string> TIME_OF_SALE_LOW__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TIME_OF_SALE_HIGH__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PRODUCT_CODE_CD__LineItens { get; private set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PRODUCT_CODE_CD_SYS__LineItens { get; private set; } = new Dictionary<string, string>();
        public string PERFORMER__Section { get; private set; } = $"{"PERFORMER__Section"}".Replace("__Section", string.Empty);
        public string SERVICE_PERFORMER__Section { get; private set; } = $"{"SERVICE_PERFORMER__Section"}".Replace("__Section", string.Empty);
        public string REFERRER__Section { get; private set; } = $"{"REFERRER__Section"}".Replace("__Section", string.Empty);
        public string SERVICE_REFERRER__Section { get; private set; } = $"{"SERVICE_REFERRER__Section"}".Replace("__Section", string.Empty);

        #endregion
        /// <summary>
        /// Follows the same pattern as the RequestData constructor with the predetermination
        /// interaction and event type codes, and the receiver address again comes from CurrConfig.
        /// </summary>
        public PredeterminationRequestData()
        {
            INTERACTION_TYPE_EXT = "FICR_IN100204CA";
            RECEIVER_NETWORK_ADDRESS_VALUE = UniversalInfrastructure.ConfigurationModel.ServerConfiguration.CurrConfig.RECEIVER_NETWORK_ADDRESS_VALUE;
            EVENT_TYPE_CD = "FICR_TE100101CA";
        }
    }
    /// <summary>
    /// Nullify request: only the reason code is caller-set, and the reason section name and code
    /// system are fixed.
    /// </summary>
    public class NullifyRequestData : DispatchData
    {
        // RMB_IN010204

        // REASON
        public string EVENT_REASON_CD { get; set; } // Nullify Specific only

        #region Field conststants
        public string EVENT_REASON__Section { get; private set; } = $"{"EVENT_REASON__Section"}".Replace("__Section", string.Empty); // Nullify Specific only
        public string EVENT_REASON_CD_SYS { get; private set; } = "2.16.840.1.113883.5.8"; // Nullify Specific only
        #endregion
        public NullifyRequestData()
        {
            INTERACTION_TYPE_EXT = "FICR_IN620104CA";
            // Unlike the other requests, this takes its receiver address from the separate
            // RECEIVER_NETWORK_ADDRESS_VALUE__Nullify setting of the current configuration.
            RECEIVER_NETWORK_ADDRESS_VALUE = UniversalInfrastructure.ConfigurationModel.ServerConfiguration.CurrConfig.RECEIVER_NETWORK_ADDRESS_VALUE__Nullify;
            EVENT_TYPE_CD = "FICR_TE620101CA";
        }
    }
    #endregion
    /// <summary>
    /// One adjudicated invoice from a response: result identifier, type, status, paid amount and
    /// result codes, each code with its _CD_SYS and _ORIG companions, plus the adjudicator, the
    /// policy, line elements, required actions and information codes.
    /// </summary>
    [Serializable]
    public class ADJUDICATED_INVOICE
    {
        public string ADJUDICATED_RESULTS_IDENTIFIER_ROOT { get; set; }
        public string ADJUDICATED_RESULTS_IDENTIFIER_EXT { get; set; }
        public string INVOICE_TYPE_CD { get; set; }
        public string INVOICE_TYPE_CD_SYS { get; set; }
        public string INVOICE_TYPE_ORIG { get; set; }
        public string STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE { get; set; }
        public string PAID_AMOUNT_VALUE { get; set; }
        public string ADJUDICATION_RESULTS_CODE_CD { get; set; }
        public string ADJUDICATION_RESULTS_CODE_CD_SYS { get; set; }
        public string ADJUDICATION_RESULTS_CODE_ORIG { get; set; }
        public string ADJUDICATION_RESULT_CODE_CD { get; set; }
        public string ADJUDICATION_RESULT_CODE_CD_SYS { get; set; }
        public string ADJUDICATION_RESULT_CODE_ORIG { get; set; }
        public ADJUDICATOR ADJUDICATOR { get; private set; } = new ADJUDICATOR();
        public POLICY POLICY { get; private set; } = new POLICY();
        /// <summary>
        /// These lists start empty and are filled in place, and the private setter keeps each list
        /// instance for the object's lifetime.
        /// </summary>
        public List<COMPONENT_INVOICE_ELEMENT> COMPONENT_INVOICE_ELEMENT { get; private set; } = new List<COMPONENT_INVOICE_ELEMENT>();
        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();
        public SUBMITTED_INVOICE_ELEMENT_REFERENCE SUBMITTED_INVOICE_ELEMENT_REFERENCE { get; private set; } = new SUBMITTED_INVOICE_ELEMENT_REFERENCE();        
        public List<ADJUDICATION_AND_INFORMATION_CODES> ADJUDICATION_AND_INFORMATION_CODES { get; private set; } = new List<ADJUDICATION_AND_INFORMATION_CODES>();
    }
    /// <summary>
    /// One adjudicated line of an invoice: unit quantity, unit price with its denominator, line
    /// amount and result code, all held as strings so no numeric parsing happens here. It also has
    /// a factor number and the same reference, action and code collections as ADJUDICATED_INVOICE.
    /// </summary>
    [Serializable]
    public class ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM
    {
        public string ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT { get; set; }
        public string ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT { get; set; }
        public string ADJUDICATED_PRODUCT_SERVICE_CODE_CD { get; set; }
        public string ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS { get; set; }
        public string ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG { get; set; }
        public string ADJUDICATED_UNIT_QUANTITY_VALUE { get; set; }
        public string ADJUDICATED_UNIT_QUANTITY_UNIT { get; set; }
        public string ADJUDICATED_UNIT_PRICE_AMOUNT { get; set; }
        public string ADJUDICATED_UNIT_PRICE_DENOMINATOR { get; set; }
        public string ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT { get; set; }
        public string ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE { get; set; }
        public string ADJUDICATION_RESULT_CODE_CD { get; set; }
        public string ADJUDICATION_RESULT_CODE_CD_SYS { get; set; }
        public string ADJUDICATION_RESULT_CODE_ORIG { get; set; }
        public FACTOR_NUMBER FACTOR_NUMBER { get; private set; } = new FACTOR_NUMBER();
        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();
        public SUBMITTED_INVOICE_ELEMENT_REFERENCE SUBMITTED_INVOICE_ELEMENT_REFERENCE { get; private set; } = new SUBMITTED_INVOICE_ELEMENT_REFERENCE();
        public List<ADJUDICATION_AND_INFORMATION_CODES> ADJUDICATION_AND_INFORMATION_CODES { get; private set; } = new List<ADJUDICATION_AND_INFORMATION_CODES>();
    }
    /// <summary>
    /// Information code and content of an adjudication result, with its own list of required
    /// actions.
    /// </summary>
    [Serializable]
    public class ADJUDICATION_RESULTS_INFORMATION
    {
        public string ADJUDICATION_INFORMATION_CODE_CD { get; set; }
        public string ADJUDICATION_INFORMATION_CODE_CD_SYS { get; set; }
        public string ADJUDICATION_INFORMATION_CODE_ORIG { get; set; }
        public string ADJUDICATION_INFORMATION_CONTENT { get; set; }
        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();
    }
    /// <summary>
    /// A single-string holder for the text of a message issue location.
    /// </summary>
    [Serializable]
    public class MESSAGE_ISSUE_LOCATION // null flavor
    {
        public string MESSAGE_ISSUE_LOCATION_CONTENT { get; set; }
    }
    /// <summary>
    /// A single-string holder for the text of the issue details.
    /// </summary>
    [Serializable]
    public class ISSUE_DETAILS // null flavor
    {
        public string ISSUE_DETAILS_CONTENT { get; set; }
    }
}
