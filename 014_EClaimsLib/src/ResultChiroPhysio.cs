/*
 * Turns an adjudication response, read section by section through an _Api object, into a model
 * object that the caller can use. ReadCustomFieldsToTelusApi runs five private readers in a fixed
 * order. Each reader walks nested sections with while loops over hasNextSection and copies
 * getValue results into the ResponseData object held in RD. Fields that hold a single value are
 * overwritten by repeated sections. REQUIRED_ACTION, ADJUDICATION_AND_INFORMATION_CODES and
 * COMPONENT_INVOICE_ELEMENT sections instead append new objects to lists. Each component element
 * under the payment reason is handed to ReadLineItem, and the returned item is stored in the
 * LineItems dictionary under a running number, so LineItems and RD are the state shared by all the
 * readers.
 */
using static eClaimsAPI.Api;
using System;
using System.Collections.Generic;

namespace EClaimsLib
{
    /// <summary>
    /// The attribute marks instances for .NET runtime serialization. LineItems is a field, so it is
    /// serialized with the object, and ResultChiroPhysioLineItem must also be serializable for a
    /// serialized copy of a filled result to succeed.
    /// </summary>
    [Serializable]
    public class ResultChiroPhysio : ResultChiroPhysioBase
    {
        #region fields
        /// <summary>
        /// Holds one entry per COMPONENT_INVOICE_ELEMENT read under the payment reason, keyed by a
        /// 1-based position written as a string ("1", "2", ...). The field initializer creates it
        /// empty. In this class only ReadPaymentReason adds to it, and no code here removes
        /// entries. Reading a second response into the same instance therefore appends after the
        /// earlier items instead of replacing them.
        /// </summary>
        public Dictionary<string, ResultChiroPhysioLineItem> LineItems = new Dictionary<string, ResultChiroPhysioLineItem>();
        #endregion
        #region constructor
        /// <summary>
        /// Builds an empty result. C# runs field initializers before the base constructor call, so
        /// LineItems already exists when base() executes and is not null at any point afterwards.
        /// </summary>
        public ResultChiroPhysio() : base()
        {
            // Every reader below recovers this object with "RD as ResponseData". That cast returns
            // null rather than throwing when RD holds another type, so this assignment is what
            // keeps the readers' rd variable usable. If RD were replaced later by a different
            // type, the first field write inside a found section would throw a
            // NullReferenceException.
            RD = new EClaimsLib.Model.ResponseData();
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Entry point for the response-specific fields. The five readers share the same telusApi
        /// object and run in the order listed, so their hasNextSection queries reach it in that
        /// sequence: payment intent time, total amount, payee, payor, then the payment reason with
        /// its line items. Each reader is independent of the others' results; they share only RD
        /// and, for the last one, LineItems.
        /// </summary>
        protected override void ReadCustomFieldsToTelusApi(_Api telusApi)
        {
            // The intent time and the total amount each come from a single-level section and need
            // no nested loops, unlike the three readers that follow.
            ReadPaymentIntent(telusApi);
            ReadTotalIntentPaymentAmount(telusApi);
            // Payee and payor each fill their own branch of RD and touch neither the payment
            // reason branch nor LineItems.
            ReadPayeeIdentification(telusApi);
            ReadPayorOrganization(telusApi);
            // Runs last. It is the only reader that appends to lists inside RD and the only one
            // that fills LineItems, through ReadLineItem.
            ReadPaymentReason(telusApi);
        }

        /// <summary>
        /// Copies the payment intent time into rd. Every loop in this file has the same shape: a
        /// counter starts at 0, the loop runs while hasNextSection answers true for one section
        /// name, the counter is checked, values are assigned, and the counter is incremented at the
        /// end of the pass. With no such section the body does not run, and the rd field keeps
        /// whatever value the ResponseData object started with.
        /// </summary>
        private void ReadPaymentIntent(_Api telusApi)
        {
            // With no matching section rd is never dereferenced, so a null result from this cast
            // would go unnoticed in that case and only fail once a section is found.
            EClaimsLib.Model.ResponseData rd = RD as EClaimsLib.Model.ResponseData;

            // Counts completed passes of this loop. Its only use is the repeat check at the top of
            // the next pass.
            int sectionCount = 0;
            while (telusApi.hasNextSection("PAYMENT_INTENT_DATE_TIME"))
            {
                // The check runs before the increment, so the counter is 0 on the first pass, 1 on
                // the second and 2 on the third. The log call therefore fires from the third
                // section onward. For example, two PAYMENT_INTENT_DATE_TIME sections log nothing,
                // and four log twice (counter values 2 and 3). Every loop in the file uses this
                // same before-increment check with the same threshold.
                if (sectionCount > 1) WriteMultipleSectionsLog("PAYMENT_INTENT_DATE_TIME");
                // A single field receives the value, so each further section overwrites the one
                // before it, and only the last section's time stays in rd.
                rd.PAYMENT_INTENT_DATE_TIME.PAYMENT_INTENT_DATE_TIME_VALUE = telusApi.getValue("PAYMENT_INTENT_DATE_TIME_VALUE");

                // Kept as the last statement of the pass so the next repeat check sees how many
                // passes have fully finished.
                sectionCount++;
            }
        }

        /// <summary>
        /// Same single-level pattern as ReadPaymentIntent, applied to the total amount. Several
        /// sections leave the last amount in rd.
        /// </summary>
        private void ReadTotalIntentPaymentAmount(_Api telusApi)
        {
            // Same cast and the same dependence on the constructor's assignment as in the other
            // readers.
            EClaimsLib.Model.ResponseData rd = RD as EClaimsLib.Model.ResponseData;

            int sectionCount = 0;
            while (telusApi.hasNextSection("TOTAL_INTENT_PAYMENT_AMOUNT"))
            {
                // Like every check in the file, this reads the counter before the increment: a
                // second amount section does not log, a third does.
                if (sectionCount > 1) WriteMultipleSectionsLog("TOTAL_INTENT_PAYMENT_AMOUNT");
                // The value is assigned as getValue returns it; nothing here parses or checks it
                // as a number.
                rd.TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE = telusApi.getValue("TOTAL_INTENT_PAYMENT_AMOUNT_VALUE");

                sectionCount++;
            }
        }

        /// <summary>
        /// Fills rd.PAYEE_IDENTIFICATION from a nested section tree. Within each
        /// PAYEE_IDENTIFICATION pass it looks, in this order, for PAYEE_IDENTIFIER, then
        /// PAYEE_PERSON (with given name and address below it), then PAYEE_ORGANIZATION (with its
        /// address). The inner loops run only inside a pass of the outer loop, so with no
        /// PAYEE_IDENTIFICATION section none of the person or organization fields change.
        /// </summary>
        private void ReadPayeeIdentification(_Api telusApi)
        {
            // rd stays local to this call. All writes go through it into the ResponseData object
            // that RD refers to.
            EClaimsLib.Model.ResponseData rd = RD as EClaimsLib.Model.ResponseData;

            int sectionCount = 0;
            while (telusApi.hasNextSection("PAYEE_IDENTIFICATION"))
            {
                // Repeat check for the outer payee section. A third PAYEE_IDENTIFICATION section
                // is the first to be logged.
                if (sectionCount > 1) WriteMultipleSectionsLog("PAYEE_IDENTIFICATION");

                #region payee-identifier
                // The inner counters are named by depth (sectionCount1, sectionCount2, ...). Each
                // is reset to 0 before every sibling loop, so each sibling's repeat check counts
                // only its own passes.
                int sectionCount1 = 0;
                while (telusApi.hasNextSection("PAYEE_IDENTIFIER"))
                {
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("PAYEE_IDENTIFIER");

                    sectionCount1++;
                }
                #endregion

                #region payee-person
                // Reset so that PAYEE_PERSON counts from zero, whatever number of PAYEE_IDENTIFIER
                // passes ran just before it.
                sectionCount1 = 0;
                while (telusApi.hasNextSection("PAYEE_PERSON"))
                {
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("PAYEE_PERSON");
                    // Family name, prefix and relationship code are read from the PAYEE_PERSON
                    // section itself before its children are visited. rd keeps one person, so a
                    // second PAYEE_PERSON pass overwrites all three.
                    rd.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_FAMILY = telusApi.getValue("PAYEE_NAME_FAMILY");
                    rd.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_PREFIX = telusApi.getValue("PAYEE_NAME_PREFIX");
                    // RELATIONSHIP_CODE is also read under PAYEE_ORGANIZATION with the same key.
                    // The two reads differ only in which loop is running at the time, and they
                    // store into different rd objects.
                    rd.PAYEE_IDENTIFICATION.PAYEE_PERSON.RELATIONSHIP_CODE = telusApi.getValue("RELATIONSHIP_CODE");

                    #region payee-name-given
                    // This sectionCount2 is scoped to the PAYEE_PERSON block. The organization
                    // branch declares its own sectionCount2 further down, which C# allows because
                    // the two blocks are siblings and not nested.
                    int sectionCount2 = 0;
                    while (telusApi.hasNextSection("PAYEE_NAME_GIVEN"))
                    {
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("PAYEE_NAME_GIVEN");
                        // The given name has its own child section, so it is read only when that
                        // child is found. A person section without one leaves the given name
                        // unchanged from an earlier pass or from its starting value.
                        rd.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_GIVEN.PAYEE_NAME_GIVEN_VALUE = telusApi.getValue("PAYEE_NAME_GIVEN_VALUE");

                        sectionCount2++;
                    }
                    #endregion

                    #region payee-address
                    // The address is searched after the given-name loop ends, within the same
                    // PAYEE_PERSON pass. Its four fields are overwritten together on each address
                    // section, so the last address wins as a whole.
                    sectionCount2 = 0;
                    while (telusApi.hasNextSection("PAYEE_ADDRESS"))
                    {
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("PAYEE_ADDRESS");
                        // Street, city, postal code and state come from separate keys. A section
                        // missing one of them still assigns whatever getValue returns for that
                        // key.
                        rd.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_STREET = telusApi.getValue("PAYEE_ADDRESS_STREET");
                        rd.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_CITY = telusApi.getValue("PAYEE_ADDRESS_CITY");
                        rd.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_POSTAL_CODE = telusApi.getValue("PAYEE_ADDRESS_POSTAL_CODE");
                        rd.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_STATE = telusApi.getValue("PAYEE_ADDRESS_STATE");

                        sectionCount2++;
                    }
                    #endregion

                    // Counts the person pass only after both child loops have run, so the next
                    // PAYEE_PERSON repeat check reflects completed persons.
                    sectionCount1++;
                }
                #endregion

                #region payee-organization
                // The organization payee is read after the person branch, in the same
                // PAYEE_IDENTIFICATION pass. Nothing here chooses between the two, so one response
                // can fill both the person and the organization objects in rd.
                sectionCount1 = 0;
                while (telusApi.hasNextSection("PAYEE_ORGANIZATION"))
                {
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("PAYEE_ORGANIZATION");
                    // The organization name and relationship code are read from the organization
                    // section itself. A second organization pass overwrites both.
                    rd.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT = telusApi.getValue("PAYEE_ORGANIZATION_NAME_CONTENT");
                    rd.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.RELATIONSHIP_CODE = telusApi.getValue("RELATIONSHIP_CODE");

                    // A fresh counter for the organization address. It is declared inside the
                    // organization pass, so it restarts at 0 for every organization section.
                    int sectionCount2 = 0;
                    while (telusApi.hasNextSection("PAYEE_ORGANIZATION_ADDRESS"))
                    {
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("PAYEE_ORGANIZATION_ADDRESS");
                        // The organization address has its own object, separate from the person's
                        // address, and is read with ORGANIZATION-prefixed keys. The four fields
                        // are replaced together per address section.
                        rd.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_STREET = telusApi.getValue("PAYEE_ORGANIZATION_ADDRESS_STREET");
                        rd.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_CITY = telusApi.getValue("PAYEE_ORGANIZATION_ADDRESS_CITY");
                        rd.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE = telusApi.getValue("PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE");
                        rd.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_STATE = telusApi.getValue("PAYEE_ORGANIZATION_ADDRESS_STATE");

                        sectionCount2++;
                    }

                    // Completes one organization pass. The repeat check for PAYEE_ORGANIZATION
                    // uses this count.
                    sectionCount1++;
                }
                #endregion

                // Incremented after person and organization have both been handled, so the repeat
                // check at the top of the next outer pass counts whole PAYEE_IDENTIFICATION
                // sections.
                sectionCount++;
            }
        }

        /// <summary>
        /// Fills the payor identifier. Each PAYOR_ORGANIZATION pass looks for PAYOR_IDENTIFIER
        /// children and copies their root and extension into the single
        /// rd.PAYOR_ORGANIZATION.PAYOR_IDENTIFIER. With several identifiers, or several
        /// organizations each holding one, only the last pair read stays in rd.
        /// </summary>
        private void ReadPayorOrganization(_Api telusApi)
        {
            EClaimsLib.Model.ResponseData rd = RD as EClaimsLib.Model.ResponseData;

            int sectionCount = 0;
            while (telusApi.hasNextSection("PAYOR_ORGANIZATION"))
            {
                if (sectionCount > 1) WriteMultipleSectionsLog("PAYOR_ORGANIZATION");

                // Declared inside the organization pass, so the identifier count starts over for
                // each PAYOR_ORGANIZATION section.
                int sectionCount1 = 0;
                while (telusApi.hasNextSection("PAYOR_IDENTIFIER"))
                {
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("PAYOR_IDENTIFIER");
                    // Root and extension are read in the same pass and overwritten together, so rd
                    // holds a pair taken from one PAYOR_IDENTIFIER pass and not a mix of two
                    // passes.
                    rd.PAYOR_ORGANIZATION.PAYOR_IDENTIFIER.PAYOR_IDENTIFIER_ROOT = telusApi.getValue("PAYOR_IDENTIFIER_ROOT");
                    rd.PAYOR_ORGANIZATION.PAYOR_IDENTIFIER.PAYOR_IDENTIFIER_EXT = telusApi.getValue("PAYOR_IDENTIFIER_EXT");

                    sectionCount1++;
                }

                // Outer count for the payor section. Like the others, it only drives the repeat
                // check.
                sectionCount++;
            }
        }

        /// <summary>
        /// The largest reader. For each PAYMENT_REASON and each ADJUDICATED_INVOICE inside it, it
        /// fills the single rd.PAYMENT_REASON.ADJUDICATED_INVOICE with header values. It then
        /// visits the child sections in a fixed order: ADJUDICATOR, POLICY,
        /// COMPONENT_INVOICE_ELEMENT, REQUIRED_ACTION, SUBMITTED_INVOICE_ELEMENT_REFERENCE and
        /// ADJUDICATION_AND_INFORMATION_CODES. Single-object children are overwritten on each pass.
        /// Required actions and code groups are appended to lists in rd, and component elements are
        /// parsed by ReadLineItem into LineItems.
        /// </summary>
        private void ReadPaymentReason(_Api telusApi)
        {
            EClaimsLib.Model.ResponseData rd = RD as EClaimsLib.Model.ResponseData;

            int sectionCount = 0;
            while (telusApi.hasNextSection("PAYMENT_REASON"))
            {
                // Repeat check for PAYMENT_REASON itself. The whole invoice tree below is read
                // again for each reason section.
                if (sectionCount > 1) WriteMultipleSectionsLog("PAYMENT_REASON");

                #region adjudicated-invoice
                // All ADJUDICATED_INVOICE sections write into the same rd invoice. Header fields
                // and single children therefore end up reflecting the last invoice, while the
                // lists and LineItems keep growing across invoices. For example, two invoices with
                // two REQUIRED_ACTION sections each leave four entries in the invoice's
                // REQUIRED_ACTION list.
                int sectionCount1 = 0;
                while (telusApi.hasNextSection("ADJUDICATED_INVOICE"))
                {
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("ADJUDICATED_INVOICE");
                    // Ten header values are read directly from the invoice section before any
                    // child loop runs: the results identifier pair, three INVOICE_TYPE values, the
                    // status, the paid amount and three ADJUDICATION_RESULT_CODE values.
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATED_RESULTS_IDENTIFIER_ROOT = telusApi.getValue("ADJUDICATED_RESULTS_IDENTIFIER_ROOT");
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATED_RESULTS_IDENTIFIER_EXT = telusApi.getValue("ADJUDICATED_RESULTS_IDENTIFIER_EXT");
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE = telusApi.getValue("STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE");
                    // The paid amount is stored as getValue returns it. Nothing in this method
                    // totals or compares it with the line amounts.
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.PAID_AMOUNT_VALUE = telusApi.getValue("PAID_AMOUNT_VALUE");
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_RESULT_CODE_CD = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD");
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_RESULT_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD_SYS");
                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_RESULT_CODE_ORIG = telusApi.getValue("ADJUDICATION_RESULT_CODE_ORIG");

                    #region adjudicator
                    // The adjudicator holds the adjudication time and the adjudicator id pair. Its
                    // CARRIER child is queried only while an ADJUDICATOR pass is open.
                    int sectionCount2 = 0;
                    while (telusApi.hasNextSection("ADJUDICATOR"))
                    {
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("ADJUDICATOR");
                        // These three values are overwritten together for each adjudicator
                        // section, so rd keeps the last adjudicator read across all invoices.
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATOR.ADJUDICATION_DATE_TIME_VALUE = telusApi.getValue("ADJUDICATION_DATE_TIME_VALUE");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATOR.ADJUDICATOR_ID_ROOT = telusApi.getValue("ADJUDICATOR_ID_ROOT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATOR.ADJUDICATOR_ID_EXT = telusApi.getValue("ADJUDICATOR_ID_EXT");

                        #region carrier
                        // The counter is numbered 3 for the third nesting level below
                        // PAYMENT_REASON. The number reflects depth, not an amount of stored data.
                        int sectionCount3 = 0;
                        while (telusApi.hasNextSection("CARRIER"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("CARRIER");
                            // The carrier id pair goes into the adjudicator's CARRIER object. A
                            // second carrier section replaces both values.
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATOR.CARRIER.ADJUDICATOR_INSURANCE_CARRIER_ID_ROOT = telusApi.getValue("ADJUDICATOR_INSURANCE_CARRIER_ID_ROOT");
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATOR.CARRIER.ADJUDICATOR_INSURANCE_CARRIER_ID_EXT = telusApi.getValue("ADJUDICATOR_INSURANCE_CARRIER_ID_EXT");

                            sectionCount3++;
                        }
                        #endregion

                        // Counts the adjudicator pass after its carrier loop has ended.
                        sectionCount2++;
                    }
                    #endregion

                    #region policy
                    // The policy reads eight flat values, then four child groups in order:
                    // POLICY_TYPE, PERSONAL_RELATIONSHIP, POLICY_HOLDER_IDENTIFICATION and
                    // CARRIER_IDENTIFICATION. All of them write into the single rd POLICY object.
                    // A second POLICY pass overwrites the flat values. Child values whose sections
                    // the second policy lacks keep the first policy's data, so the result can
                    // combine parts of two policies.
                    sectionCount2 = 0;
                    while (telusApi.hasNextSection("POLICY"))
                    {
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("POLICY");
                        // The coordination-of-benefits sequence, policy id pair, covered party id
                        // pair and relationship-to-holder values all come straight from the POLICY
                        // section itself.
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.COB_SEQUENCE_AS_ADJUDICATED_VALUE = telusApi.getValue("COB_SEQUENCE_AS_ADJUDICATED_VALUE");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_ID_ROOT = telusApi.getValue("POLICY_ID_ROOT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_ID_EXT = telusApi.getValue("POLICY_ID_EXT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.COVERED_PARTY_IDENTIFIER_ROOT = telusApi.getValue("COVERED_PARTY_IDENTIFIER_ROOT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.COVERED_PARTY_IDENTIFIER_EXT = telusApi.getValue("COVERED_PARTY_IDENTIFIER_EXT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_CD = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_CD");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_ORIG = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_ORIG");

                        #region policy-type
                        // The policy type is a value with its system code. Both are replaced on
                        // each POLICY_TYPE pass.
                        int sectionCount3 = 0;
                        while (telusApi.hasNextSection("POLICY_TYPE"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("POLICY_TYPE");
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_TYPE.POLICY_TYPE_VALUE = telusApi.getValue("POLICY_TYPE_VALUE");
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_TYPE.POLICY_TYPE_CD_SYS = telusApi.getValue("POLICY_TYPE_CD_SYS");

                            sectionCount3++;
                        }
                        #endregion

                        #region personal-relationship
                        // Reset so the personal relationship repeat check ignores how many policy
                        // type sections came before.
                        sectionCount3 = 0;
                        while (telusApi.hasNextSection("PERSONAL_RELATIONSHIP"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("PERSONAL_RELATIONSHIP");
                            // Three values describe the relationship type. They are overwritten
                            // together per PERSONAL_RELATIONSHIP section.
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_CD = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_CD");
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_CD_SYS = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_CD_SYS");
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_ORIG = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_ORIG");

                            sectionCount3++;
                        }
                        #endregion

                        #region policy-holder-identification
                        // Two levels deeper: the holder identifier pair first, then the holder
                        // person with family name and prefix. The given name and birth date each
                        // come from a child section of the person.
                        sectionCount3 = 0;
                        while (telusApi.hasNextSection("POLICY_HOLDER_IDENTIFICATION"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_IDENTIFICATION");

                            // sectionCount4 is declared inside the identification pass, so it
                            // restarts at 0 for every POLICY_HOLDER_IDENTIFICATION section, not
                            // once per policy.
                            int sectionCount4 = 0;
                            while (telusApi.hasNextSection("POLICY_HOLDER_IDENTIFIER"))
                            {
                                if (sectionCount4 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_IDENTIFIER");
                                rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_ROOT = telusApi.getValue("POLICY_HOLDER_IDENTIFIER_ROOT");
                                rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_EXT = telusApi.getValue("POLICY_HOLDER_IDENTIFIER_EXT");

                                sectionCount4++;
                            }

                            // The holder person is searched only after the identifier loop has
                            // finished, within the same identification pass.
                            sectionCount4 = 0;
                            while (telusApi.hasNextSection("POLICY_HOLDER_PERSON"))
                            {
                                if (sectionCount4 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_PERSON");
                                rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_FAMILY = telusApi.getValue("POLICY_HOLDER_NAME_FAMILY");
                                rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_PREFIX = telusApi.getValue("POLICY_HOLDER_NAME_PREFIX");

                                // The given name and birth date are queried in that order, after
                                // the family name and prefix have been read from the person
                                // section.
                                int sectionCount5 = 0;
                                while (telusApi.hasNextSection("POLICY_HOLDER_NAME_GIVEN"))
                                {
                                    if (sectionCount5 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_NAME_GIVEN");
                                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_GIVEN.POLICY_HOLDER_NAME_GIVEN_VALUE = telusApi.getValue("POLICY_HOLDER_NAME_GIVEN_VALUE");

                                    sectionCount5++;
                                }

                                sectionCount5 = 0;
                                while (telusApi.hasNextSection("POLICY_HOLDER_BIRTH_DATE"))
                                {
                                    if (sectionCount5 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_BIRTH_DATE");
                                    // The birth date value is stored as returned. No date parsing
                                    // happens here, so any format passes through unchanged.
                                    rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_BIRTH_DATE.POLICY_HOLDER_BIRTH_DATE_VALUE = telusApi.getValue("POLICY_HOLDER_BIRTH_DATE_VALUE");

                                    sectionCount5++;
                                }

                                sectionCount4++;
                            }

                            // Completes one holder identification pass. The repeat check uses this
                            // count.
                            sectionCount3++;
                        }
                        #endregion

                        #region carrier-identification
                        // The carrier identification is the last child of the policy. Its id pair
                        // is overwritten per section, like the other single-object children.
                        sectionCount3 = 0;
                        while (telusApi.hasNextSection("CARRIER_IDENTIFICATION"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("CARRIER_IDENTIFICATION");
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.CARRIER_IDENTIFICATION.CARRIER_ID_ROOT = telusApi.getValue("CARRIER_ID_ROOT");
                            rd.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.CARRIER_IDENTIFICATION.CARRIER_ID_EXT = telusApi.getValue("CARRIER_ID_EXT");

                            sectionCount3++;
                        }
                        #endregion

                        // Counts the policy only after all four child groups have been read.
                        sectionCount2++;
                    }
                    #endregion
                    #region component-invoice-element
                    // Each COMPONENT_INVOICE_ELEMENT pass hands control to ReadLineItem, which
                    // runs its own nested loops before returning. Only after it returns does this
                    // loop ask hasNextSection for the next component. The returned item goes into
                    // LineItems, not into rd.
                    sectionCount2 = 0;
                    while (telusApi.hasNextSection("COMPONENT_INVOICE_ELEMENT"))
                    {
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("COMPONENT_INVOICE_ELEMENT");
                        // ReadLineItem builds a new object on each call, so every dictionary entry
                        // is its own instance. With LineItems empty, the first component here is
                        // stored under "1". If an earlier ADJUDICATED_INVOICE pass already added
                        // two items, the next one is stored under "3".
                        ResultChiroPhysioLineItem lineItem = ReadLineItem(telusApi);
                        // The key follows the number of items already added, so it keeps counting
                        // across ADJUDICATED_INVOICE passes and stays unique.
                        LineItems.Add(string.Format("{0}", LineItems.Count + 1), lineItem);

                        sectionCount2++;
                    }
                    #endregion

                    #region required-action
                    // A new REQUIRED_ACTION is made on each pass and appended at its end, so each
                    // required action section stays as its own list entry, unlike the
                    // single-valued children. An action with no identifier, description or
                    // TO_BE_SPECIFIED_ON child is still appended, carrying only its code values.
                    sectionCount2 = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION"))
                    {
                        // The object is created before the repeat check. At this invoice level it
                        // is filled from the three REQUIRED_ACTION_CODE values plus its optional
                        // children.
                        EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                        ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                        ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                        ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                        // The identifier, description and form type are written through ra's
                        // member objects. A new REQUIRED_ACTION must therefore come with those
                        // members already created, or the first assignment in a found child
                        // section throws a NullReferenceException.
                        int sectionCount3 = 0;
                        while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                            // The identifier root and extension are replaced together. With
                            // several identifier sections, the action keeps the last pair.
                            ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                            ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                            sectionCount3++;
                        }

                        sectionCount3 = 0;
                        while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                            // The description has one content value. A repeated description
                            // section replaces it instead of adding text.
                            ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                            sectionCount3++;
                        }

                        sectionCount3 = 0;
                        // FORM_TYPE is reached only through TO_BE_SPECIFIED_ON. With several form
                        // types under one action, the last code pair stays on ra.
                        while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                            int sectionCount4 = 0;
                            while (telusApi.hasNextSection("FORM_TYPE"))
                            {
                                if (sectionCount4 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                sectionCount4++;
                            }

                            sectionCount3++;
                        }

                        // Incrementing before the Add does not affect the list. The counter only
                        // feeds the repeat check of the next pass.
                        sectionCount2++;

                        // Appends in reading order, so list index 0 is the first REQUIRED_ACTION
                        // section met under any invoice of this response.
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.REQUIRED_ACTION.Add(ra);
                    }
                    #endregion

                    #region submitted-invoice-element-reference
                    // Unlike required actions, the submitted element reference is a single object.
                    // Its twelve values are overwritten together on each pass, so only the last
                    // reference read under any invoice stays in rd.
                    sectionCount2 = 0;
                    while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_REFERENCE"))
                    {
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                        // The grouping identifier, invoice type, subtotal, submitted line
                        // identifier, product or service code and line amount are all copied as
                        // returned, without any checks between them.
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_GROUPING_IDENTIFIER_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_ROOT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_GROUPING_IDENTIFIER_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_EXT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_ORIG");
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE");

                        sectionCount2++;
                    }
                    #endregion

                    #region adjudication-and-information-codes
                    // Each pass creates a new ADJUDICATION_AND_INFORMATION_CODES object, fills its
                    // reason part and its information part, and then appends it. Inside one object
                    // the reason and the information are single sub-objects. Repeated reason
                    // sections within one codes section therefore overwrite each other, while
                    // their required actions build up in that sub-object's own list.
                    sectionCount2 = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_AND_INFORMATION_CODES"))
                    {
                        // Created before any child is looked for. A codes section with neither a
                        // reason nor an information child still appends an object whose
                        // sub-objects hold only their starting values.
                        EClaimsLib.Model.ADJUDICATION_AND_INFORMATION_CODES aic = new EClaimsLib.Model.ADJUDICATION_AND_INFORMATION_CODES();
                        if (sectionCount2 > 1) WriteMultipleSectionsLog("ADJUDICATION_AND_INFORMATION_CODES");

                        #region adjudication-result-reason
                        // The reason supplies four values, three reason code values and the reason
                        // text, and may contain its own REQUIRED_ACTION children.
                        int sectionCount3 = 0;
                        while (telusApi.hasNextSection("ADJUDICATION_RESULT_REASON"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("ADJUDICATION_RESULT_REASON");
                            aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD = telusApi.getValue("ADJUDICATION_REASON_CODE_CD");
                            aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_REASON_CODE_CD_SYS");
                            aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_ORIG = telusApi.getValue("ADJUDICATION_REASON_CODE_ORIG");
                            aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CONTENT = telusApi.getValue("ADJUDICATION_REASON_CONTENT");

                            #region required-action
                            // Required actions here are nested in the reason. They read
                            // REQUIRED_ACTION_NEGATION_INDICATOR as well as the three code values
                            // and go into aic.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION, not the
                            // invoice-level list filled above.
                            int sectionCount4 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION"))
                            {
                                EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                                if (sectionCount4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                                ra.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                                ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                                ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                                ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                                // The children are visited in the same order as for the
                                // invoice-level action: identifier, description, then
                                // TO_BE_SPECIFIED_ON with its FORM_TYPE.
                                int sectionCount5 = 0;
                                while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                                {
                                    if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                    ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                    ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                    sectionCount5++;
                                }

                                sectionCount5 = 0;
                                while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                                {
                                    if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                    ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                    sectionCount5++;
                                }

                                sectionCount5 = 0;
                                while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                                {
                                    if (sectionCount5 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                    int sectionCount6 = 0;
                                    // The deepest loop in this method. Its counter restarts for
                                    // each TO_BE_SPECIFIED_ON section and, as elsewhere, only
                                    // drives the repeat check.
                                    while (telusApi.hasNextSection("FORM_TYPE"))
                                    {
                                        if (sectionCount6 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                        ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                        ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                        sectionCount6++;
                                    }

                                    sectionCount5++;
                                }

                                sectionCount4++;

                                // The action joins the reason's list after all its children are
                                // read. The codes object is not yet in rd at this point; it
                                // reaches rd only when the outer pass adds it.
                                aic.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Add(ra);
                            }
                            #endregion

                            sectionCount3++;
                        }
                        #endregion

                        #region adjudication-results-information
                        // The information part mirrors the reason part: four values read directly,
                        // then a list of REQUIRED_ACTION children including the negation
                        // indicator, stored under aic.ADJUDICATION_RESULTS_INFORMATION.
                        sectionCount3 = 0;
                        while (telusApi.hasNextSection("ADJUDICATION_RESULTS_INFORMATION"))
                        {
                            if (sectionCount3 > 1) WriteMultipleSectionsLog("ADJUDICATION_RESULTS_INFORMATION");
                            // These four values are overwritten per information section. The
                            // required actions read below are appended, so a second information
                            // section keeps the first one's actions but not its codes or text.
                            aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD");
                            aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD_SYS");
                            aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_ORIG = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_ORIG");
                            aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT = telusApi.getValue("ADJUDICATION_INFORMATION_CONTENT");

                            #region required-action
                            // A separate counter from the reason's required-action loop, declared
                            // in this block, so the information's actions are counted on their
                            // own.
                            int sectionCount4 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION"))
                            {
                                EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                                if (sectionCount4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                                ra.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                                ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                                ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                                ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                                int sectionCount5 = 0;
                                while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                                {
                                    if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                    ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                    ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                    sectionCount5++;
                                }

                                sectionCount5 = 0;
                                while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                                {
                                    if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                    ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                    sectionCount5++;
                                }

                                sectionCount5 = 0;
                                while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                                {
                                    if (sectionCount5 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                    int sectionCount6 = 0;
                                    while (telusApi.hasNextSection("FORM_TYPE"))
                                    {
                                        if (sectionCount6 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                        ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                        ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                        sectionCount6++;
                                    }

                                    sectionCount5++;
                                }

                                sectionCount4++;

                                // Stored on the information sub-object, so these actions stay
                                // apart from the reason's actions even within one codes object.
                                aic.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Add(ra);
                            }
                            #endregion

                            sectionCount3++;
                        }
                        #endregion

                        sectionCount2++;

                        // Added after both child loops finish, so the object placed in rd is
                        // complete. If a getValue call throws part-way through, the exception
                        // leaves this method and this pass's object is not added.
                        rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Add(aic);
                    }
                    #endregion

                    // Counts the invoice pass after all six child groups are done, for the next
                    // ADJUDICATED_INVOICE repeat check.
                    sectionCount1++;
                }
                #endregion

                sectionCount++;
            }
        }

        /// <summary>
        /// Builds one ResultChiroPhysioLineItem from the sections queried while the caller's
        /// COMPONENT_INVOICE_ELEMENT pass is open. It runs two top-level loops in order. The first,
        /// ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM, fills
        /// lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM. The second, ADJUDICATED_INVOICE, fills
        /// lineItem.ADJUDICATED_INVOICE with the same kinds of children as in ReadPaymentReason
        /// plus a list of nested component elements. It writes neither RD nor LineItems; everything
        /// goes into the returned object, and the caller decides where to store it.
        /// </summary>
        protected ResultChiroPhysioLineItem ReadLineItem(_Api telusApi)
        {
            // A new object on each call, so items read for different components do not share any
            // objects through this method.
            ResultChiroPhysioLineItem lineItem = new ResultChiroPhysioLineItem();

            #region adjudicated-invoice-element-line-item
            int sectionCount = 0;
            // The element line item holds fourteen direct values, then FACTOR_NUMBER,
            // REQUIRED_ACTION, SUBMITTED_INVOICE_ELEMENT_REFERENCE and
            // ADJUDICATION_AND_INFORMATION_CODES children. The item has one element object, so
            // several element sections overwrite the direct values, while the required action and
            // codes lists keep appending across them.
            while (telusApi.hasNextSection("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM"))
            {
                if (sectionCount > 1) WriteMultipleSectionsLog("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM");
                // The identifier pair, product or service code values, quantity and its unit, unit
                // price with its denominator and unit, line amount and result code values are all
                // stored as returned. The line amount is not computed from quantity and price
                // here.
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT = telusApi.getValue("ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT = telusApi.getValue("ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_CD");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_VALUE = telusApi.getValue("ADJUDICATED_UNIT_QUANTITY_VALUE");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_UNIT = telusApi.getValue("ADJUDICATED_UNIT_QUANTITY_UNIT");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_AMOUNT = telusApi.getValue("ADJUDICATED_UNIT_PRICE_AMOUNT");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_DENOMINATOR = telusApi.getValue("ADJUDICATED_UNIT_PRICE_DENOMINATOR");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT = telusApi.getValue("ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD_SYS");
                lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_ORIG = telusApi.getValue("ADJUDICATION_RESULT_CODE_ORIG");

                #region factor-number
                // The factor is one value in one child object. With several factor sections the
                // last one is kept.
                int sectionCount1 = 0;
                while (telusApi.hasNextSection("FACTOR_NUMBER"))
                {
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("FACTOR_NUMBER");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.FACTOR_NUMBER.FACTOR_NUMBER_VALUE = telusApi.getValue("FACTOR_NUMBER_VALUE");

                    sectionCount1++;
                }
                #endregion

                #region required-action
                // The element's required actions: a new object on each pass, three code values, an
                // optional identifier, description and form type, then an append to the element's
                // REQUIRED_ACTION list.
                sectionCount1 = 0;
                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                {
                    EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                    ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                    ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                    ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                    // The sequenceCounterN locals do the same job as the sectionCountN locals
                    // elsewhere: a pass count used only by the repeat check and reset before each
                    // sibling loop.
                    int sequenceCounter2 = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                    {
                        if (sequenceCounter2 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                        ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                        ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                        sequenceCounter2++;
                    }

                    sequenceCounter2 = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                    {
                        if (sequenceCounter2 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                        ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                        sequenceCounter2++;
                    }

                    sequenceCounter2 = 0;
                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                    {
                        if (sequenceCounter2 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                        int sequenceCounter3 = 0;
                        while (telusApi.hasNextSection("FORM_TYPE"))
                        {
                            if (sequenceCounter3 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                            ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                            ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                            sequenceCounter3++;
                        }

                        sequenceCounter2++;
                    }

                    sectionCount1++;
                    // Appended after the counter update. The order of these two lines has no
                    // effect on the list.
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.REQUIRED_ACTION.Add(ra);
                }
                #endregion

                #region submitted-invoice-element-reference
                // The element's submitted reference is a single object. Its twelve values are
                // overwritten together on each pass.
                sectionCount1 = 0;
                while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_REFERENCE"))
                {
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_GROUPING_IDENTIFIER_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_ROOT");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_GROUPING_IDENTIFIER_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_EXT");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_ORIG");
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE");

                    sectionCount1++;
                }
                #endregion

                #region adjudication-and-information-codes
                // The element's code groups have the same shape as in ReadPaymentReason: one
                // object per pass with a reason part and an information part, each with a list of
                // required actions that also read the negation indicator.
                sectionCount1 = 0;
                while (telusApi.hasNextSection("ADJUDICATION_AND_INFORMATION_CODES"))
                {
                    // Created before its children are read. An empty codes section still adds an
                    // object with starting values to the element's list.
                    EClaimsLib.Model.ADJUDICATION_AND_INFORMATION_CODES aic = new EClaimsLib.Model.ADJUDICATION_AND_INFORMATION_CODES();
                    if (sectionCount1 > 1) WriteMultipleSectionsLog("ADJUDICATION_AND_INFORMATION_CODES");

                    #region adjudication-result-reason
                    int sequenceCounter2 = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_RESULT_REASON"))
                    {
                        if (sequenceCounter2 > 1) WriteMultipleSectionsLog("ADJUDICATION_RESULT_REASON");
                        aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD = telusApi.getValue("ADJUDICATION_REASON_CODE_CD");
                        aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_REASON_CODE_CD_SYS");
                        aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_ORIG = telusApi.getValue("ADJUDICATION_REASON_CODE_ORIG");
                        aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CONTENT = telusApi.getValue("ADJUDICATION_REASON_CONTENT");

                        #region required-action
                        int sequenceCounter3 = 0;
                        // These actions go to the reason sub-object of this aic only. A second
                        // reason section in the same codes section adds to the same list.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                            if (sequenceCounter3 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                            ra.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                            int sequenceCounter4 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (sequenceCounter4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                sequenceCounter4++;
                            }

                            sequenceCounter4 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (sequenceCounter4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                sequenceCounter4++;
                            }

                            sequenceCounter4 = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (sequenceCounter4 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                int sequenceCounter5 = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (sequenceCounter5 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                    sequenceCounter5++;
                                }

                                sequenceCounter4++;
                            }

                            sequenceCounter3++;
                            aic.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Add(ra);
                        }
                        #endregion

                        sequenceCounter2++;
                    }
                    #endregion

                    #region adjudication-results-information
                    sequenceCounter2 = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_RESULTS_INFORMATION"))
                    {
                        if (sequenceCounter2 > 1) WriteMultipleSectionsLog("ADJUDICATION_RESULTS_INFORMATION");
                        aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD");
                        aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD_SYS");
                        aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_ORIG = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_ORIG");
                        aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT = telusApi.getValue("ADJUDICATION_INFORMATION_CONTENT");

                        #region required-action
                        int sequenceCounter3 = 0;
                        // The information's actions have their own list, separate from the
                        // reason's actions above.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                            if (sequenceCounter3 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                            ra.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                            int sequenceCounter4 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (sequenceCounter4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                sequenceCounter4++;
                            }

                            sequenceCounter4 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (sequenceCounter4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                sequenceCounter4++;
                            }

                            sequenceCounter4 = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (sequenceCounter4 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                int sequenceCounter5 = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (sequenceCounter5 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                    sequenceCounter5++;
                                }

                                sequenceCounter4++;
                            }

                            sequenceCounter3++;

                            aic.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Add(ra);
                        }
                        #endregion

                        sequenceCounter2++;
                    }
                    #endregion

                    sectionCount1++;

                    // Appended once both the reason and information loops have finished, so the
                    // list holds fully read objects in section order.
                    lineItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Add(aic);
                }
                #endregion

                // Counted after all four child groups of the element have been read, for the
                // repeat check on the next element section.
                sectionCount++;
            }
            #endregion

            #region adjudicated-invoice Line
            // Reset and reused for the second top-level loop. This ADJUDICATED_INVOICE is queried
            // after the element loop has ended, and its values go into
            // lineItem.ADJUDICATED_INVOICE, separate from the rd invoice that ReadPaymentReason
            // fills under the same section name.
            sectionCount = 0;
            while (telusApi.hasNextSection("ADJUDICATED_INVOICE"))
            {
                if (sectionCount > 1) WriteMultipleSectionsLog("ADJUDICATED_INVOICE");
                // Ten header values read directly from this invoice section. Here the three result
                // code values are read with keys beginning ADJUDICATION_RESULTS_CODE.
                lineItem.ADJUDICATED_INVOICE.ADJUDICATED_RESULTS_IDENTIFIER_ROOT = telusApi.getValue("ADJUDICATED_RESULTS_IDENTIFIER_ROOT");
                lineItem.ADJUDICATED_INVOICE.ADJUDICATED_RESULTS_IDENTIFIER_EXT = telusApi.getValue("ADJUDICATED_RESULTS_IDENTIFIER_EXT");
                lineItem.ADJUDICATED_INVOICE.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                lineItem.ADJUDICATED_INVOICE.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                lineItem.ADJUDICATED_INVOICE.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                lineItem.ADJUDICATED_INVOICE.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE = telusApi.getValue("STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE");
                lineItem.ADJUDICATED_INVOICE.PAID_AMOUNT_VALUE = telusApi.getValue("PAID_AMOUNT_VALUE");
                lineItem.ADJUDICATED_INVOICE.ADJUDICATION_RESULTS_CODE_CD = telusApi.getValue("ADJUDICATION_RESULTS_CODE_CD");
                lineItem.ADJUDICATED_INVOICE.ADJUDICATION_RESULTS_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_RESULTS_CODE_CD_SYS");
                lineItem.ADJUDICATED_INVOICE.ADJUDICATION_RESULTS_CODE_ORIG = telusApi.getValue("ADJUDICATION_RESULTS_CODE_ORIG");

                #region adjudicator
                // The adjudicator and its carrier, stored in the line item's invoice. They follow
                // the same overwrite-per-pass rule as in ReadPaymentReason.
                int sectionCount2 = 0;
                while (telusApi.hasNextSection("ADJUDICATOR"))
                {
                    if (sectionCount2 > 1) WriteMultipleSectionsLog("ADJUDICATOR");
                    lineItem.ADJUDICATED_INVOICE.ADJUDICATOR.ADJUDICATION_DATE_TIME_VALUE = telusApi.getValue("ADJUDICATION_DATE_TIME_VALUE");
                    lineItem.ADJUDICATED_INVOICE.ADJUDICATOR.ADJUDICATOR_ID_ROOT = telusApi.getValue("ADJUDICATOR_ID_ROOT");
                    lineItem.ADJUDICATED_INVOICE.ADJUDICATOR.ADJUDICATOR_ID_EXT = telusApi.getValue("ADJUDICATOR_ID_EXT");

                    #region carrier
                    int sectionCount3 = 0;
                    while (telusApi.hasNextSection("CARRIER"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("CARRIER");
                        lineItem.ADJUDICATED_INVOICE.ADJUDICATOR.CARRIER.ADJUDICATOR_INSURANCE_CARRIER_ID_ROOT = telusApi.getValue("ADJUDICATOR_INSURANCE_CARRIER_ID_ROOT");
                        lineItem.ADJUDICATED_INVOICE.ADJUDICATOR.CARRIER.ADJUDICATOR_INSURANCE_CARRIER_ID_EXT = telusApi.getValue("ADJUDICATOR_INSURANCE_CARRIER_ID_EXT");

                        sectionCount3++;
                    }
                    #endregion

                    sectionCount2++;
                }
                #endregion

                #region policy
                // The policy for this line item's invoice. The same mixing rule applies: a second
                // POLICY pass that lacks a child section keeps the first pass's values for that
                // child.
                sectionCount2 = 0;
                while (telusApi.hasNextSection("POLICY"))
                {
                    if (sectionCount2 > 1) WriteMultipleSectionsLog("POLICY");
                    lineItem.ADJUDICATED_INVOICE.POLICY.COB_SEQUENCE_AS_ADJUDICATED_VALUE = telusApi.getValue("COB_SEQUENCE_AS_ADJUDICATED_VALUE");
                    lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_ID_ROOT = telusApi.getValue("POLICY_ID_ROOT");
                    lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_ID_EXT = telusApi.getValue("POLICY_ID_EXT");
                    lineItem.ADJUDICATED_INVOICE.POLICY.COVERED_PARTY_IDENTIFIER_ROOT = telusApi.getValue("COVERED_PARTY_IDENTIFIER_ROOT");
                    lineItem.ADJUDICATED_INVOICE.POLICY.COVERED_PARTY_IDENTIFIER_EXT = telusApi.getValue("COVERED_PARTY_IDENTIFIER_EXT");
                    lineItem.ADJUDICATED_INVOICE.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_CD = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_CD");
                    lineItem.ADJUDICATED_INVOICE.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS");
                    lineItem.ADJUDICATED_INVOICE.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_ORIG = telusApi.getValue("RELATIONSHIP_TO_POLICY_HOLDER_ORIG");

                    #region policy-type
                    int sectionCount3 = 0;
                    // The policy type value and system code are overwritten together per section.
                    while (telusApi.hasNextSection("POLICY_TYPE"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("POLICY_TYPE");
                        lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_TYPE.POLICY_TYPE_VALUE = telusApi.getValue("POLICY_TYPE_VALUE");
                        lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_TYPE.POLICY_TYPE_CD_SYS = telusApi.getValue("POLICY_TYPE_CD_SYS");

                        sectionCount3++;
                    }
                    #endregion

                    #region personal-relationship
                    sectionCount3 = 0;
                    while (telusApi.hasNextSection("PERSONAL_RELATIONSHIP"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("PERSONAL_RELATIONSHIP");
                        lineItem.ADJUDICATED_INVOICE.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_CD = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_CD");
                        lineItem.ADJUDICATED_INVOICE.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_CD_SYS = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_CD_SYS");
                        lineItem.ADJUDICATED_INVOICE.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_ORIG = telusApi.getValue("PERSONAL_RELATIONSHIP_TYPE_ORIG");

                        sectionCount3++;
                    }
                    #endregion

                    #region policy-holder-identification
                    // The holder identification has the same layout as in ReadPaymentReason:
                    // identifier pair, then person with name, prefix, given name and birth date.
                    sectionCount3 = 0;
                    while (telusApi.hasNextSection("POLICY_HOLDER_IDENTIFICATION"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_IDENTIFICATION");

                        // Declared inside the identification pass, so the identifier and person
                        // counts restart for each POLICY_HOLDER_IDENTIFICATION section.
                        int sectionCount4 = 0;
                        while (telusApi.hasNextSection("POLICY_HOLDER_IDENTIFIER"))
                        {
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_IDENTIFIER");
                            lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_ROOT = telusApi.getValue("POLICY_HOLDER_IDENTIFIER_ROOT");
                            lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_EXT = telusApi.getValue("POLICY_HOLDER_IDENTIFIER_EXT");

                            sectionCount4++;
                        }

                        sectionCount4 = 0;
                        while (telusApi.hasNextSection("POLICY_HOLDER_PERSON"))
                        {
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_PERSON");
                            lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_FAMILY = telusApi.getValue("POLICY_HOLDER_NAME_FAMILY");
                            lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_PREFIX = telusApi.getValue("POLICY_HOLDER_NAME_PREFIX");

                            // The given name and birth date each have their own child section of
                            // the person and are searched in that order.
                            int sectionCount5 = 0;
                            while (telusApi.hasNextSection("POLICY_HOLDER_NAME_GIVEN"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_NAME_GIVEN");
                                lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_GIVEN.POLICY_HOLDER_NAME_GIVEN_VALUE = telusApi.getValue("POLICY_HOLDER_NAME_GIVEN_VALUE");

                                sectionCount5++;
                            }

                            sectionCount5 = 0;
                            while (telusApi.hasNextSection("POLICY_HOLDER_BIRTH_DATE"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("POLICY_HOLDER_BIRTH_DATE");
                                lineItem.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_BIRTH_DATE.POLICY_HOLDER_BIRTH_DATE_VALUE = telusApi.getValue("POLICY_HOLDER_BIRTH_DATE_VALUE");

                                sectionCount5++;
                            }

                            sectionCount4++;
                        }

                        sectionCount3++;
                    }
                    #endregion

                    #region carrier-identification
                    sectionCount3 = 0;
                    // The carrier identification id pair is the last child read for this policy.
                    while (telusApi.hasNextSection("CARRIER_IDENTIFICATION"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("CARRIER_IDENTIFICATION");
                        lineItem.ADJUDICATED_INVOICE.POLICY.CARRIER_IDENTIFICATION.CARRIER_ID_ROOT = telusApi.getValue("CARRIER_ID_ROOT");
                        lineItem.ADJUDICATED_INVOICE.POLICY.CARRIER_IDENTIFICATION.CARRIER_ID_EXT = telusApi.getValue("CARRIER_ID_EXT");

                        sectionCount3++;
                    }
                    #endregion

                    sectionCount2++;
                }
                #endregion

                #region component-invoice-element
                // Component elements nested inside this line item's invoice. Each pass makes a
                // COMPONENT_INVOICE_ELEMENT and appends it to
                // lineItem.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT. These are read inline
                // rather than through ReadLineItem, so they do not recurse: each holds only an
                // element line item and no invoice of its own.
                sectionCount2 = 0;
                while (telusApi.hasNextSection("COMPONENT_INVOICE_ELEMENT"))
                {
                    // Created before its child loop, so a component section with no
                    // ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM still adds an object holding only
                    // starting values.
                    EClaimsLib.Model.COMPONENT_INVOICE_ELEMENT ciel = new EClaimsLib.Model.COMPONENT_INVOICE_ELEMENT();
                    if (sectionCount2 > 1) WriteMultipleSectionsLog("COMPONENT_INVOICE_ELEMENT");

                    int sectionCount3 = 0;
                    // One ciel holds a single element line item object. Several element sections
                    // inside one component overwrite its direct values, while their required
                    // actions and code groups keep appending to the same lists.
                    while (telusApi.hasNextSection("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT = telusApi.getValue("ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT = telusApi.getValue("ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_CD");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_VALUE = telusApi.getValue("ADJUDICATED_UNIT_QUANTITY_VALUE");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_UNIT = telusApi.getValue("ADJUDICATED_UNIT_QUANTITY_UNIT");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_AMOUNT = telusApi.getValue("ADJUDICATED_UNIT_PRICE_AMOUNT");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_DENOMINATOR = telusApi.getValue("ADJUDICATED_UNIT_PRICE_DENOMINATOR");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT = telusApi.getValue("ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_RESULT_CODE_CD_SYS");
                        ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_ORIG = telusApi.getValue("ADJUDICATION_RESULT_CODE_ORIG");

                        #region factor-number
                        // Reset for every element line item pass because it is declared inside
                        // that pass.
                        int sectionCount4 = 0;
                        while (telusApi.hasNextSection("FACTOR_NUMBER"))
                        {
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("FACTOR_NUMBER");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.FACTOR_NUMBER.FACTOR_NUMBER_VALUE = telusApi.getValue("FACTOR_NUMBER_VALUE");

                            sectionCount4++;
                        }
                        #endregion

                        #region required-action
                        sectionCount4 = 0;
                        // Required actions of the nested element read three code values and the
                        // optional children, then join ciel's element list.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                            ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                            int sectionCount5 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                sectionCount5++;
                            }

                            sectionCount5 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                sectionCount5++;
                            }

                            sectionCount5 = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                int sectionCount6 = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (sectionCount6 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                    sectionCount6++;
                                }

                                sectionCount5++;
                            }

                            sectionCount4++;

                            // Added to the nested element's list, not to the line item's own
                            // element list filled by the first top-level loop.
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.REQUIRED_ACTION.Add(ra);
                        }
                        #endregion

                        #region submitted-invoice-element-reference
                        sectionCount4 = 0;
                        // The single submitted reference of the nested element. Its twelve values
                        // are replaced together per section.
                        while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_REFERENCE"))
                        {
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_GROUPING_IDENTIFIER_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_ROOT");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_GROUPING_IDENTIFIER_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_EXT");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_ORIG");
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE");

                            sectionCount4++;
                        }
                        #endregion

                        #region adjudication-and-information-codes
                        sectionCount4 = 0;
                        // Code groups of the nested element. One new object per pass, filled and
                        // then appended to ciel's element.
                        while (telusApi.hasNextSection("ADJUDICATION_AND_INFORMATION_CODES"))
                        {
                            EClaimsLib.Model.ADJUDICATION_AND_INFORMATION_CODES aic = new EClaimsLib.Model.ADJUDICATION_AND_INFORMATION_CODES();
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("ADJUDICATION_AND_INFORMATION_CODES");

                            #region adjudication-result-reason
                            int sectionCount5 = 0;
                            while (telusApi.hasNextSection("ADJUDICATION_RESULT_REASON"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("ADJUDICATION_RESULT_REASON");
                                aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD = telusApi.getValue("ADJUDICATION_REASON_CODE_CD");
                                aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_REASON_CODE_CD_SYS");
                                aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_ORIG = telusApi.getValue("ADJUDICATION_REASON_CODE_ORIG");
                                aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CONTENT = telusApi.getValue("ADJUDICATION_REASON_CONTENT");

                                #region required-action
                                int sectionCount6 = 0;
                                // Nested three levels below the component: these actions read the
                                // negation indicator and are stored in the reason sub-object of
                                // this aic.
                                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                                {
                                    EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                                    if (sectionCount6 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                                    ra.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                                    ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                                    ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                                    ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                                    int sectionCount7 = 0;
                                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                                    {
                                        if (sectionCount7 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                        ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                        ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                        sectionCount7++;
                                    }

                                    sectionCount7 = 0;
                                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                                    {
                                        if (sectionCount7 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                        ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                        sectionCount7++;
                                    }

                                    sectionCount7 = 0;
                                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                                    {
                                        if (sectionCount7 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                        // The deepest counter in this method. Each loop level
                                        // declares its own, so the names reach sectionCount8
                                        // without any of them sharing values.
                                        int sectionCount8 = 0;
                                        while (telusApi.hasNextSection("FORM_TYPE"))
                                        {
                                            if (sectionCount8 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                            ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                            ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                            sectionCount8++;
                                        }

                                        sectionCount7++;
                                    }

                                    sectionCount6++;

                                    aic.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Add(ra);
                                }
                                #endregion

                                sectionCount5++;
                            }
                            #endregion

                            #region adjudication-results-information
                            sectionCount5 = 0;
                            while (telusApi.hasNextSection("ADJUDICATION_RESULTS_INFORMATION"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("ADJUDICATION_RESULTS_INFORMATION");
                                aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD");
                                aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD_SYS");
                                aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_ORIG = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_ORIG");
                                aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT = telusApi.getValue("ADJUDICATION_INFORMATION_CONTENT");

                                #region required-action
                                int sectionCount6 = 0;
                                // The information's actions, kept in their own list on this aic.
                                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                                {
                                    EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                                    if (sectionCount6 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                                    ra.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                                    ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                                    ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                                    ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                                    int sectionCount7 = 0;
                                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                                    {
                                        if (sectionCount7 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                        ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                        ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                        sectionCount7++;
                                    }

                                    sectionCount7 = 0;
                                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                                    {
                                        if (sectionCount7 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                        ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                        sectionCount7++;
                                    }

                                    sectionCount7 = 0;
                                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                                    {
                                        if (sectionCount7 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                        int sectionCount8 = 0;
                                        while (telusApi.hasNextSection("FORM_TYPE"))
                                        {
                                            if (sectionCount8 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                            ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                            ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                            sectionCount8++;
                                        }

                                        sectionCount7++;
                                    }

                                    sectionCount6++;

                                    aic.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Add(ra);
                                }
                                #endregion

                                sectionCount5++;
                            }
                            #endregion

                            sectionCount4++;

                            // Appended after both reason and information are read, so ciel's list
                            // receives complete objects.
                            ciel.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Add(aic);
                        }
                        #endregion

                        // Counts element line item passes inside one component, for the repeat
                        // check only.
                        sectionCount3++;
                    }

                    // Appended after all element passes of this component. Incrementing the
                    // counter on the next line instead of before the Add makes no difference.
                    lineItem.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT.Add(ciel);
                    sectionCount2++;
                }
                #endregion

                #region required-action
                // The line item's invoice-level required actions: three code values and optional
                // children, appended to lineItem.ADJUDICATED_INVOICE.REQUIRED_ACTION in section
                // order.
                sectionCount2 = 0;
                while (telusApi.hasNextSection("REQUIRED_ACTION"))
                {
                    EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                    if (sectionCount2 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                    ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                    ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                    ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                    int sectionCount3 = 0;
                    // The identifier pair is replaced on each identifier section, so the action
                    // keeps the last one.
                    while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                        ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                        ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                        sectionCount3++;
                    }

                    sectionCount3 = 0;
                    while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                        ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                        sectionCount3++;
                    }

                    sectionCount3 = 0;
                    while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                        int sectionCount4 = 0;
                        // The form code value and system code are read only through
                        // TO_BE_SPECIFIED_ON, and the last pair read stays on ra.
                        while (telusApi.hasNextSection("FORM_TYPE"))
                        {
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                            ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                            ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                            sectionCount4++;
                        }

                        sectionCount3++;
                    }

                    sectionCount2++;

                    // Appended after all children are read. An action without children still
                    // appears, with its codes only.
                    lineItem.ADJUDICATED_INVOICE.REQUIRED_ACTION.Add(ra);
                }
                #endregion

                #region submitted-invoice-element-reference
                sectionCount2 = 0;
                // The single submitted reference of the line item's invoice. Its twelve values are
                // replaced together per section.
                while (telusApi.hasNextSection("SUBMITTED_INVOICE_ELEMENT_REFERENCE"))
                {
                    if (sectionCount2 > 1) WriteMultipleSectionsLog("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_GROUPING_IDENTIFIER_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_ROOT");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_GROUPING_IDENTIFIER_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIER_EXT");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT = telusApi.getValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_ORIG = telusApi.getValue("SUBMITTED_PRODUCT_SERVICE_CODE_ORIG");
                    lineItem.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE = telusApi.getValue("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE");

                    sectionCount2++;
                }
                #endregion

                #region adjudication-and-information-codes
                sectionCount2 = 0;
                // Code groups of the line item's invoice. One new object per pass, appended to
                // lineItem.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES once its reason
                // and information parts are read.
                while (telusApi.hasNextSection("ADJUDICATION_AND_INFORMATION_CODES"))
                {
                    EClaimsLib.Model.ADJUDICATION_AND_INFORMATION_CODES aic = new EClaimsLib.Model.ADJUDICATION_AND_INFORMATION_CODES();
                    if (sectionCount2 > 1) WriteMultipleSectionsLog("ADJUDICATION_AND_INFORMATION_CODES");

                    #region adjudication-result-reason
                    int sectionCount3 = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_RESULT_REASON"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("ADJUDICATION_RESULT_REASON");
                        aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD = telusApi.getValue("ADJUDICATION_REASON_CODE_CD");
                        aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_REASON_CODE_CD_SYS");
                        aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_ORIG = telusApi.getValue("ADJUDICATION_REASON_CODE_ORIG");
                        aic.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CONTENT = telusApi.getValue("ADJUDICATION_REASON_CONTENT");

                        #region required-action
                        int sectionCount4 = 0;
                        // In this block the reason's actions are filled from the three
                        // REQUIRED_ACTION_CODE values and their optional children.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                            ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                            int sectionCount5 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                sectionCount5++;
                            }

                            sectionCount5 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                sectionCount5++;
                            }

                            sectionCount5 = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                int sectionCount6 = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (sectionCount6 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                    sectionCount6++;
                                }

                                sectionCount5++;
                            }

                            sectionCount4++;

                            aic.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Add(ra);
                        }
                        #endregion

                        sectionCount3++;
                    }
                    #endregion

                    #region adjudication-results-information
                    sectionCount3 = 0;
                    while (telusApi.hasNextSection("ADJUDICATION_RESULTS_INFORMATION"))
                    {
                        if (sectionCount3 > 1) WriteMultipleSectionsLog("ADJUDICATION_RESULTS_INFORMATION");
                        aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD");
                        aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD_SYS = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_CD_SYS");
                        aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_ORIG = telusApi.getValue("ADJUDICATION_INFORMATION_CODE_ORIG");
                        aic.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT = telusApi.getValue("ADJUDICATION_INFORMATION_CONTENT");

                        #region required-action
                        int sectionCount4 = 0;
                        // The information's actions here read REQUIRED_ACTION_NEGATION_INDICATOR
                        // as well as the three code values.
                        while (telusApi.hasNextSection("REQUIRED_ACTION"))
                        {
                            EClaimsLib.Model.REQUIRED_ACTION ra = new EClaimsLib.Model.REQUIRED_ACTION();
                            if (sectionCount4 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION");
                            ra.REQUIRED_ACTION_NEGATION_INDICATOR = telusApi.getValue("REQUIRED_ACTION_NEGATION_INDICATOR");
                            ra.REQUIRED_ACTION_CODE_CD = telusApi.getValue("REQUIRED_ACTION_CODE_CD");
                            ra.REQUIRED_ACTION_CODE_CD_SYS = telusApi.getValue("REQUIRED_ACTION_CODE_CD_SYS");
                            ra.REQUIRED_ACTION_CODE_ORIG = telusApi.getValue("REQUIRED_ACTION_CODE_ORIG");

                            int sectionCount5 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_IDENTIFIER"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_IDENTIFIER");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_ROOT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_ROOT");
                                ra.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT = telusApi.getValue("REQUIRED_ACTION_IDENTIFIER_EXT");

                                sectionCount5++;
                            }

                            sectionCount5 = 0;
                            while (telusApi.hasNextSection("REQUIRED_ACTION_DESCRIPTION"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("REQUIRED_ACTION_DESCRIPTION");
                                ra.REQUIRED_ACTION_DESCRIPTION.REQUIRED_ACTION_DESCRIPTION_CONTENT = telusApi.getValue("REQUIRED_ACTION_DESCRIPTION_CONTENT");

                                sectionCount5++;
                            }

                            sectionCount5 = 0;
                            while (telusApi.hasNextSection("TO_BE_SPECIFIED_ON"))
                            {
                                if (sectionCount5 > 1) WriteMultipleSectionsLog("TO_BE_SPECIFIED_ON");

                                int sectionCount6 = 0;
                                while (telusApi.hasNextSection("FORM_TYPE"))
                                {
                                    if (sectionCount6 > 1) WriteMultipleSectionsLog("FORM_TYPE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE = telusApi.getValue("FORM_CODE_VALUE");
                                    ra.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_CD_SYS = telusApi.getValue("FORM_CODE_CD_SYS");

                                    sectionCount6++;
                                }

                                sectionCount5++;
                            }

                            sectionCount4++;

                            aic.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Add(ra);
                        }
                        #endregion

                        sectionCount3++;
                    }
                    #endregion

                    sectionCount2++;

                    // Appended after both child loops have finished, so the list holds complete
                    // objects in section order.
                    lineItem.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Add(aic);
                }
                #endregion

                // Counts the invoice pass after all its child groups are done, for the repeat
                // check on the next ADJUDICATED_INVOICE section.
                sectionCount++;
            }
            #endregion

            // Returns the filled item. If neither top-level section was found, it comes back with
            // only its starting values, and ReadPaymentReason still stores it in LineItems under
            // the next key.
            return lineItem;
        }
        #endregion
    }
}
