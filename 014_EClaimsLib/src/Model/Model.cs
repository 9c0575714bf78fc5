/*
 * Defines a tree of plain serializable data classes that hold the fields of claim messages as
 * strings, grouped into nested objects and a list. Each parent creates its child objects when it
 * is constructed and exposes them through getters with private setters. Callers reach nested data
 * by walking down those getters and filling in the strings of the children that already exist. The
 * classes here hold no logic, validation or parsing: amounts, dates and indicators are kept
 * exactly as the text that was assigned, and every string property stays null until it is set.
 */
using System;
using System.Collections.Generic;

namespace EClaimsLib.Model
{
    /// <summary>
    /// Holds issue type and priority, each as a code, code-system and orig string. Its two child
    /// objects are created with the instance and can't be replaced from outside. A null check on
    /// them never shows whether an issue carried details or a location, so callers have to inspect
    /// the strings inside.
    /// </summary>
    [Serializable]
    public class CAUSED
    {
        public string ISSUE_TYPE_CD { get; set; }
        public string ISSUE_TYPE_CD_SYS { get; set; }
        public string ISSUE_TYPE_ORIG { get; set; }
        public string ISSUE_PRIORITY_CD { get; set; }
        public string ISSUE_PRIORITY_CD_SYS { get; set; }
        public string ISSUE_PRIORITY_ORIG { get; set; }
        public ISSUE_DETAILS ISSUE_DETAILS { get; private set; } = new ISSUE_DETAILS();
        public MESSAGE_ISSUE_LOCATION MESSAGE_ISSUE_LOCATION { get; private set; } = new MESSAGE_ISSUE_LOCATION();
    }

    /// <summary>
    /// Family name, prefix, gender and birth date are raw strings. Because the birth date is not
    /// parsed, "1980-01-02" and "19800102" are both accepted and compare as unequal.
    /// </summary>
    [Serializable]
    public class PATIENT
    {
        public string PATIENT_NAME_FAMILY { get; set; }
        public string PATIENT_NAME_PREFIX { get; set; }
        public string PATIENT_GENDER_CD { get; set; }
        public string PATIENT_BIRTH_DATE_VALUE { get; set; }
        public PATIENT_IDENTIFIER PATIENT_IDENTIFIER { get; private set; } = new PATIENT_IDENTIFIER();
        /// <summary>
        /// The given name sits in its own object with a single value, so a patient holds one
        /// given-name string. It is set through PATIENT_NAME_GIVEN.PATIENT_NAME_GIVEN_VALUE, never
        /// by assigning a new object.
        /// </summary>
        public PATIENT_NAME_GIVEN PATIENT_NAME_GIVEN { get; private set; } = new PATIENT_NAME_GIVEN();
    }

    /// <summary>
    /// The five period parts are independent strings. Setting low and high does not fill in center
    /// or width, so their consistency depends on the code that populates them.
    /// </summary>
    [Serializable]
    public class EVENT_EFFECTIVE_PERIOD
    {
        public string EVENT_EFFECTIVE_PERIOD_LOW { get; set; }
        public string EVENT_EFFECTIVE_PERIOD_HIGH { get; set; }
        public string EVENT_EFFECTIVE_PERIOD_CENTER { get; set; }
        public string EVENT_EFFECTIVE_PERIOD_WIDTH { get; set; }
        public string EVENT_EFFECTIVE_PERIOD_WIDTH_UNIT { get; set; }
    }

    [Serializable]
    public class PATIENT_NAME_GIVEN
    {
        public string PATIENT_NAME_GIVEN_VALUE { get; set; }
    }

    /// <summary>
    /// The identifier is split into a root and an ext string that the class never combines.
    /// Comparing identifiers means comparing both halves.
    /// </summary>
    [Serializable]
    public class PATIENT_IDENTIFIER
    {
        public string PATIENT_IDENTIFIER_ROOT { get; set; }
        public string PATIENT_IDENTIFIER_EXT { get; set; }
    }

    /// <summary>
    /// Only wraps the adjudicated invoice, which is created along with this object. Code writes
    /// into that existing instance.
    /// </summary>
    [Serializable]
    public class PAYMENT_REASON
    {
        public ADJUDICATED_INVOICE ADJUDICATED_INVOICE { get; private set; } = new ADJUDICATED_INVOICE();
    }

    [Serializable]
    public class PERSONAL_RELATIONSHIP
    {
        public string PERSONAL_RELATIONSHIP_TYPE_CD { get; set; }
        public string PERSONAL_RELATIONSHIP_TYPE_CD_SYS { get; set; }
        public string PERSONAL_RELATIONSHIP_TYPE_ORIG { get; set; }
    }

    /// <summary>
    /// Wraps a single line item, created eagerly like the other nested objects.
    /// </summary>
    [Serializable]
    public class COMPONENT_INVOICE_ELEMENT
    {
        public ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM { get; private set; } = new ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM();
    }

    /// <summary>
    /// Pairs the holder's identifier with the person details. Both exist from construction even
    /// when the message supplies neither.
    /// </summary>
    [Serializable]
    public class POLICY_HOLDER_IDENTIFICATION
    {
        public POLICY_HOLDER_IDENTIFIER POLICY_HOLDER_IDENTIFIER { get; private set; } = new POLICY_HOLDER_IDENTIFIER();
        public POLICY_HOLDER_PERSON POLICY_HOLDER_PERSON { get; private set; } = new POLICY_HOLDER_PERSON();
    }

    [Serializable]
    public class CARRIER_IDENTIFICATION
    {
        public string CARRIER_ID_ROOT { get; set; }
        public string CARRIER_ID_EXT { get; set; }
    }

    [Serializable]
    public class POLICY_HOLDER_BIRTH_DATE
    {
        public string POLICY_HOLDER_BIRTH_DATE_VALUE { get; set; }
    }

    [Serializable]
    public class POLICY_HOLDER_IDENTIFIER
    {
        public string POLICY_HOLDER_IDENTIFIER_ROOT { get; set; }
        public string POLICY_HOLDER_IDENTIFIER_EXT { get; set; }
    }

    /// <summary>
    /// The given name and the birth date are each one level deeper, in wrapper objects created with
    /// the person.
    /// </summary>
    [Serializable]
    public class POLICY_HOLDER_PERSON
    {
        public string POLICY_HOLDER_NAME_FAMILY { get; set; }
        public string POLICY_HOLDER_NAME_PREFIX { get; set; }
        public POLICY_HOLDER_NAME_GIVEN POLICY_HOLDER_NAME_GIVEN { get; private set; } = new POLICY_HOLDER_NAME_GIVEN();
        public POLICY_HOLDER_BIRTH_DATE POLICY_HOLDER_BIRTH_DATE { get; private set; } = new POLICY_HOLDER_BIRTH_DATE();
    }

    [Serializable]
    public class POLICY_HOLDER_NAME_GIVEN
    {
        public string POLICY_HOLDER_NAME_GIVEN_VALUE { get; set; }
    }

    [Serializable]
    public class POLICY_TYPE
    {
        public string POLICY_TYPE_VALUE { get; set; }
        public string POLICY_TYPE_CD_SYS { get; set; }
    }

    /// <summary>
    /// The reason code follows the same code, code-system and orig triple used elsewhere, alongside
    /// free-text content.
    /// </summary>
    [Serializable]
    public class ADJUDICATION_RESULT_REASON
    {
        public string ADJUDICATION_REASON_CODE_CD { get; set; }
        public string ADJUDICATION_REASON_CODE_CD_SYS { get; set; }
        public string ADJUDICATION_REASON_CODE_ORIG { get; set; }
        public string ADJUDICATION_REASON_CONTENT { get; set; }
        /// <summary>
        /// The list starts empty rather than null, so a Count of 0 means no required actions. Items
        /// can only be added through the existing list. Insertion order is kept, and duplicates are
        /// not rejected.
        /// </summary>
        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();
    }

    /// <summary>
    /// Gathers the policy's type, ids, relationships, holder and carrier in one object. The
    /// sequence value is a string, so ordinal ordering puts "10" before "2".
    /// </summary>
    [Serializable]
    public class POLICY
    {
        public string COB_SEQUENCE_AS_ADJUDICATED_VALUE { get; set; }
        public POLICY_TYPE POLICY_TYPE { get; private set; } = new POLICY_TYPE();
        public string POLICY_ID_ROOT { get; set; }
        public string POLICY_ID_EXT { get; set; }
        public PERSONAL_RELATIONSHIP PERSONAL_RELATIONSHIP { get; private set; } = new PERSONAL_RELATIONSHIP();
        /// <summary>
        /// The covered-party identifier and the relationship-to-holder triple are stored flat here.
        /// PERSONAL_RELATIONSHIP holds its own separate triple, and setting one does not update the
        /// other.
        /// </summary>
        public string COVERED_PARTY_IDENTIFIER_ROOT { get; set; }
        public string COVERED_PARTY_IDENTIFIER_EXT { get; set; }
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD { get; set; }
        public string RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS { get; set; }
        public string RELATIONSHIP_TO_POLICY_HOLDER_ORIG { get; set; }
        public POLICY_HOLDER_IDENTIFICATION POLICY_HOLDER_IDENTIFICATION { get; private set; } = new POLICY_HOLDER_IDENTIFICATION();
        public CARRIER_IDENTIFICATION CARRIER_IDENTIFICATION { get; private set; } = new CARRIER_IDENTIFICATION();
    }

    [Serializable]
    public class CARRIER
    {
        public string ADJUDICATOR_INSURANCE_CARRIER_ID_ROOT { get; set; }
        public string ADJUDICATOR_INSURANCE_CARRIER_ID_EXT { get; set; }
    }

    /// <summary>
    /// The adjudication date-time is an unparsed string. The carrier ids live in a nested CARRIER
    /// that is created with the adjudicator.
    /// </summary>
    [Serializable]
    public class ADJUDICATOR
    {
        public string ADJUDICATION_DATE_TIME_VALUE { get; set; }
        public string ADJUDICATOR_ID_ROOT { get; set; }
        public string ADJUDICATOR_ID_EXT { get; set; }
        public CARRIER CARRIER { get; private set; } = new CARRIER();
    }

    [Serializable]
    public class FORM_TYPE
    {
        public string FORM_CODE_VALUE { get; set; }
        public string FORM_CODE_CD_SYS { get; set; }
    }

    [Serializable]
    public class ADJUDICATION_AND_INFORMATION_CODES
    {
        public ADJUDICATION_RESULT_REASON ADJUDICATION_RESULT_REASON { get; private set; } = new ADJUDICATION_RESULT_REASON();
        public ADJUDICATION_RESULTS_INFORMATION ADJUDICATION_RESULTS_INFORMATION { get; private set; } = new ADJUDICATION_RESULTS_INFORMATION();
    }

    /// <summary>
    /// Every field is a flat string. The subtotal and the line amount are not linked, and nothing
    /// here sums line amounts into the subtotal.
    /// </summary>
    [Serializable]
    public class SUBMITTED_INVOICE_ELEMENT_REFERENCE
    {
        public string INVOICE_GROUPING_IDENTIFIER_ROOT { get; set; }
        public string INVOICE_GROUPING_IDENTIFIER_EXT { get; set; }
        public string INVOICE_TYPE_CD { get; set; }
        public string INVOICE_TYPE_CD_SYS { get; set; }
        public string INVOICE_TYPE_ORIG { get; set; }
        public string INVOICE_SUBTOTAL_VALUE { get; set; }
        public string SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT { get; set; }
        public string SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT { get; set; }
        public string SUBMITTED_PRODUCT_SERVICE_CODE_CD { get; set; }
        public string SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS { get; set; }
        public string SUBMITTED_PRODUCT_SERVICE_CODE_ORIG { get; set; }
        public string SUBMITTED_INVOICE_LINE_AMOUNT_VALUE { get; set; }
    }

    /// <summary>
    /// Only carries a FORM_TYPE, created eagerly, whose code value and code system are set
    /// directly.
    /// </summary>
    [Serializable]
    public class TO_BE_SPECIFIED_ON
    {
        public FORM_TYPE FORM_TYPE { get; private set; } = new FORM_TYPE();
    }

    [Serializable]
    public class REQUIRED_ACTION_DESCRIPTION
    {
        public string REQUIRED_ACTION_DESCRIPTION_CONTENT { get; set; }
    }

    [Serializable]
    public class REQUIRED_ACTION_IDENTIFIER
    {
        public string REQUIRED_ACTION_IDENTIFIER_ROOT { get; set; }
        public string REQUIRED_ACTION_IDENTIFIER_EXT { get; set; }
    }

    /// <summary>
    /// The negation indicator is a string, not a bool, so any text is stored as given and callers
    /// test it by string comparison. The identifier, description and form objects are created with
    /// each action.
    /// </summary>
    [Serializable]
    public class REQUIRED_ACTION
    {
        public string REQUIRED_ACTION_CODE_CD { get; set; }
        public string REQUIRED_ACTION_CODE_CD_SYS { get; set; }
        public string REQUIRED_ACTION_CODE_ORIG { get; set; }
        public string REQUIRED_ACTION_NEGATION_INDICATOR { get; set; }
        public REQUIRED_ACTION_IDENTIFIER REQUIRED_ACTION_IDENTIFIER { get; private set; } = new REQUIRED_ACTION_IDENTIFIER();
        public REQUIRED_ACTION_DESCRIPTION REQUIRED_ACTION_DESCRIPTION { get; private set; } = new REQUIRED_ACTION_DESCRIPTION();
        public TO_BE_SPECIFIED_ON TO_BE_SPECIFIED_ON { get; private set; } = new TO_BE_SPECIFIED_ON();
    }

    [Serializable]
    public class FACTOR_NUMBER
    {
        public string FACTOR_NUMBER_VALUE { get; set; }
    }

    [Serializable]
    public class PAYOR_IDENTIFIER
    {
        public string PAYOR_IDENTIFIER_ROOT { get; set; }
        public string PAYOR_IDENTIFIER_EXT { get; set; }
    }

    [Serializable]
    public class PAYOR_ORGANIZATION
    {
        public PAYOR_IDENTIFIER PAYOR_IDENTIFIER { get; private set; } = new PAYOR_IDENTIFIER();
    }

    /// <summary>
    /// Has the same five address parts as PAYEE_ADDRESS, but the two are separate types with no
    /// shared base. Moving data between them means copying field by field.
    /// </summary>
    [Serializable]
    public class PAYEE_ORGANIZATION_ADDRESS
    {
        public string PAYEE_ORGANIZATION_ADDRESS_STREET { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_CITY { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_STATE { get; set; }
        public string PAYEE_ORGANIZATION_ADDRESS_COUNTRY { get; set; }
    }

    [Serializable]
    public class PAYEE_ADDRESS
    {
        public string PAYEE_ADDRESS_STREET { get; set; }
        public string PAYEE_ADDRESS_CITY { get; set; }
        public string PAYEE_ADDRESS_POSTAL_CODE { get; set; }
        public string PAYEE_ADDRESS_STATE { get; set; }
        public string PAYEE_ADDRESS_COUNTRY { get; set; }
    }

    [Serializable]
    public class PAYEE_NAME_GIVEN
    {
        public string PAYEE_NAME_GIVEN_VALUE { get; set; }
    }

    [Serializable]
    public class PAYEE_ORGANIZATION
    {
        public string PAYEE_ORGANIZATION_NAME_CONTENT { get; set; }
        public string RELATIONSHIP_CODE { get; set; }
        public PAYEE_ORGANIZATION_ADDRESS PAYEE_ORGANIZATION_ADDRESS { get; private set; } = new PAYEE_ORGANIZATION_ADDRESS();
    }

    [Serializable]
    public class PAYEE_PERSON
    {
        public string PAYEE_NAME_PREFIX { get; set; }
        public string RELATIONSHIP_CODE { get; set; }
        public string PAYEE_NAME_FAMILY { get; set; }
        public PAYEE_NAME_GIVEN PAYEE_NAME_GIVEN { get; private set; } = new PAYEE_NAME_GIVEN();
        public PAYEE_ADDRESS PAYEE_ADDRESS { get; private set; } = new PAYEE_ADDRESS();
    }

    /// <summary>
    /// Declares no properties, so an instance carries no data of its own.
    /// </summary>
    [Serializable]
    public class PAYEE_IDENTIFIER
    {
    }

    /// <summary>
    /// Repeats the message-type, response-code and description fields of ERRORS_OR_WARNINGS and
    /// adds a payee person and organization. Both payee objects are created on construction, so
    /// telling which one applies requires looking at their strings, not at null.
    /// </summary>
    [Serializable]
    public class PAYEE_IDENTIFICATION
    {
        public string MESSAGE_TYPE { get; set; }
        public string RESPONSE_CODE_CD { get; set; }
        public string RESPONSE_CODE_CD_SYS { get; set; }
        public string RESPONSE_CODE_ORIG { get; set; }
        public MESSAGE_DESCRIPTION MESSAGE_DESCRIPTION { get; private set; } = new MESSAGE_DESCRIPTION();
        public REFERENCED_MESSAGE_LOCATIONS REFERENCED_MESSAGE_LOCATIONS { get; private set; } = new REFERENCED_MESSAGE_LOCATIONS();
        public PAYEE_PERSON PAYEE_PERSON { get; private set; } = new PAYEE_PERSON();
        public PAYEE_ORGANIZATION PAYEE_ORGANIZATION { get; private set; } = new PAYEE_ORGANIZATION();
    }

    /// <summary>
    /// Holds one message's type, response-code triple, description and referenced locations. The
    /// last two are nested objects that always exist.
    /// </summary>
    [Serializable]
    public class ERRORS_OR_WARNINGS
    {
        public string MESSAGE_TYPE { get; set; }
        public string RESPONSE_CODE_CD { get; set; }
        public string RESPONSE_CODE_CD_SYS { get; set; }
        public string RESPONSE_CODE_ORIG { get; set; }
        public MESSAGE_DESCRIPTION MESSAGE_DESCRIPTION { get; private set; } = new MESSAGE_DESCRIPTION();
        public REFERENCED_MESSAGE_LOCATIONS REFERENCED_MESSAGE_LOCATIONS { get; private set; } = new REFERENCED_MESSAGE_LOCATIONS();
    }

    /// <summary>
    /// The total is one unparsed string, for example "150.00". Arithmetic requires the caller to
    /// parse it.
    /// </summary>
    [Serializable]
    public class TOTAL_INTENT_PAYMENT_AMOUNT
    {
        public string TOTAL_INTENT_PAYMENT_AMOUNT_VALUE { get; set; }
    }

    /// <summary>
    /// The intended payment date-time is kept as text with no format enforced.
    /// </summary>
    [Serializable]
    public class PAYMENT_INTENT_DATE_TIME
    {
        public string PAYMENT_INTENT_DATE_TIME_VALUE { get; set; }
    }

    [Serializable]
    public class REFERENCED_MESSAGE_LOCATIONS
    {
        public string REFERENCED_MESSAGE_LOCATIONS_CONTENT { get; set; }
    }

    [Serializable]
    public class MESSAGE_DESCRIPTION
    {
        public string MESSAGE_DESCRIPTION_CONTENT { get; set; }
    }

    /// <summary>
    /// Root and ext strings of a conformance profile identifier, stored as given.
    /// </summary>
    [Serializable]
    public class CONFORMANCE_PROFILE_IDENTIFIERS
    {
        public string CONFORMANCE_PROFILE_IDENTIFIERS_ROOT { get; set; }
        public string CONFORMANCE_PROFILE_IDENTIFIERS_EXT { get; set; }
    }
}
