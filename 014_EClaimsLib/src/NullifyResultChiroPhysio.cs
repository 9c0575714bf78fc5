/*
 * Fills a NullifyResponseData, held as RD, from the API object. The overridden read hook first
 * copies five flat invoice values. It then walks the previous adjudication results as nested while
 * loops, one loop per section type, each reading while hasNextSection reports another section of
 * that name. Each nested section writes into one fixed property path on the response, so if a
 * section repeats, later occurrences overwrite earlier ones and only the last is kept. Per-loop
 * counters call WriteMultipleSectionsLog when a section repeats.
 */
using NLog;
using static eClaimsAPI.Api;
using EClaimsLib.Model;

namespace EClaimsLib
{
    public class NullifyResultChiroPhysio : ResultChiroPhysioBase
    {
        public NullifyResultChiroPhysio()
        {
            // RD is set here so that the as-casts in ReadInvoiceInfo and
            // ReadPreviousAdjudicationResult find a NullifyResponseData.
            RD = new NullifyResponseData();
        }

        protected override void ReadCustomFieldsToTelusApi(eClaimsAPI.Api._Api telusApi)
        {
            // Flat invoice values are read before the nested section walk starts.
            ReadInvoiceInfo(telusApi);
            ReadPreviousAdjudicationResult(telusApi);
        }

        private void ReadInvoiceInfo(eClaimsAPI.Api._Api telusApi)
        {
            // Each property is copied from the API key of the same name, with no conversion.
            NullifyResponseData response = RD as NullifyResponseData;

            response.INVOICE_GROUPING_IDENTIFIERS_ROOT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIERS_ROOT");
            response.INVOICE_GROUPING_IDENTIFIERS_EXT = telusApi.getValue("INVOICE_GROUPING_IDENTIFIERS_EXT");
            response.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
            response.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
            response.INVOICE_SUBTOTAL_VALUE = telusApi.getValue("INVOICE_SUBTOTAL_VALUE");
        }
        private void ReadPreviousAdjudicationResult(eClaimsAPI.Api._Api telusApi)
        {
            NullifyResponseData response = RD as NullifyResponseData;

            // Each counter holds how many sections its loop has already read. It is tested before
            // it is incremented, so for the first section it is 0, for the second 1 and for the
            // third 2. The "> 1" test therefore logs from the third section of a kind onward, once
            // per extra section.
            int numPrevAdjRes = 0;
            while (telusApi.hasNextSection("PREVIOUS_ADJUDICATION_RESULTS"))
            {
                if (numPrevAdjRes > 1)
                {
                    WriteMultipleSectionsLog("PREVIOUS_ADJUDICATION_RESULTS");
                }

                // Declared inside the outer loop, this counter restarts at zero for each
                // PREVIOUS_ADJUDICATION_RESULTS section.
                int numAdjdAdjElementGroup = 0;
                while (telusApi.hasNextSection("ADJUDICATED_INVOICE_ELEMENT_GROUP"))
                {
                    if (numAdjdAdjElementGroup > 1)
                    {
                        WriteMultipleSectionsLog("ADJUDICATED_INVOICE_ELEMENT_GROUP");
                    }

                    // These assignments overwrite. With two element groups, the second group's
                    // values remain in the response.
                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.ADJUDICATED_RESULTS_IDENTIFIER_ROOT = telusApi.getValue("ADJUDICATED_RESULTS_IDENTIFIER_ROOT");
                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.ADJUDICATED_RESULTS_IDENTIFIER_EXT = telusApi.getValue("ADJUDICATED_RESULTS_IDENTIFIER_EXT");
                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.INVOICE_TYPE_CD = telusApi.getValue("INVOICE_TYPE_CD");
                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.INVOICE_TYPE_CD_SYS = telusApi.getValue("INVOICE_TYPE_CD_SYS");
                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.INVOICE_TYPE_ORIG = telusApi.getValue("INVOICE_TYPE_ORIG");
                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE = telusApi.getValue("STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE");
                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAID_AMOUNT_VALUE = telusApi.getValue("PAID_AMOUNT_VALUE");

                    int numPmtIntentReason = 0;
                    // This loop is nested in the element-group loop, so payment intent reasons are
                    // read only within an element group and are written to that single path.
                    while (telusApi.hasNextSection("PAYMENT_INTENT_REASON"))
                    {
                        if (numPmtIntentReason > 1)
                        {
                            WriteMultipleSectionsLog("PAYMENT_INTENT_REASON");
                        }
                        // Only the total amount is read at this level. The date, payee and payor
                        // sections below are read in that order while still inside this reason.
                        response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE = telusApi.getValue("TOTAL_INTENT_PAYMENT_AMOUNT_VALUE");

                        int numPmtIntentDateTime = 0;
                        while (telusApi.hasNextSection("PAYMENT_INTENT_DATE_TIME"))
                        {
                            if (numPmtIntentDateTime > 1)
                            {
                                WriteMultipleSectionsLog("PAYMENT_INTENT_DATE_TIME");
                            }
                            response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYMENT_INTENT_DATE_TIME.PAYMENT_INTENT_DATE_TIME_VALUE = telusApi.getValue("PAYMENT_INTENT_DATE_TIME_VALUE");
                            numPmtIntentDateTime++;
                        }

                        // numPmtIntentDateTime is reset and reused to count PAYEE_IDENTIFICATION
                        // sections. It is reset again at the PAYOR_ORGANIZATION loop and reused
                        // there.
                        numPmtIntentDateTime = 0;
                        while (telusApi.hasNextSection("PAYEE_IDENTIFICATION"))
                        {
                            if (numPmtIntentDateTime > 1)
                            {
                                WriteMultipleSectionsLog("PAYEE_IDENTIFICATION");
                            }

                            // This counter counts PAYEE_PERSON sections and is later reset and
                            // reused for PAYEE_ORGANIZATION.
                            int numPayeePersonIdentification = 0;
                            numPayeePersonIdentification = 0;
                            while (telusApi.hasNextSection("PAYEE_PERSON"))
                            {
                                if (numPayeePersonIdentification > 1)
                                {
                                    WriteMultipleSectionsLog("PAYEE_PERSON");
                                }
                                response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_FAMILY = telusApi.getValue("PAYEE_NAME_FAMILY");
                                response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_PREFIX = telusApi.getValue("PAYEE_NAME_PREFIX");
                                response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_PERSON.RELATIONSHIP_CODE = telusApi.getValue("RELATIONSHIP_CODE");

                                // The response has a single PAYEE_NAME_GIVEN_VALUE field, so with
                                // several given-name sections only the last value is kept.
                                int numPayeeNameGiven = 0;
                                while (telusApi.hasNextSection("PAYEE_NAME_GIVEN"))
                                {
                                    if (numPayeeNameGiven > 1)
                                    {
                                        WriteMultipleSectionsLog("PAYEE_NAME_GIVEN");
                                    }
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_GIVEN.PAYEE_NAME_GIVEN_VALUE = telusApi.getValue("PAYEE_NAME_GIVEN_VALUE");
                                    numPayeeNameGiven++;
                                }

                                // numPayeeNameGiven is reset and reused here to count
                                // PAYEE_ADDRESS sections.
                                numPayeeNameGiven = 0;
                                while (telusApi.hasNextSection("PAYEE_ADDRESS"))
                                {
                                    if (numPayeeNameGiven > 1)
                                    {
                                        WriteMultipleSectionsLog("PAYEE_ADDRESS");
                                    }
                                    // Street, city, postal code and state go to one address
                                    // object, so a later address section replaces all four values.
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_STREET = telusApi.getValue("PAYEE_ADDRESS_STREET");
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_CITY = telusApi.getValue("PAYEE_ADDRESS_CITY");
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_POSTAL_CODE = telusApi.getValue("PAYEE_ADDRESS_POSTAL_CODE");
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_STATE = telusApi.getValue("PAYEE_ADDRESS_STATE");

                                    numPayeeNameGiven++;
                                }

                                numPayeePersonIdentification++;
                            }

                            numPayeePersonIdentification = 0;
                            // The person and organization loops both run within the same
                            // PAYEE_IDENTIFICATION pass, so either or both payee kinds may be
                            // filled.
                            while (telusApi.hasNextSection("PAYEE_ORGANIZATION"))
                            {
                                if (numPayeePersonIdentification > 1)
                                {
                                    WriteMultipleSectionsLog("PAYEE_ORGANIZATION");
                                }

                                // The organization name is read before that organization's nested
                                // address sections.
                                response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT = telusApi.getValue("PAYEE_ORGANIZATION_NAME_CONTENT");

                                int numPayeeOrgAddress = 0;
                                while (telusApi.hasNextSection("PAYEE_ORGANIZATION_ADDRESS"))
                                {
                                    if (numPayeeOrgAddress > 1)
                                    {
                                        WriteMultipleSectionsLog("PAYEE_ORGANIZATION_ADDRESS");
                                    }
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_STREET = telusApi.getValue("PAYEE_ORGANIZATION_ADDRESS_STREET");
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_CITY = telusApi.getValue("PAYEE_ORGANIZATION_ADDRESS_CITY");
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE = telusApi.getValue("PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE");
                                    response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_STATE = telusApi.getValue("PAYEE_ORGANIZATION_ADDRESS_STATE");

                                    numPayeeOrgAddress++;
                                }

                                numPayeePersonIdentification++;
                            }

                            numPmtIntentDateTime++;
                        }

                        numPmtIntentDateTime = 0;
                        // Payor sections are read after the payee loops, inside the same payment
                        // intent reason.
                        while (telusApi.hasNextSection("PAYOR_ORGANIZATION"))
                        {
                            if (numPmtIntentDateTime > 1)
                            {
                                WriteMultipleSectionsLog("PAYOR_ORGANIZATION");
                            }

                            int numPayorIdentifier = 0;
                            while (telusApi.hasNextSection("PAYOR_IDENTIFIER"))
                            {
                                if (numPayorIdentifier > 1)
                                {
                                    WriteMultipleSectionsLog("PAYOR_IDENTIFIER");
                                }
                                // Root and extension are read as a pair for each PAYOR_IDENTIFIER.
                                // A repeated identifier replaces both values.
                                response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYOR_ORGANIZATION.PAYOR_IDENTIFIER.PAYOR_IDENTIFIER_ROOT = telusApi.getValue("PAYOR_IDENTIFIER_ROOT");
                                response.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAYMENT_INTENT_REASON.PAYOR_ORGANIZATION.PAYOR_IDENTIFIER.PAYOR_IDENTIFIER_EXT = telusApi.getValue("PAYOR_IDENTIFIER_EXT");

                                numPayorIdentifier++;
                            }

                            numPmtIntentDateTime++;
                        }

                        numPmtIntentReason++;
                    }

                    numAdjdAdjElementGroup++;
                }

                // This increment only feeds the repeat log test. The loop ends only when
                // hasNextSection returns false.
                numPrevAdjRes++;
            }
        }
    }
}
