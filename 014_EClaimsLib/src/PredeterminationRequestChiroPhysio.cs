/*
 * Writes a predetermination request into an _Api object as nested sections and values, as a
 * subclass of RequestChiroPhysioBase. The constructor assigns TD from
 * CreateDispatchData<PredeterminationRequestData>, and the methods cast TD back to that type to
 * read what they write. The overridden custom-field method sets the billed total and then emits
 * one payment request section. That section holds an invoice group made of the primary policy, an
 * optional second policy built from the __SecondInsurance values, every item queued through
 * AddLineItem in insertion order, and an optional override. Every addSection is matched by an
 * endSection on the same section value, closed in reverse order of opening, so the calls stay
 * strictly nested.
 */
using System.Collections.Generic;
using static eClaimsAPI.Api;
using EClaimsLib.Model;
using NLog;

namespace EClaimsLib
{
    /// <summary>
    /// Holds the certificate ids that are joined onto each policy id and the line items queued for
    /// the invoice group; all other request values are read from the data object cast from TD.
    /// </summary>
    public class PredeterminationRequestChiroPhysio : RequestChiroPhysioBase
    {
        #region Properties

        /// <summary>
        /// Appended after a dot to POLICY_ID_EXT to form the primary policy holder identifier
        /// extension; for example policy 12345 and certificate 01 give 12345.01, while a null
        /// certificate gives 12345. with a trailing dot.
        /// </summary>
        public string PolicyHolderCertificateId { get; set; }

        /// <summary>
        /// Plays the same role for the second policy, joined to POLICY_ID_EXT__SecondInsurance; it
        /// is read only when the second-insurance block runs.
        /// </summary>
        public string PolicyHolderCertificateId__SecondInsurance { get; set; }

        /// <summary>
        /// Filled only through AddLineItem and read once per PaymentRequestFor call, so items are
        /// emitted in the order they were added; nothing here clears it, so building the request
        /// twice writes the same items again.
        /// </summary>
        private readonly List<PredeterminationRequestChiroPhysioLineItem> _lineItems = new List<PredeterminationRequestChiroPhysioLineItem>();

        #endregion

        #region Constructors

        /// <summary>
        /// Runs the data setup at construction so TD is assigned before any method that casts it
        /// can be called.
        /// </summary>
        public PredeterminationRequestChiroPhysio()
        {
            InitializeRequestData();
        }

        #endregion

        #region Initialization

        private void InitializeRequestData()
        {
            // The generic argument fixes the runtime type that EventReason and PaymentRequestFor
            // expect; their as casts give null for any other type, and the first member access on
            // data would then throw NullReferenceException.
            TD = CreateDispatchData<PredeterminationRequestData>();
        }

        #endregion

        #region RequestChiroPhysioBase Methods

        /// <summary>
        /// Sets the billed total before the payment request section is opened, so the total is
        /// written outside that section rather than inside it.
        /// </summary>
        protected override void AddCustomFieldsToTelusApi(_Api telusApi)
        {
            // Total amount
            telusApi.setValue("TOTAL_BILLED_AMOUNT_VALUE", TD.TOTAL_BILLED_AMOUNT_VALUE);

            // Payment request section
            PaymentRequestFor(telusApi);
        }

        /// <summary>
        /// Writes one bracketed event reason section holding a reason code and its code system,
        /// read from the same cast data object.
        /// </summary>
        protected virtual void EventReason(_Api telusApi)
        {
            PredeterminationRequestData data = TD as PredeterminationRequestData;

            // EVENT_REASON__Section
            telusApi.addSection(data.EVENT_REASON__Section);
            telusApi.setValue("EVENT_REASON_CD", data.EVENT_REASON_CD);
            telusApi.setValue("EVENT_REASON_CD_SYS", data.EVENT_REASON_CD_SYS);
            telusApi.endSection(data.EVENT_REASON__Section);
        }

        /// <summary>
        /// Opens the payment request and then the invoice group, writes the primary policy, the
        /// optional second policy, the line items and the optional override inside the group, and
        /// closes the group and request last; virtual, so a subclass can replace the whole layout.
        /// </summary>
        protected virtual void PaymentRequestFor(_Api telusApi)
        {
            PredeterminationRequestData data = TD as PredeterminationRequestData;

            #region PAYMENT_REQUEST_FOR__Section

            telusApi.addSection(data.PAYMENT_REQUEST_FOR__Section);

            #region INVOICE_ELEMENT_GROUP__Section

            // The invoice group stays open until the closing calls at the end, so every policy,
            // line item and override below is written inside it.
            telusApi.addSection(data.INVOICE_ELEMENT_GROUP__Section);
            telusApi.setValue("INVOICE_GROUPING_IDENTIFIERS_ROOT", data.INVOICE_GROUPING_IDENTIFIERS_ROOT);
            telusApi.setValue("INVOICE_GROUPING_IDENTIFIERS_EXT", data.INVOICE_GROUPING_IDENTIFIERS_EXT);
            telusApi.setValue("INVOICE_TYPE_CD", data.INVOICE_TYPE_CD);
            telusApi.setValue("INVOICE_TYPE_CD_SYS", data.INVOICE_TYPE_CD_SYS);
            telusApi.setValue("INVOICE_SUBTOTAL_VALUE", data.INVOICE_SUBTOTAL_VALUE);

            #region POLICY__Section

            // The primary policy section opens here and stays open through the policy type,
            // patient name, gender, birth date, relationship, policy holder, carrier and incident
            // sections, which all nest inside it.
            telusApi.addSection(data.POLICY__Section);
            telusApi.setValue("POLICY_ID_ROOT", data.POLICY_ID_ROOT);
            telusApi.setValue("POLICY_ID_EXT", data.POLICY_ID_EXT);
            // If either part is null or empty, the null-flavor value is written instead of a
            // partial identifier; for example a set root with an empty extension writes only
            // COVERED_PARTY_IDENTIFIER_NULL_FLAVOR.
            if (string.IsNullOrEmpty(data.COVERED_PARTY_IDENTIFIER_ROOT) || string.IsNullOrEmpty(data.COVERED_PARTY_IDENTIFIER_EXT))
            {
                telusApi.setValue("COVERED_PARTY_IDENTIFIER_NULL_FLAVOR", data.COVERED_PARTY_IDENTIFIER_NULL_FLAVOR);
            }
            else
            {
                telusApi.setValue("COVERED_PARTY_IDENTIFIER_ROOT", data.COVERED_PARTY_IDENTIFIER_ROOT);
                telusApi.setValue("COVERED_PARTY_IDENTIFIER_EXT", data.COVERED_PARTY_IDENTIFIER_EXT);
            }
            telusApi.setValue("RELATIONSHIP_TO_POLICY_HOLDER_CD", data.RELATIONSHIP_TO_POLICY_HOLDER_CD);
            telusApi.setValue("RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS", data.RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS);
            telusApi.setValue("PERSON_NAME_USE", data.PERSON_NAME_USE);
            telusApi.setValue("PERSON_NAME_FAMILY", data.PERSON_NAME_FAMILY);
            telusApi.setValue("PERSON_NAME_PREFIX", data.PERSON_NAME_PREFIX);

            #region PolicyType

            telusApi.addSection(data.POLICY_TYPE__Section);
            // The policy type code is a fixed literal rather than a data value; only its code
            // system comes from the data object.
            telusApi.setValue("POLICY_TYPE_CD", "EHCPOL");
            telusApi.setValue("POLICY_TYPE_CD_SYS", data.POLICY_TYPE_CD_SYS);
            telusApi.endSection(data.POLICY_TYPE__Section);

            #endregion

            #region PersonNameGiven

            telusApi.addSection(data.PERSON_NAME_GIVEN__Section);
            telusApi.setValue("PERSON_NAME_GIVEN_VALUE", data.PERSON_NAME_GIVEN_VALUE);
            telusApi.setValue("PERSON_NAME_GIVEN_QUALIFIER", data.PERSON_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(data.PERSON_NAME_GIVEN__Section);

            #endregion

            #region PERSON_GENDER__Section

            telusApi.addSection(data.PERSON_GENDER__Section);
            telusApi.setValue("PERSON_GENDER_CD", data.PERSON_GENDER_CD);
            telusApi.setValue("PERSON_GENDER_CD_SYS", data.PERSON_GENDER_CD_SYS);
            telusApi.endSection(data.PERSON_GENDER__Section);

            #endregion

            #region PERSON_DATE_OF_BIRTH__Section

            telusApi.addSection(data.PERSON_DATE_OF_BIRTH__Section);
            telusApi.setValue("PERSON_DATE_OF_BIRTH_VALUE", data.PERSON_DATE_OF_BIRTH_VALUE);
            telusApi.endSection(data.PERSON_DATE_OF_BIRTH__Section);

            #endregion

            // The personal relationship section is written only when the relationship code equals
            // the data's family-dependent value; for any other code it is left out.
            if (data.RELATIONSHIP_TO_POLICY_HOLDER_CD == data.RELATIONSHIP_TO_POLICY_HOLDER_CD__FamilyDependent)
            {
                #region PERSONAL_RELATIONSHIP

                telusApi.addSection(data.PERSONAL_RELATIONSHIP__Section);
                telusApi.setValue("PERSONAL_RELATIONSHIP_TYPE_CD", data.PERSONAL_RELATIONSHIP_TYPE_CD);
                telusApi.setValue("PERSONAL_RELATIONSHIP_TYPE_CD_SYS", data.PERSONAL_RELATIONSHIP_TYPE_CD_SYS);
                telusApi.endSection(data.PERSONAL_RELATIONSHIP__Section);

                #endregion
            }

            #region POLICY_HOLDER_IDENTIFICATION__Section

            // Policy holder identification wraps the identifier section and the policy holder
            // person section, which in turn wraps the given name and the optional birth date.
            telusApi.addSection(data.POLICY_HOLDER_IDENTIFICATION__Section);

            telusApi.addSection(data.POLICY_HOLDER_IDENTIFIER__Section);
            telusApi.setValue("POLICY_HOLDER_IDENTIFIER_ROOT", data.POLICY_HOLDER_IDENTIFIER_ROOT);
            telusApi.setValue("POLICY_HOLDER_IDENTIFIER_EXT", $"{data.POLICY_ID_EXT}.{PolicyHolderCertificateId}");
            telusApi.endSection(data.POLICY_HOLDER_IDENTIFIER__Section);

            telusApi.addSection(data.POLICY_HOLDER_PERSON__Section);
            telusApi.setValue("POLICY_HOLDER_NAME_USE", data.POLICY_HOLDER_NAME_USE);
            telusApi.setValue("POLICY_HOLDER_NAME_FAMILY", data.POLICY_HOLDER_NAME_FAMILY);
            telusApi.setValue("POLICY_HOLDER_NAME_PREFIX", data.POLICY_HOLDER_NAME_PREFIX);

            telusApi.addSection(data.POLICY_HOLDER_NAME_GIVEN__Section);
            telusApi.setValue("POLICY_HOLDER_NAME_GIVEN_VALUE", data.POLICY_HOLDER_NAME_GIVEN_VALUE);
            telusApi.setValue("POLICY_HOLDER_NAME_GIVEN_QUALIFIER", data.POLICY_HOLDER_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(data.POLICY_HOLDER_NAME_GIVEN__Section);

            // The policy holder birth date section is omitted entirely, not written empty, when
            // the value is null or empty.
            if (string.IsNullOrEmpty(data.POLICY_HOLDER_BIRTH_DATE_VALUE) == false)
            {
                telusApi.addSection(data.POLICY_HOLDER_BIRTH_DATE__Section);
                telusApi.setValue("POLICY_HOLDER_BIRTH_DATE_VALUE", data.POLICY_HOLDER_BIRTH_DATE_VALUE);
                telusApi.endSection(data.POLICY_HOLDER_BIRTH_DATE__Section);
            }

            telusApi.endSection(data.POLICY_HOLDER_PERSON__Section);

            telusApi.endSection(data.POLICY_HOLDER_IDENTIFICATION__Section);

            #endregion

            #region CARRIER_IDENTIFICATION__Section

            telusApi.addSection(data.CARRIER_IDENTIFICATION__Section);
            telusApi.setValue("CARRIER_ID_ROOT", data.CARRIER_ID_ROOT);
            telusApi.setValue("CARRIER_ID_EXT", data.CARRIER_ID_EXT);
            telusApi.setValue("CARRIER_NAME_VALUE", data.CARRIER_NAME_VALUE);
            telusApi.endSection(data.CARRIER_IDENTIFICATION__Section);

            #endregion

            #region INCIDENT_INFORMATION__Section

            // Whether the incident section appears depends only on INCIDENT_TYPE_CD being
            // non-empty; the date value is then written as it stands, even if empty.
            if (string.IsNullOrEmpty(data.INCIDENT_TYPE_CD) == false)
            {
                telusApi.addSection(data.INCIDENT_INFORMATION__Section);
                telusApi.setValue("INCIDENT_TYPE_CD", data.INCIDENT_TYPE_CD);
                telusApi.setValue("INCIDENT_TYPE_CD_SYS", data.INCIDENT_TYPE_CD_SYS);
                telusApi.setValue("INCIDENT_DATE_OR_TIME_VALUE", data.INCIDENT_DATE_OR_TIME_VALUE);
                telusApi.endSection(data.INCIDENT_INFORMATION__Section);
            }

            #endregion

            // Closes the primary policy, so a second policy, if any, opens as a sibling inside the
            // invoice group.
            telusApi.endSection(data.POLICY__Section);

            #endregion

            #region POLICY__Section__SecondInsurance

            // Runs only when the flag equals true. It reuses the primary block's section values
            // and field names, taking policy, covered party, relationship, policy holder
            // identifier, names, birth date and carrier from the __SecondInsurance values. Patient
            // name, gender, birth date, incident, qualifiers and code systems come from the shared
            // values. Unlike the primary block, it writes no policy type section.
            if (data.IS_SECOND_INSURANCE_EXIST == true)
            {
                telusApi.addSection(data.POLICY__Section);
                telusApi.setValue("POLICY_ID_ROOT", data.POLICY_ID_ROOT__SecondInsurance);
                telusApi.setValue("POLICY_ID_EXT", data.POLICY_ID_EXT__SecondInsurance);
                // Applies the same null-flavor rule as the primary policy, tested on the
                // second-insurance root and extension; the null-flavor value itself is shared.
                if (string.IsNullOrEmpty(data.COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance) || string.IsNullOrEmpty(data.COVERED_PARTY_IDENTIFIER_EXT__SecondInsurance))
                {
                    telusApi.setValue("COVERED_PARTY_IDENTIFIER_NULL_FLAVOR", data.COVERED_PARTY_IDENTIFIER_NULL_FLAVOR);
                }
                else
                {
                    telusApi.setValue("COVERED_PARTY_IDENTIFIER_ROOT", data.COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance);
                    telusApi.setValue("COVERED_PARTY_IDENTIFIER_EXT", data.COVERED_PARTY_IDENTIFIER_EXT__SecondInsurance);
                }
                telusApi.setValue("RELATIONSHIP_TO_POLICY_HOLDER_CD", data.RELATIONSHIP_TO_POLICY_HOLDER_CD__SecondInsurance);
                telusApi.setValue("RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS", data.RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS);
                telusApi.setValue("PERSON_NAME_USE", data.PERSON_NAME_USE);
                telusApi.setValue("PERSON_NAME_FAMILY", data.PERSON_NAME_FAMILY);
                telusApi.setValue("PERSON_NAME_PREFIX", data.PERSON_NAME_PREFIX);

                telusApi.addSection(data.PERSON_NAME_GIVEN__Section);
                telusApi.setValue("PERSON_NAME_GIVEN_VALUE", data.PERSON_NAME_GIVEN_VALUE);
                telusApi.setValue("PERSON_NAME_GIVEN_QUALIFIER", data.PERSON_NAME_GIVEN_QUALIFIER);
                telusApi.endSection(data.PERSON_NAME_GIVEN__Section);

                #region PERSON_GENDER__Section

                telusApi.addSection(data.PERSON_GENDER__Section);
                telusApi.setValue("PERSON_GENDER_CD", data.PERSON_GENDER_CD);
                telusApi.setValue("PERSON_GENDER_CD_SYS", data.PERSON_GENDER_CD_SYS);
                telusApi.endSection(data.PERSON_GENDER__Section);

                #endregion

                telusApi.addSection(data.PERSON_DATE_OF_BIRTH__Section);
                telusApi.setValue("PERSON_DATE_OF_BIRTH_VALUE", data.PERSON_DATE_OF_BIRTH_VALUE);
                telusApi.endSection(data.PERSON_DATE_OF_BIRTH__Section);

                // Compares the second relationship code against the same family-dependent value
                // used for the primary policy.
                if (data.RELATIONSHIP_TO_POLICY_HOLDER_CD__SecondInsurance == data.RELATIONSHIP_TO_POLICY_HOLDER_CD__FamilyDependent)
                {
                    #region PERSONAL_RELATIONSHIP

                    telusApi.addSection(data.PERSONAL_RELATIONSHIP__Section);
                    telusApi.setValue("PERSONAL_RELATIONSHIP_TYPE_CD", data.PERSONAL_RELATIONSHIP_TYPE_CD__SecondInsurance);
                    telusApi.setValue("PERSONAL_RELATIONSHIP_TYPE_CD_SYS", data.PERSONAL_RELATIONSHIP_TYPE_CD_SYS);
                    telusApi.endSection(data.PERSONAL_RELATIONSHIP__Section);

                    #endregion
                }

                #region POLICY_HOLDER_IDENTIFICATION__Section

                telusApi.addSection(data.POLICY_HOLDER_IDENTIFICATION__Section);

                telusApi.addSection(data.POLICY_HOLDER_IDENTIFIER__Section);
                telusApi.setValue("POLICY_HOLDER_IDENTIFIER_ROOT", data.POLICY_HOLDER_IDENTIFIER_ROOT__SecondInsurance);
                // Uses the same dot join as the primary policy, built from the second policy
                // extension and the second certificate id.
                telusApi.setValue("POLICY_HOLDER_IDENTIFIER_EXT", $"{data.POLICY_ID_EXT__SecondInsurance}.{PolicyHolderCertificateId__SecondInsurance}");
                telusApi.endSection(data.POLICY_HOLDER_IDENTIFIER__Section);

                telusApi.addSection(data.POLICY_HOLDER_PERSON__Section);
                telusApi.setValue("POLICY_HOLDER_NAME_USE", data.POLICY_HOLDER_NAME_USE);
                telusApi.setValue("POLICY_HOLDER_NAME_FAMILY", data.POLICY_HOLDER_NAME_FAMILY__SecondInsurance);
                telusApi.setValue("POLICY_HOLDER_NAME_PREFIX", data.POLICY_HOLDER_NAME_PREFIX__SecondInsurance);

                telusApi.addSection(data.POLICY_HOLDER_NAME_GIVEN__Section);
                telusApi.setValue("POLICY_HOLDER_NAME_GIVEN_VALUE", data.POLICY_HOLDER_NAME_GIVEN_VALUE__SecondInsurance);
                telusApi.setValue("POLICY_HOLDER_NAME_GIVEN_QUALIFIER", data.POLICY_HOLDER_NAME_GIVEN_QUALIFIER);
                telusApi.endSection(data.POLICY_HOLDER_NAME_GIVEN__Section);

                if (string.IsNullOrEmpty(data.POLICY_HOLDER_BIRTH_DATE_VALUE__SecondInsurance) == false)
                {
                    telusApi.addSection(data.POLICY_HOLDER_BIRTH_DATE__Section);
                    telusApi.setValue("POLICY_HOLDER_BIRTH_DATE_VALUE", data.POLICY_HOLDER_BIRTH_DATE_VALUE__SecondInsurance);
                    telusApi.endSection(data.POLICY_HOLDER_BIRTH_DATE__Section);
                }

                telusApi.endSection(data.POLICY_HOLDER_PERSON__Section);

                telusApi.endSection(data.POLICY_HOLDER_IDENTIFICATION__Section);

                #endregion

                #region CARRIER_IDENTIFICATION__Section

                telusApi.addSection(data.CARRIER_IDENTIFICATION__Section);
                telusApi.setValue("CARRIER_ID_ROOT", data.CARRIER_ID_ROOT__SecondInsurance);
                telusApi.setValue("CARRIER_ID_EXT", data.CARRIER_ID_EXT__SecondInsurance);
                telusApi.setValue("CARRIER_NAME_VALUE", data.CARRIER_NAME_VALUE__SecondInsurance);
                telusApi.endSection(data.CARRIER_IDENTIFICATION__Section);

                #endregion

                #region INCIDENT_INFORMATION__Section

                // Incident details come from the shared values, so when present they appear
                // identically under both policies.
                if (string.IsNullOrEmpty(data.INCIDENT_TYPE_CD) == false)
                {
                    telusApi.addSection(data.INCIDENT_INFORMATION__Section);
                    telusApi.setValue("INCIDENT_TYPE_CD", data.INCIDENT_TYPE_CD);
                    telusApi.setValue("INCIDENT_TYPE_CD_SYS", data.INCIDENT_TYPE_CD_SYS);
                    telusApi.setValue("INCIDENT_DATE_OR_TIME_VALUE", data.INCIDENT_DATE_OR_TIME_VALUE);
                    telusApi.endSection(data.INCIDENT_INFORMATION__Section);
                }

                #endregion

                telusApi.endSection(data.POLICY__Section);
            }

            #endregion

            #region INVOICE_ELEMENT

            // Each item writes itself into the still-open invoice group and receives the invoice
            // grouping extension; with no items queued, nothing is written between the policies
            // and the override.
            foreach (PredeterminationRequestChiroPhysioLineItem i in _lineItems)
            {
                i.FillInLineItem(telusApi, TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
            }

            #endregion

            #region INVOICE_OVERRIDE__Section

            // Only a null code skips the override; unlike the IsNullOrEmpty checks above, an empty
            // string still writes the section together with its note subsection.
            if (data.INVOICE_OVERRIDE_CODE_CD != null)
            {
                telusApi.addSection(data.INVOICE_OVERRIDE__Section);
                telusApi.setValue("INVOICE_OVERRIDE_CODE_CD", data.INVOICE_OVERRIDE_CODE_CD);
                telusApi.setValue("INVOICE_OVERRIDE_CODE_CD_SYS", data.INVOICE_OVERRIDE_CODE_CD_SYS);

                telusApi.addSection(data.INVOICE_OVERRIDE_NOTE__Section);
                telusApi.setValue("INVOICE_OVERRIDE_NOTE_CONTENT", data.INVOICE_OVERRIDE_NOTE_CONTENT);
                telusApi.endSection(data.INVOICE_OVERRIDE_NOTE__Section);

                telusApi.endSection(data.INVOICE_OVERRIDE__Section);
            }

            #endregion

            // Closes the invoice group and, below, the payment request, matching the two opening
            // calls at the top in reverse order.
            telusApi.endSection(data.INVOICE_ELEMENT_GROUP__Section);

            #endregion

            telusApi.endSection(data.PAYMENT_REQUEST_FOR__Section);

            #endregion
        }

        /// <summary>
        /// Queues an item for the next request build, so items must be added before that build to
        /// be included; there is no duplicate check, so adding the same item twice writes it twice.
        /// </summary>
        public void AddLineItem(PredeterminationRequestChiroPhysioLineItem item)
        {
            _lineItems.Add(item);
        }

        #endregion
    }
}
