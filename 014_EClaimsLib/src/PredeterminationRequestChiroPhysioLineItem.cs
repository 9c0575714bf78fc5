/*
 * Writes one invoice line of a predetermination request into an _Api object as nested sections and
 * named values. All data is read from the PredeterminationRequestData held in TD, and the per-line
 * values are picked out by LineItemNumber. FillInLineItem writes the line's identifiers, amounts
 * and sequence number, then a product or service block chosen by ItemType. Either block calls
 * PopulateProductServiceCommonFields to add the performer, an optional referrer and the service
 * location. Each addSection is closed by an endSection for the same section in reverse order, so
 * new steps must keep that nesting.
 */
using System;
using System.Reflection;
using static eClaimsAPI.Api;
using EClaimsLib.Model;

namespace EClaimsLib
{
    public class PredeterminationRequestChiroPhysioLineItem
    {
        /// <summary>
        /// Not set by the constructor, so it must be assigned before FillInLineItem; null or any
        /// value other than TD.ItemCategory__Product takes the service path in both methods.
        /// </summary>
        public string ItemType;

        public PredeterminationRequestData TD { get; private set; }

        public string LineItemNumber { get; set; }

        /// <summary>
        /// Only stores the number and the shared request data; nothing is written to the API until
        /// FillInLineItem runs.
        /// </summary>
        public PredeterminationRequestChiroPhysioLineItem(string lineItemNumber, PredeterminationRequestData requestData)
        {
            LineItemNumber = lineItemNumber;
            TD = requestData;
        }

        /// <summary>
        /// Entry point for one line; claimId is used only to build the line's identifier extension.
        /// </summary>
        internal void FillInLineItem(_Api telusApi, string claimId)
        {
            telusApi.addSection(TD.INVOICE_COMPONENT__Section);

            // Both identifiers end with the line number; with root "R", claim "C1" and line "2",
            // the values written are "R.2" and "C1.2".
            telusApi.setValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT", TD.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT + "." + LineItemNumber);
            telusApi.setValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT", claimId + "." + LineItemNumber);
            // Each per-line collection is indexed by the LineItemNumber string, and the
            // three-argument SetValue strips "__LineItems", so the value is written as
            // SUBMITTED_PRODUCT_SERVICE_CODE_CD.
            SetValue(telusApi, "SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems", TD.SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems[LineItemNumber]);
            SetValue(telusApi, "SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS__LineItems", TD.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS__LineItems[LineItemNumber]);
            SetValue(telusApi, "SUBMITTED_UNIT_QUANTITY_VALUE__LineItems", TD.SUBMITTED_UNIT_QUANTITY_VALUE__LineItems[LineItemNumber]);
            SetValue(telusApi, "SUBMITTED_UNIT_QUANTITY_UNIT__LineItems", TD.SUBMITTED_UNIT_QUANTITY_UNIT__LineItems[LineItemNumber]);
            SetValue(telusApi, "SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems", TD.SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems[LineItemNumber]);
            SetValue(telusApi, "SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR__LineItems", TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR__LineItems[LineItemNumber]);
            SetValue(telusApi, "SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems", TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems[LineItemNumber]);
            SetValue(telusApi, "SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems", TD.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems[LineItemNumber]);

            // The sequence number repeats LineItemNumber inside its own section, which opens and
            // closes within the invoice component.
            telusApi.addSection(TD.SEQUENCE_NUMBER__Section);
            telusApi.setValue("SEQUENCE_NUMBER_VALUE", LineItemNumber);
            telusApi.endSection(TD.SEQUENCE_NUMBER__Section);

            // Start Submitted Invoice Information
            telusApi.addSection(TD.SUBMITTED_INVOICE_INFORMATION__Section);

            // Product lines get a BILLABLE_CLINICAL_PRODUCT block with sale times and a product
            // code; every other ItemType gets a service block with a procedure code and occurrence
            // times.
            if (ItemType == TD.ItemCategory__Product)
            {
                telusApi.addSection(TD.BILLABLE_CLINICAL_PRODUCT__Section);

                telusApi.setValue("ACT_MOOD", TD.ACT_MOOD);
                telusApi.setValue("BILLABLE_CLINICAL_PRODUCT_CODE_CD", TD.BILLABLE_CLINICAL_PRODUCT_CODE_CD);
                telusApi.setValue("BILLABLE_CLINICAL_PRODUCT_CODE_CD_SYS", TD.BILLABLE_CLINICAL_PRODUCT_CODE_CD_SYS);
                // Everything after the first "__" is dropped, so "__LineItens" and "__LineItems"
                // suffixes both produce the bare name, e.g. TIME_OF_SALE_LOW.
                SetValue(telusApi, "TIME_OF_SALE_LOW__LineItens", TD.TIME_OF_SALE_LOW__LineItens[LineItemNumber]);
                SetValue(telusApi, "TIME_OF_SALE_HIGH__LineItens", TD.TIME_OF_SALE_HIGH__LineItens[LineItemNumber]);
                SetValue(telusApi, "PRODUCT_CODE_CD__LineItens", TD.PRODUCT_CODE_CD__LineItens[LineItemNumber]);
                SetValue(telusApi, "PRODUCT_CODE_CD_SYS__LineItens", TD.PRODUCT_CODE_CD_SYS__LineItens[LineItemNumber]);

                // Called while the product section is still open, so performer, referrer and
                // location land inside it.
                PopulateProductServiceCommonFields(telusApi);

                telusApi.endSection(TD.BILLABLE_CLINICAL_PRODUCT__Section);
            }
            else
            {
                telusApi.addSection(TD.BILLABLE_CLINICAL_SERVICE__Section);

                telusApi.setValue("ACT_MOOD", TD.ACT_MOOD);
                SetValue(telusApi, "PROCEDURE_CODE_CD__LineItens", TD.PROCEDURE_CODE_CD__LineItens[LineItemNumber]);
                SetValue(telusApi, "PROCEDURE_CODE_CD_SYS__LineItens", TD.PROCEDURE_CODE_CD_SYS__LineItens[LineItemNumber]);
                SetValue(telusApi, "DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens", TD.DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens[LineItemNumber]);
                SetValue(telusApi, "DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens", TD.DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens[LineItemNumber]);

                // Same common fields as the product branch, nested inside the service section
                // here.
                PopulateProductServiceCommonFields(telusApi);

                telusApi.endSection(TD.BILLABLE_CLINICAL_SERVICE__Section);
            }

            // End Submitted Invoice Information
            telusApi.endSection(TD.SUBMITTED_INVOICE_INFORMATION__Section);

            telusApi.endSection(TD.INVOICE_COMPONENT__Section);
        }

        /// <summary>
        /// Writes performer, optional referrer and service location into whichever billable section
        /// the caller has open, reading only TD and ItemType.
        /// </summary>
        private void PopulateProductServiceCommonFields(_Api telusApi)
        {
            string performerSection = TD.SERVICE_PERFORMER__Section;
            string referrerSection = TD.SERVICE_REFERRER__Section;

            // Repeats the caller's ItemType test to pick section names: products use
            // PERFORMER/REFERRER, everything else uses SERVICE_PERFORMER/SERVICE_REFERRER.
            if (ItemType == TD.ItemCategory__Product)
            {
                performerSection = TD.PERFORMER__Section;
                referrerSection = TD.REFERRER__Section;
            }

            telusApi.addSection(performerSection);

            telusApi.setValue("PROVIDER_TYPE_CD", TD.PROVIDER_TYPE_CD);
            telusApi.setValue("PROVIDER_TYPE_CD_SYS", TD.PROVIDER_TYPE_CD_SYS);

            // Two PROVIDER_IDENTIFIERS blocks are written with the same value names; they differ
            // only in root and in which TD property (CprId or LicenseId) supplies the extension.
            telusApi.addSection(TD.PROVIDER_IDENTIFIERS__Section);
            telusApi.setValue("PROVIDER_IDENTIFIERS_ROOT", TD.PROVIDER_IDENTIFIERS_ROOT);
            // Looked up by reflection and written as PROVIDER_IDENTIFIERS_EXT; if TD has no such
            // property, the block carries only its root.
            SetValue(telusApi, "PROVIDER_IDENTIFIERS_EXT__CprId");
            telusApi.endSection(TD.PROVIDER_IDENTIFIERS__Section);

            telusApi.addSection(TD.PROVIDER_IDENTIFIERS__Section);
            telusApi.setValue("PROVIDER_IDENTIFIERS_ROOT", TD.PROVIDER_TYPE_CD__LicensingBodyOid);
            SetValue(telusApi, "PROVIDER_IDENTIFIERS_EXT__LicenseId");
            telusApi.endSection(TD.PROVIDER_IDENTIFIERS__Section);

            telusApi.addSection(TD.PROVIDER_PERSON__Section);
            telusApi.setValue("PROVIDER_NAME_USE", TD.PROVIDER_NAME_USE);
            telusApi.setValue("PROVIDER_NAME_FAMILY", TD.PROVIDER_NAME_FAMILY);
            telusApi.setValue("PROVIDER_NAME_PREFIX", TD.PROVIDER_NAME_PREFIX);
            telusApi.addSection(TD.PROVIDER_NAME_GIVEN__Section);
            telusApi.setValue("PROVIDER_NAME_GIVEN_VALUE", TD.PROVIDER_NAME_GIVEN_VALUE);
            telusApi.setValue("PROVIDER_NAME_GIVEN_QUALIFIER", TD.PROVIDER_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(TD.PROVIDER_NAME_GIVEN__Section);

            // The whole address block is skipped when the street is null or empty, even if other
            // address parts are set.
            if (!string.IsNullOrEmpty(TD.PROVIDER_ADDRESS_STREET))
            {
                telusApi.addSection(TD.PROVIDER_ADDRESS__Section);
                telusApi.setValue("PROVIDER_ADDRESS_USE", TD.PROVIDER_ADDRESS_USE);
                telusApi.setValue("PROVIDER_ADDRESS_STREET", TD.PROVIDER_ADDRESS_STREET);
                telusApi.setValue("PROVIDER_ADDRESS_CITY", TD.PROVIDER_ADDRESS_CITY);
                telusApi.setValue("PROVIDER_ADDRESS_POSTAL_CODE", TD.PROVIDER_ADDRESS_POSTAL_CODE);
                telusApi.setValue("PROVIDER_ADDRESS_STATE", TD.PROVIDER_ADDRESS_STATE);
                telusApi.setValue("PROVIDER_ADDRESS_STATE_CD", TD.PROVIDER_ADDRESS_STATE_CD);
                telusApi.setValue("PROVIDER_ADDRESS_COUNTRY", TD.PROVIDER_ADDRESS_COUNTRY);
                telusApi.setValue("PROVIDER_ADDRESS_COUNTRY_CD", TD.PROVIDER_ADDRESS_COUNTRY_CD);
                telusApi.endSection(TD.PROVIDER_ADDRESS__Section);
            }

            telusApi.endSection(TD.PROVIDER_PERSON__Section);
            telusApi.endSection(performerSection);

            // Populate Referrer
            if (!string.IsNullOrEmpty(TD.PROVIDER_NAME_FAMILY__Referrer))
            {
                telusApi.addSection(referrerSection);
                telusApi.setValue("PROVIDER_TYPE_CD", TD.PROVIDER_TYPE_CD__Referrer);
                telusApi.setValue("PROVIDER_TYPE_CD_SYS", TD.PROVIDER_TYPE_CD_SYS);
                telusApi.addSection(TD.PROVIDER_PERSON__Section);
                telusApi.setValue("PROVIDER_NAME_USE", TD.PROVIDER_NAME_USE);
                SetValue(telusApi, "PROVIDER_NAME_FAMILY__Referrer");
                SetValue(telusApi, "PROVIDER_NAME_PREFIX__Referrer");
                telusApi.addSection(TD.PROVIDER_NAME_GIVEN__Section);
                SetValue(telusApi, "PROVIDER_NAME_GIVEN_VALUE__Referrer");
                telusApi.setValue("PROVIDER_NAME_GIVEN_QUALIFIER", TD.PROVIDER_NAME_GIVEN_QUALIFIER);
                telusApi.endSection(TD.PROVIDER_NAME_GIVEN__Section);
                telusApi.endSection(TD.PROVIDER_PERSON__Section);
                telusApi.endSection(referrerSection);
            }

            //Populate SERVICE_LOCATION_INFORMATION_(PREDETERMINATION)
            telusApi.addSection(TD.SERVICE_LOCATION_INFORMATION__Section);
            telusApi.setValue("SERVICE_LOCATION_IDENTIFIER_ROOT", TD.SERVICE_LOCATION_IDENTIFIER_ROOT);
            telusApi.setValue("SERVICE_LOCATION_IDENTIFIER_EXT", TD.SERVICE_LOCATION_IDENTIFIER_EXT);
            telusApi.setValue("SERVICE_LOCATION_TYPE_CD", TD.SERVICE_LOCATION_TYPE_CD);
            telusApi.setValue("SERVICE_LOCATION_TYPE_CD_SYS", TD.SERVICE_LOCATION_TYPE_CD_SYS);
            // Address use comes from the "__Predetermination" property via reflection and is
            // written as SERVICE_LOCATION_ADDRESS_USE; the other location values are read
            // directly.
            SetValue(telusApi, "SERVICE_LOCATION_ADDRESS_USE__Predetermination");
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_STREET", TD.SERVICE_LOCATION_ADDRESS_STREET);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_CITY", TD.SERVICE_LOCATION_ADDRESS_CITY);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_POSTAL_CODE", TD.SERVICE_LOCATION_ADDRESS_POSTAL_CODE);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_STATE", TD.SERVICE_LOCATION_ADDRESS_STATE);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_STATE_CD", TD.SERVICE_LOCATION_ADDRESS_STATE_CD);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_COUNTRY", TD.SERVICE_LOCATION_ADDRESS_COUNTRY);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_COUNTRY_CD", TD.SERVICE_LOCATION_ADDRESS_COUNTRY_CD);
            telusApi.setValue("SERVICE_LOCATION_NAME_CONTENT", TD.SERVICE_LOCATION_NAME_CONTENT);

            telusApi.addSection(TD.SERVICE_LOCATION_PHONES_AND_EMAILS__Section);
            // The null flavor is sent only when both value and use are empty; if either is
            // present, both are written, even if one is empty.
            if (String.IsNullOrEmpty(TD.SERVICE_LOCATION_PHONES_AND_EMAILS_VALUE) && String.IsNullOrEmpty(TD.SERVICE_LOCATION_PHONES_AND_EMAILS_USE))
            {
                telusApi.setValue("SERVICE_LOCATION_PHONES_AND_EMAILS_NULL_FLAVOR", TD.SERVICE_LOCATION_PHONES_AND_EMAILS_NULL_FLAVOR);
            }
            else
            {
                telusApi.setValue("SERVICE_LOCATION_PHONES_AND_EMAILS_VALUE", TD.SERVICE_LOCATION_PHONES_AND_EMAILS_VALUE);
                telusApi.setValue("SERVICE_LOCATION_PHONES_AND_EMAILS_USE", TD.SERVICE_LOCATION_PHONES_AND_EMAILS_USE);
            }
            telusApi.endSection(TD.SERVICE_LOCATION_PHONES_AND_EMAILS__Section);
            telusApi.endSection(TD.SERVICE_LOCATION_INFORMATION__Section);
        }

        /// <summary>
        /// Finds the property by its full suffixed name on TD's runtime type, but writes it under
        /// the part before the first "__", e.g. PROVIDER_NAME_FAMILY__Referrer becomes
        /// PROVIDER_NAME_FAMILY.
        /// </summary>
        protected void SetValue(_Api telusApi, string propertyName)
        {
            // RemoveEmptyEntries drops a leading "__", so "__X" yields "X"; an empty name leaves
            // no entries and the index throws.
            string xmlPropertyName = propertyName.Split(new[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];
            PropertyInfo property = TD.GetType().GetProperty(propertyName);
            // A name that matches no public property returns without writing anything, so a
            // misspelled name only leaves the value out.
            if (property == null)
            {
                return;
            }
            // The "as" cast makes a non-string property value arrive as null.
            string value = property.GetValue(TD, null) as string;
            telusApi.setAllValues(xmlPropertyName, value);
        }

        /// <summary>
        /// Unlike the overload above, this takes the value from the caller and uses setValue
        /// instead of setAllValues; only the name is stripped of its "__" suffix.
        /// </summary>
        protected void SetValue(_Api telusApi, string propertyName, string value)
        {
            string xmlPropertyName = propertyName.Split(new[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];
            telusApi.setValue(xmlPropertyName, value);
        }
    }
}
