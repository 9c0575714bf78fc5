/*
 * Copies a predetermination response from the _Api section reader into two places: the
 * PredeterminationResponseData held in RD and the LineItems dictionary. ReadCustomFieldsToTelusApi
 * runs three readers in a fixed order. The first two each fill one value. ReadPaymentReason walks
 * the deep PAYMENT_REASON tree and hands each top-level COMPONENT_INVOICE_ELEMENT to ReadLineItem,
 * which returns a new line item that is then keyed into LineItems. Every section is read the same
 * way: loop while hasNextSection finds another section of a name, call WriteMultipleSectionsLog
 * once the counter exceeds one, and copy named values with getValue. Scalar fields of single
 * nested objects are overwritten on each repeat. REQUIRED_ACTION,
 * ADJUDICATION_AND_INFORMATION_CODES and nested COMPONENT_INVOICE_ELEMENT sections instead get a
 * new object per pass, which is appended to a list.
 */
using static eClaimsAPI.Api;
using EClaimsLib.Model;
using EClaimsLib.Model.Predetermination;
using System;
using System.Collections.Generic;

namespace EClaimsLib
{
    /// <summary>
    /// Result type for a predetermination response: RD carries the response-level data, and
    /// LineItems holds one entry per top-level component invoice element. Both are filled as side
    /// effects of ReadCustomFieldsToTelusApi. Nothing in this class clears either of them, so
    /// reading a second response into the same instance adds to the first one's lists and continues
    /// the LineItems numbering where it stopped.
    /// </summary>
    public class PredeterminationResultChiroPhysio : ResultChiroPhysioBase
    {
        /// <summary>
        /// Keys are the one-based position of each COMPONENT_INVOICE_ELEMENT across all
        /// PAYMENT_REASON sections, as strings: "1", "2", "3" and so on. Dictionary.Add throws
        /// ArgumentException if a key is already present, so keys must stay unique across
        /// everything added.
        /// </summary>
        public Dictionary<String, PredeterminationResultChiroPhysioLineItem> LineItems = new Dictionary<String, PredeterminationResultChiroPhysioLineItem>();

        /// <summary>
        /// Puts a PredeterminationResponseData into RD when the object is built. Each reader below
        /// casts base.RD to that type, and this assignment is what lets those casts succeed. If RD
        /// later held an object of another type, the cast at the top of each reader would throw
        /// InvalidCastException before any section is read.
        /// </summary>
        public PredeterminationResultChiroPhysio()
        {
            this.RD = new PredeterminationResponseData();
        }

        /// <summary>
        /// Hook that fills the predetermination-specific parts of the result. It runs the three
        /// readers one after another, and each one loops over every section of its own name before
        /// returning. A reader whose section is absent leaves its part of RD as it was, because its
        /// loop body never runs.
        /// </summary>
        protected override void ReadCustomFieldsToTelusApi(_Api telusApi)
        {
            ReadPaymentIntentDateTime(telusApi);
            ReadTotalIntentPaymentAmount(telusApi);
            // Reading the PAYMENT_REASON sections also fills LineItems, because ReadPaymentReason
            // is the one method in this class that calls ReadLineItem and adds to the dictionary.
            ReadPaymentReason(telusApi);
        }

        /// <summary>
        /// Copies the intent date and time into RD.PAYMENT_INTENT_DATE_TIME, exactly as getValue
        /// returns it; no parsing happens here. When sections repeat, each pass overwrites the same
        /// field. With two sections carrying values A then B, the field ends as B.
        /// </summary>
        private void ReadPaymentIntentDateTime(_Api telusApi)
        {
            // The cast reaches the predetermination-specific members of RD and throws
            // InvalidCastException if RD holds any other type.
            PredeterminationResponseData RD = (PredeterminationResponseData)base.RD;
            int count = 0;
            // Nothing in the body breaks out of this loop; it ends when hasNextSection returns
            // false. With no PAYMENT_INTENT_DATE_TIME section present, the field is left
            // untouched.
            while (telusApi.hasNextSection("PAYMENT_INTENT_DATE_TIME"))
            {
                // WriteMultipleSectionsLog is called once the counter exceeds one. No break
                // follows the call, so the section's value is still read and stored below.
                if (count > 1)
                {
                    WriteMultipleSectionsLog("PAYMENT_INTENT_DATE_TIME");
                }
                RD.PAYMENT_INTENT_DATE_TIME.PAYMENT_INTENT_DATE_TIME_VALUE = telusApi.getValue("PAYMENT_INTENT_DATE_TIME_VALUE");
                count++;
            }
        }

        /// <summary>
        /// Same pattern as ReadPaymentIntentDateTime, applied to the total intent payment amount.
        /// The amount is stored exactly as getValue returns it, so no numeric check, conversion or
        /// rounding happens at this point.
        /// </summary>
        private void ReadTotalIntentPaymentAmount(_Api telusApi)
        {
            PredeterminationResponseData RD = (PredeterminationResponseData)base.RD;
            int count = 0;
            // With several TOTAL_INTENT_PAYMENT_AMOUNT sections, the one read last is the amount
            // left in RD. Earlier ones are overwritten, and the log call is the only record of the
            // extra sections kept here.
            while (telusApi.hasNextSection("TOTAL_INTENT_PAYMENT_AMOUNT"))
            {
                if (count > 1)
                {
                    WriteMultipleSectionsLog("TOTAL_INTENT_PAYMENT_AMOUNT");
                }
                RD.TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE = telusApi.getValue("TOTAL_INTENT_PAYMENT_AMOUNT_VALUE");
                count++;
            }
        }

        /// <summary>
        /// Walks every PAYMENT_REASON section. Inside each, it reads a fixed sequence of child
        /// sections: ADJUDICATOR, POLICY, COMPONENT_INVOICE_ELEMENT, REQUIRED_ACTION,
        /// SUBMITTED_INVOICE_ELEMENT_REFERENCE and ADJUDICATION_AND_INFORMATION_CODES. All of them
        /// write into the one RD.PAYMENT_REASON object, where scalars are overwritten per section
        /// while lists grow. For example, with two PAYMENT_REASON sections that have one
        /// REQUIRED_ACTION each, PAID_AMOUNT_VALUE ends with the second section's value, but
        /// REQUIRED_ACTION holds two entries, one from each section.
        /// </summary>
        private void ReadPaymentReason(_Api telusApi)
        {
            PredeterminationResponseData RD = (PredeterminationResponseData)base.RD;
            // count tracks PAYMENT_REASON sections. The child loops use their own counters, reset
            // before each sibling loop, so the count for one child name never carries into the
            // check for the next.
            int count = 0;
            while (telusApi.hasNextSection("PAYMENT_REASON"))
            {
                if (count > 1)
                {
                    WriteMultipleSectionsLog("PAYMENT_REASON");
                }
                // These seven PAYMENT_REASON values are read before any child loop runs. A later
                // PAYMENT_REASON section replaces all seven, because each assignment is
                // unconditional and stores whatever getValue returns for that name.
                RD.PAYMENT_REASON.ADJUDICATED_RESULTS_IDENTIFIER_ROOT = telusApi.getValue("ADJUDICATED_RESULTS_IDENTIFIER_ROOT");
                RD.PAYMENT_REASON.ADJUDICATED_RESULTS_IDENTIFIER_EXT = telusApi.getValue("ADJUDICATED_RESULTS_IDENTIFIER_EXT");
                RD.PAYMENT_REASON.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                RD.PAYMENT_REASON.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                RD.PAYMENT_REASON.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                RD.PAYMENT_REASON.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE = telusApi.getValue("STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE");
                RD.PAYMENT_REASON.PAID_AMOUNT_VALUE = telusApi.getValue("PAID_AMOUNT_VALUE");
                // sec_count is reused for each direct child of PAYMENT_REASON in turn, and every
                // reuse is preceded by a reset to zero.
                int sec_count = 0;
                // ADJUDICATOR maps to a single object. With more than one ADJUDICATOR section, the
                // last one's date and identifier root and extension are the values that remain.
                while (telusApi.hasNextSection("ADJUDICATOR"))
                {
                    if (sec_count > 1)
                    {
                        WriteMultipleSectionsLog("ADJUDICATOR");
                    }
                    // Date and adjudicator identifier come straight from getValue with no
                    // conversion, like every value copied in this method.
                    RD.PAYMENT_REASON.ADJUDICATOR.ADJUDICATION_DATE_TIME_VALUE = telusApi.getValue("ADJUDICATION_DATE_TIME_VALUE");
                    RD.PAYMENT_REASON.ADJUDICATOR.ADJUDICATOR_ID_ROOT = telusApi.getValue("ADJUDICATOR_ID_ROOT");
                    RD.PAYMENT_REASON.ADJUDICATOR.ADJUDICATOR_ID_EXT = telusApi.getValue("ADJUDICATOR_ID_EXT");
                    // CARRIER is read inside each ADJUDICATOR pass, so its fields come from the
                    // carrier sections found while that adjudicator is being read. A later
                    // ADJUDICATOR pass that has carriers overwrites them.
                    int sec_sec_count = 0;
                    while (telusApi.hasNextSection("CARRIER"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("CARRIER");
                        }
                        // The carrier identifier root and extension are written as a pair. A
                        // second CARRIER section replaces both, even if its extension differs and
                        // its root does not.
                        RD.PAYMENT_REASON.ADJUDICATOR.CARRIER.ADJUDICATOR_INSURANCE_CARRIER_ID_ROOT = telusApi.getValue("ADJUDICATOR_INSURANCE_CARRIER_ID_ROOT");
                        RD.PAYMENT_REASON.ADJUDICATOR.CARRIER.ADJUDICATOR_INSURANCE_CARRIER_ID_EXT = telusApi.getValue("ADJUDICATOR_INSURANCE_CARRIER_ID_EXT");
                        sec_sec_count++;
                    }
                    sec_count++;
                }
                // Reset so the POLICY check counts POLICY sections alone, rather than continuing
                // from the ADJUDICATOR count.
                sec_count = 0;
                // POLICY is also a single object. Its eight scalar fields are read first, then its
                // four child sections in this order: POLICY_TYPE, PERSONAL_RELATIONSHIP,
                // POLICY_HOLDER_IDENTIFICATION and CARRIER_IDENTIFICATION.
                while (telusApi.hasNextSection("POLICY"))
                {
                    if (sec_count > 1)
                    {
                        WriteMultipleSectionsLog("POLICY");
                    }
                    // Each coded value in this model comes as a code, a code system and an
                    // original text (the CD, CD_SYS and ORIG suffixes). They are copied side by
                    // side, so a repeat section replaces all three together.
                    RD.PAYMENT_REASON.POLICY.COB_SEQUENCE_AS_ADJUDICATED_VALUE = telusApi.getValue("COB_SEQUENCE_AS_ADJUDICATED_VALUE");
                    RD.PAYMENT_REASON.POLICY.POLICY_ID_ROOT = telusApi.getValue("POLICY_ID_ROOT");
                    RD.PAYMENT_REASON.POLICY.POLICY_ID_EXT = telusApi.getValue("POLICY_ID_EXT");
                    RD.PAYMENT_REASON.POLICY.COVERED_PARTY_IDENTIFIER_ROOT = telusApi.getValue("COVERED_PARTY_IDENTIFIER_ROOT");
                    RD.PAYMENT_REASON.POLICY.COVERED_PARTY_IDENTIFIER_EXT = telusApi.getValue("COVERED_PARTY_IDENTIFIER_EXT");
                    RD.PAYMENT_REASON.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_CD = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_CD");
                    RD.PAYMENT_REASON.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS");
                    RD.PAYMENT_REASON.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_ORIG = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_ORIG");
                    // sec_sec_count serves the four POLICY children in turn and is zeroed before
                    // each of the later three.
                    int sec_sec_count = 0;
                    // POLICY_TYPE keeps one value and its code system, and a repeat overwrites
                    // both together.
                    while (telusApi.hasNextSection("POLICY_TYPE"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("POLICY_TYPE");
                        }
                        RD.PAYMENT_REASON.POLICY.POLICY_TYPE.POLICY_TYPE_VALUE = telusApi.getValue("POLICY_TYPE_VALUE");
                        RD.PAYMENT_REASON.POLICY.POLICY_TYPE.POLICY_TYPE_CD_SYS = telusApi.getValue("POLICY_TYPE_CD_SYS");
                        sec_sec_count++;
                    }
                    sec_sec_count = 0;
                    // PERSONAL_RELATIONSHIP fills the code, code system and original text of one
                    // relationship. As with the other singular children, the last section read
                    // wins.
                    while (telusApi.hasNextSection("PERSONAL_RELATIONSHIP"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("PERSONAL_RELATIONSHIP");
                        }
                        RD.PAYMENT_REASON.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_CD = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_CD");
                        RD.PAYMENT_REASON.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_CD_SYS = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_CD_SYS");
                        RD.PAYMENT_REASON.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_ORIG = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_ORIG");
                        sec_sec_count++;
                    }
                    sec_sec_count = 0;
                    // POLICY_HOLDER_IDENTIFICATION has no values of its own here. Each pass only
                    // drives the two child loops, one for the identifier and one for the person.
                    while (telusApi.hasNextSection("POLICY_HOLDER_IDENTIFICATION"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("POLICY_HOLDER_IDENTIFICATION");
                        }
                        // Third-level counter, reset between the identifier loop and the person
                        // loop.
                        int sec_sec_sec_count = 0;
                        // Identifier root and extension for the policy holder; a repeat overwrites
                        // the pair.
                        while (telusApi.hasNextSection("POLICY_HOLDER_IDENTIFIER"))
                        {
                            if (sec_sec_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("POLICY_HOLDER_IDENTIFIER");
                            }
                            RD.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_ROOT = telusApi.getValue("POLICY_HOLDER_IDENTIFIER_ROOT");
                            RD.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_EXT = telusApi.getValue("POLICY_HOLDER_IDENTIFIER_EXT");
                            sec_sec_sec_count++;
                        }
                        sec_sec_sec_count = 0;
                        // POLICY_HOLDER_PERSON reads the family name and prefix directly. It then
                        // reads the given name and the birth date from their own child sections,
                        // each counted with g_sec_count.
                        while (telusApi.hasNextSection("POLICY_HOLDER_PERSON"))
                        {
                            if (sec_sec_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("POLICY_HOLDER_PERSON");
                            }
                            RD.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_FAMILY = telusApi.getValue("POLICY_HOLDER_NAME_FAMILY");
                            RD.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_PREFIX = telusApi.getValue("POLICY_HOLDER_NAME_PREFIX");
                            // g_sec_count is the fourth-level counter. It restarts for each
                            // POLICY_HOLDER_PERSON pass and again before the birth date loop.
                            int g_sec_count = 0;
                            while (telusApi.hasNextSection("POLICY_HOLDER_NAME_GIVEN"))
                            {
                                if (g_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("POLICY_HOLDER_NAME_GIVEN");
                                }
                                // The given name is a child section and not a plain value of the
                                // person, so it is read only if a POLICY_HOLDER_NAME_GIVEN section
                                // follows. A second one replaces the first.
                                RD.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_GIVEN.POLICY_HOLDER_NAME_GIVEN_VALUE = telusApi.getValue("POLICY_HOLDER_NAME_GIVEN_VALUE");
                                g_sec_count++;
                            }
                            g_sec_count = 0;
                            while (telusApi.hasNextSection("POLICY_HOLDER_BIRTH_DATE"))
                            {
                                if (g_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("POLICY_HOLDER_BIRTH_DATE");
                                }
                                // The birth date is stored as text from getValue, with no date
                                // parsing at this point.
                                RD.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_BIRTH_DATE.POLICY_HOLDER_BIRTH_DATE_VALUE = telusApi.getValue("POLICY_HOLDER_BIRTH_DATE_VALUE");
                                g_sec_count++;
                            }
                            sec_sec_sec_count++;
                        }
                        sec_sec_count++;
                    }
                    sec_sec_count = 0;
                    // CARRIER_IDENTIFICATION is the last POLICY child. Its carrier identifier root
                    // and extension are stored under POLICY, apart from the ADJUDICATOR's CARRIER
                    // fields read earlier.
                    while (telusApi.hasNextSection("CARRIER_IDENTIFICATION"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("CARRIER_IDENTIFICATION");
                        }
                        RD.PAYMENT_REASON.POLICY.CARRIER_IDENTIFICATION.CARRIER_ID_ROOT = telusApi.getValue("CARRIER_ID_ROOT");
                        RD.PAYMENT_REASON.POLICY.CARRIER_IDENTIFICATION.CARRIER_ID_EXT = telusApi.getValue("CARRIER_ID_EXT");
                        sec_sec_count++;
                    }
                    sec_count++;
                }
                // Reset before the component loop. This counter only drives the multiple-sections
                // log and plays no part in the LineItems key.
                sec_count = 0;
                // Each component invoice element becomes a separate line item. The key is
                // LineItems.Count + 1, taken before the Add: the first element gets "1" and the
                // second gets "2".
                while (telusApi.hasNextSection("COMPONENT_INVOICE_ELEMENT"))
                {
                    if (sec_count > 1)
                    {
                        WriteMultipleSectionsLog("COMPONENT_INVOICE_ELEMENT");
                    }
                    // ReadLineItem starts from a new PredeterminationResultChiroPhysioLineItem on
                    // each call, so no values carry over from the previous component element into
                    // this one.
                    PredeterminationResultChiroPhysioLineItem LineItem = this.ReadLineItem(telusApi);
                    // The key follows the number of items already added, so it keeps counting
                    // across PAYMENT_REASON sections and stays unique.
                    LineItems.Add(String.Format("{0}", LineItems.Count + 1), LineItem);
                    sec_count++;
                }
                sec_count = 0;
                // REQUIRED_ACTION differs from the singular sections above. Each pass builds a new
                // REQUIRED_ACTION and appends it, so every occurrence is kept in the order read
                // instead of the last one overwriting the rest.
                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                {
                    // Created at the top of the pass so its identifier, description and form
                    // fields are written into this action, not into one filled by a previous pass.
                    Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                    if (sec_count > 1)
                    {
                        WriteMultipleSectionsLog("REQUIRED_ACTION");
                    }
                    // Actions directly under PAYMENT_REASON read only the code, code system and
                    // original text. REQUIRED_ACTION_NEGATION_INDICATOR is not assigned here,
                    // unlike the actions nested in adjudication codes further down.
                    requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                    requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                    requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                    // RA_sec_count counts the action's children and restarts at zero before each
                    // of its three child loops.
                    int RA_sec_count = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                        }
                        // Identifier sections overwrite one root and extension pair on this
                        // action, so several identifiers leave only the last.
                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                        RA_sec_count++;
                    }
                    RA_sec_count = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                        }
                        // A repeated description section replaces the content read before it;
                        // descriptions are not concatenated.
                        requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                        RA_sec_count++;
                    }
                    RA_sec_count = 0;
                    // TO_BE_SPECIFIED_ON holds no values of its own. Each pass only reads
                    // FORM_TYPE children, so the action's form code value and code system end as
                    // those of the last FORM_TYPE seen for it.
                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                        }
                        int RA_sec_sec_count = 0;
                        while (telusApi.hasNextSection("FORM_TYPE"))
                        {
                            if (RA_sec_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("FORM_TYPE");
                            }
                            // The form code goes into the same nested FORM_TYPE object on every
                            // pass, whichever TO_BE_SPECIFIED_ON section it came from.
                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                            RA_sec_sec_count++;
                        }
                        RA_sec_count++;
                    }
                    sec_count++;

                    // Appended after all its child sections are read. RD.PAYMENT_REASON is one
                    // object for the whole response, so actions from every PAYMENT_REASON section
                    // end up together in this list. Two sections with two actions each give four
                    // entries.
                    RD.PAYMENT_REASON.REQUIRED_ACTION.Add(requiredAction);
                }
                sec_count = 0;
                // SUBMITTED_INVOICE_ELEMENT_REFERENCE is singular under PAYMENT_REASON: one
                // invoice group object and one element-details object, both overwritten by any
                // repeat.
                while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_REFERENCE"))
                {
                    if (sec_count > 1)
                    {
                        WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                    }
                    int sec_sec_count = 0;
                    while (telusApi.hasNextSection("SUBMITTED_INVOICE_GROUP"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("SUBMITTED_INVOICE_GROUP");
                        }
                        // These reads use some of the same field names as the PAYMENT_REASON
                        // values above, such as INVOICE_TYPE_CD. They are made inside the
                        // SUBMITTED_INVOICE_GROUP loop, though, and stored on the group object, so
                        // the two sets land in different fields of RD.
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_GROUPING_IDENTIFIER_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_ROOT");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_GROUPING_IDENTIFIER_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_EXT");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
                        sec_sec_count++;
                    }
                    sec_sec_count = 0;
                    // Details of the submitted line: identifier pair, product or service code
                    // triple and line amount. A later details section overwrites each of these.
                    while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_DETAILS"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_DETAILS");
                        }
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_ORIG");
                        RD.PAYMENT_REASON.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE");
                        sec_sec_count++;
                    }
                    sec_count++;
                }
                sec_count = 0;
                // ADJUDICATION_AND_INFORMATION_CODES is a list. Each pass builds a fresh holder,
                // fills its reason and information parts, and appends it, so three such sections
                // give three entries.
                while (telusApi.hasNextSection("ADJUDICATION_AND_INFORMATION_CODES"))
                {
                    // The holder is created before its child loops so that reason and information
                    // values read in this pass stay together in one entry.
                    Model.Predetermination.ADJUDICATION_AND_INFORMATION_CODES tmpAAIL = new Model.Predetermination.ADJUDICATION_AND_INFORMATION_CODES();
                    if (sec_count > 1)
                    {
                        WriteMultipleSectionsLog("ADJUDICATION_AND_INFORMATION_CODES");
                    }
                    int AAIL_sec_count = 0;
                    // Within one holder, ADJUDICATION_RESULT_REASON is a single object whose four
                    // values are overwritten by repeats. The REQUIRED_ACTION sections inside it
                    // are appended to the reason's own list.
                    while (telusApi.hasNextSection("ADJUDICATION_RESULT_REASON"))
                    {
                        if (AAIL_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("ADJUDICATION_RESULT_REASON");
                        }
                        // The reason code triple and its free-text details are copied as read,
                        // without looking the code up.
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD = telusApi.getValue("ADJUDICATION_REASON_CD");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD_SYS = telusApi.getValue("ADJUDICATION_REASON_CD_SYS");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_ORIG = telusApi.getValue("ADJUDICATION_REASON_ORIG");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_DETAILS_CONTENT = telusApi.getValue("ADJUDICATION_REASON_DETAILS_CONTENT");
                        int AAIL_ARR_sec_count = 0;
                        // Actions here go into the reason's list, not into
                        // RD.PAYMENT_REASON.REQUIRED_ACTION, so each action stays with the
                        // adjudication code it was read under.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                            if (AAIL_ARR_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("REQUIRED_ACTION");
                            }
                            // Actions nested under adjudication codes also read
                            // REQUIRED_ACTION_NEGATION_INDICATOR, ahead of the code fields.
                            requiredAction.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                            int RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                }
                                // Identifier, description and form type are read with the same
                                // steps as for the PAYMENT_REASON actions, each overwriting within
                                // this one action.
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                }
                                requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                }
                                int RA_sec_sec_count = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (RA_sec_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("FORM_TYPE");
                                    }
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                    RA_sec_sec_count++;
                                }
                                RA_sec_count++;
                            }
                            AAIL_ARR_sec_count++;

                            // Appended to the reason's list once identifier, description and form
                            // type are read. AAIL_ARR_sec_count is used only for the log check.
                            tmpAAIL.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Add(requiredAction);
                        }
                        AAIL_sec_count++;
                    }
                    AAIL_sec_count = 0;
                    // ADJUDICATION_RESULTS_INFORMATION mirrors the reason part with
                    // information-code fields. Its actions are collected in a separate list on the
                    // same holder.
                    while (telusApi.hasNextSection("ADJUDICATION_RESULTS_INFORMATION"))
                    {
                        if (AAIL_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("ADJUDICATION_RESULTS_INFORMATION");
                        }
                        // The information code triple and its details text are overwritten by a
                        // repeated information section, the same way the reason values are.
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD_SYS");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_ORIG = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_ORIG");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT = telusApi.getValue("ADJUDICATION_INFORMATION_DETAILS_CONTENT");
                        int AAIL_ARI_sec_count = 0;
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                            if (AAIL_ARI_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("REQUIRED_ACTION");
                            }
                            // Information-level actions also read the negation indicator, matching
                            // the reason-level ones.
                            requiredAction.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                            int RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                }
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                }
                                requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                }
                                int RA_sec_sec_count = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (RA_sec_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("FORM_TYPE");
                                    }
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                    RA_sec_sec_count++;
                                }
                                RA_sec_count++;
                            }
                            AAIL_ARI_sec_count++;

                            // Actions under the information part land in
                            // ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION, so one holder can
                            // carry two separate action lists.
                            tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Add(requiredAction);
                        }
                        AAIL_sec_count++;
                    }
                    sec_count++;

                    // The holder is added after both its parts are read. As with REQUIRED_ACTION
                    // above, entries from all PAYMENT_REASON sections share this one list.
                    RD.PAYMENT_REASON.ADJUDICATION_AND_INFORMATION_CODES.Add(tmpAAIL);
                }
                // count is raised at the end of the pass, after all child sections of this
                // PAYMENT_REASON have been read.
                count++;
            }
        }

        /// <summary>
        /// Builds one line item for a top-level component invoice element in two parts: first the
        /// ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM sections, then the ADJUDICATED_INVOICE sections.
        /// ReadPaymentReason calls it right after hasNextSection finds a COMPONENT_INVOICE_ELEMENT.
        /// It returns the item even when neither part is found, and the caller still adds that item
        /// to LineItems in the state it started in.
        /// </summary>
        protected PredeterminationResultChiroPhysioLineItem ReadLineItem(_Api telusApi)
        {
            // Everything below writes into this local, which is also the return value.
            PredeterminationResultChiroPhysioLineItem LineItem = new PredeterminationResultChiroPhysioLineItem();
            int sec_count = 0;
            // The element line item part is singular on the line item. A repeat overwrites its
            // scalar fields, while its REQUIRED_ACTION and ADJUDICATION_AND_INFORMATION_CODES
            // lists keep growing across repeats.
            while (telusApi.hasNextSection("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM"))
            {
                if (sec_count > 1)
                {
                    WriteMultipleSectionsLog("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM");
                }
                // Fourteen values describe the adjudicated line: identifier pair, product or
                // service code triple, unit quantity and unit, unit price with its denominator and
                // denominator unit, line amount, and result code triple. They are copied as
                // getValue returns them, without numeric conversion.
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT = telusApi.getValue("ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT = telusApi.getValue("ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_CD");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_VALUE = telusApi.getValue("ADJUDICATED_UNIT_QUANTITY_VALUE");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_UNIT = telusApi.getValue("ADJUDICATED_UNIT_QUANTITY_UNIT");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_AMOUNT = telusApi.getValue("ADJUDICATED_UNIT_PRICE_AMOUNT");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_DENOMINATOR = telusApi.getValue("ADJUDICATED_UNIT_PRICE_DENOMINATOR");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT = telusApi.getValue("ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD_SYS");
                LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_ORIG = telusApi.getValue("ADJUDICATION_RESULT_CODE_ORIG");
                // ec_sec_count is reused for the four children of the element line item:
                // FACTOR_NUMBER, REQUIRED_ACTION, SUBMITTED_INVOICE_ELEMENT_REFERENCE and
                // ADJUDICATION_AND_INFORMATION_CODES. It is reset before each one.
                int ec_sec_count = 0;
                // FACTOR_NUMBER carries one value, so a second factor section replaces the first.
                while (telusApi.hasNextSection("FACTOR_NUMBER"))
                {
                    if (ec_sec_count > 1)
                    {
                        WriteMultipleSectionsLog("FACTOR_NUMBER");
                    }
                    LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.FACTOR_NUMBER.FACTOR_NUMBER_VALUE = telusApi.getValue("FACTOR_NUMBER_VALUE");
                    ec_sec_count++;
                }
                ec_sec_count = 0;
                // Line-level actions are appended to this line item's own list. Like the actions
                // directly under PAYMENT_REASON, they are read without
                // REQUIRED_ACTION_NEGATION_INDICATOR.
                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                {
                    Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                    if (ec_sec_count > 1)
                    {
                        WriteMultipleSectionsLog("REQUIRED_ACTION");
                    }
                    requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                    requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                    requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                    int RA_sec_count = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                        }
                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                        RA_sec_count++;
                    }
                    RA_sec_count = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                        }
                        requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                        RA_sec_count++;
                    }
                    RA_sec_count = 0;
                    // The form type under TO_BE_SPECIFIED_ON is the only content of that section,
                    // and the last one read stays on the action.
                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                        }
                        int RA_sec_sec_count = 0;
                        while (telusApi.hasNextSection("FORM_TYPE"))
                        {
                            if (RA_sec_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("FORM_TYPE");
                            }
                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                            RA_sec_sec_count++;
                        }
                        RA_sec_count++;
                    }
                    ec_sec_count++;

                    // The action is added once its children are read, so two REQUIRED_ACTION
                    // sections on one element line item give two list entries.
                    LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.REQUIRED_ACTION.Add(requiredAction);
                }
                ec_sec_count = 0;
                // This submitted reference is stored on the line item, separately from the one
                // read under PAYMENT_REASON, and it is singular in the same way.
                while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_REFERENCE"))
                {
                    if (ec_sec_count > 1)
                    {
                        WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                    }
                    int sec_sec_count = 0;
                    while (telusApi.hasNextSection("SUBMITTED_INVOICE_GROUP"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("SUBMITTED_INVOICE_GROUP");
                        }
                        // Group identifier, invoice type triple and subtotal are overwritten
                        // together by a repeated SUBMITTED_INVOICE_GROUP section.
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_GROUPING_IDENTIFIER_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_ROOT");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_GROUPING_IDENTIFIER_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_EXT");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
                        sec_sec_count++;
                    }
                    sec_sec_count = 0;
                    while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_DETAILS"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_DETAILS");
                        }
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_ORIG");
                        LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE");
                        sec_sec_count++;
                    }
                    ec_sec_count++;
                }
                ec_sec_count = 0;
                // Adjudication codes attached to this element line item. Each section gets one
                // holder, appended to the line item's list, and its reason and information parts
                // are read as in ReadPaymentReason.
                while (telusApi.hasNextSection("ADJUDICATION_AND_INFORMATION_CODES"))
                {
                    Model.Predetermination.ADJUDICATION_AND_INFORMATION_CODES tmpAAIL = new Model.Predetermination.ADJUDICATION_AND_INFORMATION_CODES();
                    if (ec_sec_count > 1)
                    {
                        WriteMultipleSectionsLog("ADJUDICATION_AND_INFORMATION_CODES");
                    }
                    int AAIL_sec_count = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_RESULT_REASON"))
                    {
                        if (AAIL_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("ADJUDICATION_RESULT_REASON");
                        }
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD = telusApi.getValue("ADJUDICATION_REASON_CD");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD_SYS = telusApi.getValue("ADJUDICATION_REASON_CD_SYS");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_ORIG = telusApi.getValue("ADJUDICATION_REASON_ORIG");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_DETAILS_CONTENT = telusApi.getValue("ADJUDICATION_REASON_DETAILS_CONTENT");
                        int AAIL_ARR_sec_count = 0;
                        // Reason-level actions read the negation indicator as well as the code
                        // fields, then go into this holder's reason list.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                            if (AAIL_ARR_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("REQUIRED_ACTION");
                            }
                            requiredAction.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                            int RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                }
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                }
                                requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                }
                                int RA_sec_sec_count = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (RA_sec_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("FORM_TYPE");
                                    }
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                    RA_sec_sec_count++;
                                }
                                RA_sec_count++;
                            }
                            AAIL_ARR_sec_count++;

                            tmpAAIL.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Add(requiredAction);
                        }
                        AAIL_sec_count++;
                    }
                    AAIL_sec_count = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_RESULTS_INFORMATION"))
                    {
                        if (AAIL_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("ADJUDICATION_RESULTS_INFORMATION");
                        }
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD_SYS");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_ORIG = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_ORIG");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT = telusApi.getValue("ADJUDICATION_INFORMATION_DETAILS_CONTENT");
                        int AAIL_ARI_sec_count = 0;
                        // Information-level actions follow the same steps as reason-level ones but
                        // are appended to the information part's list.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                            if (AAIL_ARI_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("REQUIRED_ACTION");
                            }
                            requiredAction.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                            int RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                }
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                }
                                requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                }
                                int RA_sec_sec_count = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (RA_sec_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("FORM_TYPE");
                                    }
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                    RA_sec_sec_count++;
                                }
                                RA_sec_count++;
                            }
                            AAIL_ARI_sec_count++;

                            tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Add(requiredAction);
                        }
                        AAIL_sec_count++;
                    }
                    ec_sec_count++;

                    // Appended after both parts are read, so every
                    // ADJUDICATION_AND_INFORMATION_CODES section met in this element line item
                    // pass yields one entry.
                    LineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Add(tmpAAIL);
                }
                // sec_count counts element line item passes. It is reset next and reused for
                // ADJUDICATED_INVOICE.
                sec_count++;
            }
            // Second part of the line item: the adjudicated invoice. Its eight scalar values are
            // overwritten by repeats. Its nested component elements, actions and adjudication
            // codes are appended to lists.
            sec_count = 0;
            while (telusApi.hasNextSection("ADJUDICATED_INVOICE"))
            {
                if (sec_count > 1)
                {
                    WriteMultipleSectionsLog("ADJUDICATED_INVOICE");
                }
                // Some of these share names with PAYMENT_REASON values, such as PAID_AMOUNT_VALUE,
                // but they are read inside the ADJUDICATED_INVOICE loop and stored on this line
                // item, not on RD.
                LineItem.ADJUDICATED_INVOICE.ADJUDICATION_RESULTS_CODE_CD = telusApi.getValue("ADJUDICATION_RESULTS_CODE_CD");
                LineItem.ADJUDICATED_INVOICE.ADJUDICATION_RESULTS_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_RESULTS_CODE_CD_SYS");
                LineItem.ADJUDICATED_INVOICE.ADJUDICATION_RESULTS_CODE_ORIG = telusApi.getValue("ADJUDICATION_RESULTS_CODE_ORIG");
                LineItem.ADJUDICATED_INVOICE.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                LineItem.ADJUDICATED_INVOICE.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                LineItem.ADJUDICATED_INVOICE.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                LineItem.ADJUDICATED_INVOICE.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE = telusApi.getValue("STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE");
                LineItem.ADJUDICATED_INVOICE.PAID_AMOUNT_VALUE = telusApi.getValue("PAID_AMOUNT_VALUE");

                // Component elements nested in the adjudicated invoice are stored in
                // LineItem.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT, not in the LineItems
                // dictionary. Only the top-level ones read by ReadPaymentReason get dictionary
                // keys.
                int AI_CII_sec_count = 0;
                while (telusApi.hasNextSection("COMPONENT_INVOICE_ELEMENT"))
                {
                    // A new holder for each nested component element, so two nested elements give
                    // two separate list entries rather than one overwritten object.
                    Model.Predetermination.COMPONENT_INVOICE_ELEMENT tmpCIE = new Model.Predetermination.COMPONENT_INVOICE_ELEMENT();
                    if (AI_CII_sec_count > 1)
                    {
                        WriteMultipleSectionsLog("COMPONENT_INVOICE_ELEMENT");
                    }
                    int AI_CII_AIEL_sec_count = 0;
                    // The nested element's line item part is singular inside tmpCIE. It is filled
                    // with the same fourteen values as the line item's own part above, but written
                    // into tmpCIE instead of LineItem.
                    while (telusApi.hasNextSection("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM"))
                    {
                        if (AI_CII_AIEL_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM");
                        }
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT = telusApi.getValue("ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT = telusApi.getValue("ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_CD");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_VALUE = telusApi.getValue("ADJUDICATED_UNIT_QUANTITY_VALUE");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_UNIT = telusApi.getValue("ADJUDICATED_UNIT_QUANTITY_UNIT");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_AMOUNT = telusApi.getValue("ADJUDICATED_UNIT_PRICE_AMOUNT");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_DENOMINATOR = telusApi.getValue("ADJUDICATED_UNIT_PRICE_DENOMINATOR");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT = telusApi.getValue("ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD_SYS");
                        tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_ORIG = telusApi.getValue("ADJUDICATION_RESULT_CODE_ORIG");
                        // AI_CII_AIEL_FN_sec_count serves FACTOR_NUMBER first. After resets it is
                        // reused for this element's actions, submitted reference and adjudication
                        // codes.
                        int AI_CII_AIEL_FN_sec_count = 0;
                        while (telusApi.hasNextSection("FACTOR_NUMBER"))
                        {
                            if (AI_CII_AIEL_FN_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("FACTOR_NUMBER");
                            }
                            // The nested element's factor value overwrites on repeat, just as the
                            // line item's own factor does.
                            tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.FACTOR_NUMBER.FACTOR_NUMBER_VALUE = telusApi.getValue("FACTOR_NUMBER_VALUE");
                            AI_CII_AIEL_FN_sec_count++;
                        }
                        AI_CII_AIEL_FN_sec_count = 0;
                        // Actions of the nested element are appended to tmpCIE's line item part.
                        // As with other line-level actions, the negation indicator is not read for
                        // them.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                            if (AI_CII_AIEL_FN_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("REQUIRED_ACTION");
                            }
                            requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                            int RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                }
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                }
                                requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                }
                                int RA_sec_sec_count = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (RA_sec_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("FORM_TYPE");
                                    }
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                    RA_sec_sec_count++;
                                }
                                RA_sec_count++;
                            }
                            AI_CII_AIEL_FN_sec_count++;

                            // Each nested action is added after its children, so the list order
                            // follows the order the REQUIRED_ACTION sections were read.
                            tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.REQUIRED_ACTION.Add(requiredAction);
                        }
                        AI_CII_AIEL_FN_sec_count = 0;
                        // Submitted reference for the nested element: single group and details
                        // objects, overwritten by repeats and stored under tmpCIE.
                        while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_REFERENCE"))
                        {
                            if (AI_CII_AIEL_FN_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                            }
                            int sec_sec_count = 0;
                            while (telusApi.hasNextSection("SUBMITTED_INVOICE_GROUP"))
                            {
                                if (sec_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("SUBMITTED_INVOICE_GROUP");
                                }
                                // Same six group values as the other submitted references, written
                                // into tmpCIE so they stay with this nested element.
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_GROUPING_IDENTIFIER_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_ROOT");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_GROUPING_IDENTIFIER_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_EXT");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
                                sec_sec_count++;
                            }
                            sec_sec_count = 0;
                            while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_DETAILS"))
                            {
                                if (sec_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_DETAILS");
                                }
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_ORIG");
                                tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE");
                                sec_sec_count++;
                            }
                            AI_CII_AIEL_FN_sec_count++;
                        }
                        AI_CII_AIEL_FN_sec_count = 0;
                        // Adjudication codes for the nested element go into tmpCIE's list, one
                        // holder per section, each with its own reason and information parts and
                        // their action lists.
                        while (telusApi.hasNextSection("ADJUDICATION_AND_INFORMATION_CODES"))
                        {
                            Model.Predetermination.ADJUDICATION_AND_INFORMATION_CODES tmpAAIL = new Model.Predetermination.ADJUDICATION_AND_INFORMATION_CODES();
                            if (AI_CII_AIEL_FN_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("ADJUDICATION_AND_INFORMATION_CODES");
                            }
                            int AAIL_sec_count = 0;
                            while (telusApi.hasNextSection("ADJUDICATION_RESULT_REASON"))
                            {
                                if (AAIL_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("ADJUDICATION_RESULT_REASON");
                                }
                                tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD = telusApi.getValue("ADJUDICATION_REASON_CD");
                                tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD_SYS = telusApi.getValue("ADJUDICATION_REASON_CD_SYS");
                                tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_ORIG = telusApi.getValue("ADJUDICATION_REASON_ORIG");
                                tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_DETAILS_CONTENT = telusApi.getValue("ADJUDICATION_REASON_DETAILS_CONTENT");
                                int AAIL_ARR_sec_count = 0;
                                // Actions under the reason of an adjudication code on a nested
                                // component element read the negation indicator and are kept in
                                // that reason's list.
                                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                                {
                                    Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                                    if (AAIL_ARR_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("REQUIRED_ACTION");
                                    }
                                    requiredAction.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                                    requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                                    requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                                    requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                                    int RA_sec_count = 0;
                                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                                    {
                                        if (RA_sec_count > 1)
                                        {
                                            WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                        }
                                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                        RA_sec_count++;
                                    }
                                    RA_sec_count = 0;
                                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                                    {
                                        if (RA_sec_count > 1)
                                        {
                                            WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                        }
                                        requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                        RA_sec_count++;
                                    }
                                    RA_sec_count = 0;
                                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                                    {
                                        if (RA_sec_count > 1)
                                        {
                                            WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                        }
                                        int RA_sec_sec_count = 0;
                                        while (telusApi.hasNextSection("FORM_TYPE"))
                                        {
                                            if (RA_sec_sec_count > 1)
                                            {
                                                WriteMultipleSectionsLog("FORM_TYPE");
                                            }
                                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                            RA_sec_sec_count++;
                                        }
                                        RA_sec_count++;
                                    }
                                    AAIL_ARR_sec_count++;

                                    tmpAAIL.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Add(requiredAction);
                                }
                                AAIL_sec_count++;
                            }
                            AAIL_sec_count = 0;
                            while (telusApi.hasNextSection("ADJUDICATION_RESULTS_INFORMATION"))
                            {
                                if (AAIL_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("ADJUDICATION_RESULTS_INFORMATION");
                                }
                                tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD");
                                tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD_SYS");
                                tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_ORIG = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_ORIG");
                                tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT = telusApi.getValue("ADJUDICATION_INFORMATION_DETAILS_CONTENT");
                                int AAIL_ARI_sec_count = 0;
                                // Same handling for actions under the information part; these go
                                // to tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.
                                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                                {
                                    Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                                    if (AAIL_ARI_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("REQUIRED_ACTION");
                                    }
                                    requiredAction.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                                    requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                                    requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                                    requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                                    int RA_sec_count = 0;
                                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                                    {
                                        if (RA_sec_count > 1)
                                        {
                                            WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                        }
                                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                        RA_sec_count++;
                                    }
                                    RA_sec_count = 0;
                                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                                    {
                                        if (RA_sec_count > 1)
                                        {
                                            WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                        }
                                        requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                        RA_sec_count++;
                                    }
                                    RA_sec_count = 0;
                                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                                    {
                                        if (RA_sec_count > 1)
                                        {
                                            WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                        }
                                        int RA_sec_sec_count = 0;
                                        while (telusApi.hasNextSection("FORM_TYPE"))
                                        {
                                            if (RA_sec_sec_count > 1)
                                            {
                                                WriteMultipleSectionsLog("FORM_TYPE");
                                            }
                                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                            RA_sec_sec_count++;
                                        }
                                        RA_sec_count++;
                                    }
                                    AAIL_ARI_sec_count++;

                                    tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Add(requiredAction);
                                }
                                AAIL_sec_count++;
                            }
                            // Here the counter is raised before the Add, the reverse of the other
                            // adjudication-code loops. The two lines touch different state, so
                            // their order has no effect on what is stored.
                            AI_CII_AIEL_FN_sec_count++;
                            tmpCIE.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Add(tmpAAIL);
                        }
                        // One nested element line item pass is done. A further
                        // ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM section for the same tmpCIE would
                        // overwrite its scalars and extend its lists.
                        AI_CII_AIEL_sec_count++;
                    }
                    // tmpCIE is appended after its inner loop. This also happens when no element
                    // line item section was found in it, in which case the list gains a holder
                    // still in its newly constructed state.
                    LineItem.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT.Add(tmpCIE);
                    AI_CII_sec_count++;
                }
                // AI_CII_sec_count, used for the nested elements, is reset and reused for the
                // invoice-level actions, submitted reference and adjudication codes that follow.
                AI_CII_sec_count = 0;
                // Invoice-level actions are appended to
                // LineItem.ADJUDICATED_INVOICE.REQUIRED_ACTION. As with the other line-level and
                // invoice-level actions, the negation indicator is not read for them.
                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                {
                    Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                    if (AI_CII_sec_count > 1)
                    {
                        WriteMultipleSectionsLog("REQUIRED_ACTION");
                    }
                    requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                    requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                    requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                    int RA_sec_count = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                        }
                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                        requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                        RA_sec_count++;
                    }
                    RA_sec_count = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                        }
                        requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                        RA_sec_count++;
                    }
                    RA_sec_count = 0;
                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                    {
                        if (RA_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                        }
                        int RA_sec_sec_count = 0;
                        while (telusApi.hasNextSection("FORM_TYPE"))
                        {
                            if (RA_sec_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("FORM_TYPE");
                            }
                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                            requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                            RA_sec_sec_count++;
                        }
                        RA_sec_count++;
                    }
                    AI_CII_sec_count++;

                    // Each invoice-level action is added once its identifier, description and form
                    // type children are read.
                    LineItem.ADJUDICATED_INVOICE.REQUIRED_ACTION.Add(requiredAction);
                }
                AI_CII_sec_count = 0;
                // Submitted reference for the invoice, stored on LineItem.ADJUDICATED_INVOICE.
                // Repeats overwrite its group and details values.
                while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_REFERENCE"))
                {
                    if (AI_CII_sec_count > 1)
                    {
                        WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                    }
                    int sec_sec_count = 0;
                    while (telusApi.hasNextSection("SUBMITTED_INVOICE_GROUP"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("SUBMITTED_INVOICE_GROUP");
                        }
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_GROUPING_IDENTIFIER_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_ROOT");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_GROUPING_IDENTIFIER_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_EXT");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_GROUP.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
                        sec_sec_count++;
                    }
                    sec_sec_count = 0;
                    while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_DETAILS"))
                    {
                        if (sec_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_DETAILS");
                        }
                        // Submitted line details for the invoice. A second details section
                        // replaces the identifier, code triple and amount from the first.
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_ORIG");
                        LineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE");
                        sec_sec_count++;
                    }
                    AI_CII_sec_count++;
                }
                AI_CII_sec_count = 0;
                // Invoice-level adjudication codes: one holder per section, appended to
                // LineItem.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.
                while (telusApi.hasNextSection("ADJUDICATION_AND_INFORMATION_CODES"))
                {
                    Model.Predetermination.ADJUDICATION_AND_INFORMATION_CODES tmpAAIL = new Model.Predetermination.ADJUDICATION_AND_INFORMATION_CODES();
                    if (AI_CII_sec_count > 1)
                    {
                        WriteMultipleSectionsLog("ADJUDICATION_AND_INFORMATION_CODES");
                    }
                    int AAIL_sec_count = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_RESULT_REASON"))
                    {
                        if (AAIL_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("ADJUDICATION_RESULT_REASON");
                        }
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD = telusApi.getValue("ADJUDICATION_REASON_CD");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD_SYS = telusApi.getValue("ADJUDICATION_REASON_CD_SYS");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_ORIG = telusApi.getValue("ADJUDICATION_REASON_ORIG");
                        tmpAAIL.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_DETAILS_CONTENT = telusApi.getValue("ADJUDICATION_REASON_DETAILS_CONTENT");
                        int AAIL_ARR_sec_count = 0;
                        // Reason-level actions here read the negation indicator and go into the
                        // holder's reason list, as they do at every level where adjudication codes
                        // appear.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                            if (AAIL_ARR_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("REQUIRED_ACTION");
                            }
                            requiredAction.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                            int RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                }
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                }
                                requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                }
                                int RA_sec_sec_count = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (RA_sec_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("FORM_TYPE");
                                    }
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                    RA_sec_sec_count++;
                                }
                                RA_sec_count++;
                            }
                            AAIL_ARR_sec_count++;

                            tmpAAIL.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Add(requiredAction);
                        }
                        AAIL_sec_count++;
                    }
                    AAIL_sec_count = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_RESULTS_INFORMATION"))
                    {
                        if (AAIL_sec_count > 1)
                        {
                            WriteMultipleSectionsLog("ADJUDICATION_RESULTS_INFORMATION");
                        }
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD_SYS");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_ORIG = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_ORIG");
                        tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT = telusApi.getValue("ADJUDICATION_INFORMATION_DETAILS_CONTENT");
                        int AAIL_ARI_sec_count = 0;
                        // Information-level actions for the invoice's adjudication codes are kept
                        // apart from the reason-level ones, in the information part's list.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            Model.REQUIRED_ACTION requiredAction = new Model.REQUIRED_ACTION();
                            if (AAIL_ARI_sec_count > 1)
                            {
                                WriteMultipleSectionsLog("REQUIRED_ACTION");
                            }
                            requiredAction.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            requiredAction.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            requiredAction.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            requiredAction.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");
                            int RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                }
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                requiredAction.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                }
                                requiredAction.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");
                                RA_sec_count++;
                            }
                            RA_sec_count = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (RA_sec_count > 1)
                                {
                                    WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");
                                }
                                int RA_sec_sec_count = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (RA_sec_sec_count > 1)
                                    {
                                        WriteMultipleSectionsLog("FORM_TYPE");
                                    }
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    requiredAction.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");
                                    RA_sec_sec_count++;
                                }
                                RA_sec_count++;
                            }
                            AAIL_ARI_sec_count++;

                            tmpAAIL.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Add(requiredAction);
                        }
                        AAIL_sec_count++;
                    }
                    AI_CII_sec_count++;

                    // The holder joins the invoice's list after both parts are read. The counter
                    // is used only for the log check.
                    LineItem.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Add(tmpAAIL);
                }

                // sec_count counts ADJUDICATED_INVOICE passes. A repeat overwrites the invoice
                // scalars and keeps appending to its lists on the same LineItem.
                sec_count++;
            }

            // Returns the filled item, which ReadPaymentReason then keys into LineItems. Nothing
            // is checked for completeness, so any missing section leaves that part of the item as
            // it was when constructed.
            return LineItem;
        }
    }
}
