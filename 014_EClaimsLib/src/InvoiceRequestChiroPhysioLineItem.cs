/*
 * Writes one invoice line item into a section-based API object. It opens nested sections with
 * addSection, fills named fields, and closes each section with endSection in reverse order. Values
 * come from the RequestData held in TD: per-line values are looked up in keyed collections by
 * LineItemNumber, while provider, referrer and location values are read directly from TD. ItemType
 * chooses between a product and a service block, and both call PopulateProductServiceCommonFields
 * for the shared nested sections. The two SetValue helpers drop the "__" suffix from a property
 * name to get the API field name.
 */
using System;
using EClaimsLib.Model;

namespace EClaimsLib
{
    [Serializable]
    public class InvoiceRequestChiroPhysioLineItem
    {
        /// <summary>
        /// Supplies every section name and value this class writes; set only by the constructor.
        /// </summary>
        public RequestData TD { get; private set; }

        /// <summary>
        /// Used as the key into TD's per-line collections and appended to the line identifiers.
        /// </summary>
        public string LineItemNumber { get; private set; }
        /// <summary>
        /// Compared against TD.ItemCategory__Product. Any other value, null included, sends the
        /// item down the service branch.
        /// </summary>
        public string ItemType;

        /// <summary>
        /// ItemType is not set here, so the caller must assign it before FillInLineItem or the item
        /// is written as a service.
        /// </summary>
        public InvoiceRequestChiroPhysioLineItem(string lineItemNumber, RequestData requestData)
        {
            this.LineItemNumber = lineItemNumber;
            this.TD = requestData;
        }

        /// <summary>
        /// Every addSection here has a matching endSection, and the closes mirror the opens in
        /// reverse. Adding a section means closing it at the same nesting level. claimId is used
        /// only to build the line identifier extension.
        /// </summary>
        internal void FillInLineItem(eClaimsAPI.Api._Api telusApi, string claimId)
        {
            telusApi.addSection(this.TD.INVOICE_COMPONENT__Section); // Invoice Component  ***** Section 2.50 *****

            // The sequence-number section is opened and closed inside the invoice component,
            // before the element details section opens.
            telusApi.addSection(this.TD.SEQUENCE_NUMBER__Section);
            telusApi.setValue("SEQUENCE_NUMBER_VALUE", this.LineItemNumber);
            telusApi.endSection(this.TD.SEQUENCE_NUMBER__Section);

            telusApi.addSection(this.TD.INVOICE_ELEMENT_DETAILS__Section); // Invoice Element Details  ***** Section 2.50.1 *****
            // Both identifiers join a prefix with the line number using ".". For example, with
            // claimId "100" and line "2", the extension becomes "100.2".
            telusApi.setValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT", this.TD.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT + "." + this.LineItemNumber);
            telusApi.setValue("SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT", claimId + "." + this.LineItemNumber);

            // Each per-line collection is indexed by LineItemNumber, so it needs an entry for that
            // key. The three-argument SetValue strips the suffix, so this value is written under
            // "SUBMITTED_PRODUCT_SERVICE_CODE_CD".
            this.SetValue(telusApi, "SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems", this.TD.SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems[this.LineItemNumber]);
            this.SetValue(telusApi, "SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS__LineItems", this.TD.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS__LineItems[this.LineItemNumber]);
            this.SetValue(telusApi, "SUBMITTED_UNIT_QUANTITY_VALUE__LineItems", this.TD.SUBMITTED_UNIT_QUANTITY_VALUE__LineItems[this.LineItemNumber]);
            this.SetValue(telusApi, "SUBMITTED_UNIT_QUANTITY_UNIT__LineItems", this.TD.SUBMITTED_UNIT_QUANTITY_UNIT__LineItems[this.LineItemNumber]);
            this.SetValue(telusApi, "SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems", this.TD.SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems[this.LineItemNumber]);
            this.SetValue(telusApi, "SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR__LineItems", this.TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR__LineItems[this.LineItemNumber]);
            this.SetValue(telusApi, "SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems", this.TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems[this.LineItemNumber]);
            this.SetValue(telusApi, "SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems", this.TD.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems[this.LineItemNumber]);

            // Stays open across whichever branch runs below and is closed only after it.
            telusApi.addSection(this.TD.SUBMITTED_INVOICE_INFORMATION__Section);

            // Plain string equality; the same test is repeated inside
            // PopulateProductServiceCommonFields to pick the section names.
            if (this.ItemType == TD.ItemCategory__Product)
            {
                telusApi.addSection(this.TD.BILLABLE_CLINICAL_PRODUCT__Section);
                telusApi.setValue("ACT_MOOD", this.TD.ACT_MOOD);
                telusApi.setValue("BILLABLE_CLINICAL_PRODUCT_CODE_CD", this.TD.BILLABLE_CLINICAL_PRODUCT_CODE_CD);
                telusApi.setValue("BILLABLE_CLINICAL_PRODUCT_CODE_CD_SYS", this.TD.BILLABLE_CLINICAL_PRODUCT_CODE_CD_SYS);
                // The "__LineItens" suffix is dropped by SetValue, so this writes the field
                // "TIME_OF_SALE_LOW".
                this.SetValue(telusApi, "TIME_OF_SALE_LOW__LineItens", this.TD.TIME_OF_SALE_LOW__LineItens[this.LineItemNumber]);
                this.SetValue(telusApi, "TIME_OF_SALE_HIGH__LineItens", this.TD.TIME_OF_SALE_HIGH__LineItens[this.LineItemNumber]);
                this.SetValue(telusApi, "PRODUCT_CODE_CD__LineItens", this.TD.PRODUCT_CODE_CD__LineItens[this.LineItemNumber]);
                this.SetValue(telusApi, "PRODUCT_CODE_CD_SYS__LineItens", this.TD.PRODUCT_CODE_CD_SYS__LineItens[this.LineItemNumber]);
                // Called before the product section is closed, so performer, referrer and location
                // data end up nested inside it.
                PopulateProductServiceCommonFields(telusApi);
                telusApi.endSection(this.TD.BILLABLE_CLINICAL_PRODUCT__Section);
            }
            else
            {
                // Service items write procedure code and occurrence period instead of product
                // codes and time of sale.
                telusApi.addSection(this.TD.BILLABLE_CLINICAL_SERVICE__Section);
                telusApi.setValue("ACT_MOOD", this.TD.ACT_MOOD);
                this.SetValue(telusApi, "PROCEDURE_CODE_CD__LineItens", this.TD.PROCEDURE_CODE_CD__LineItens[this.LineItemNumber]);
                this.SetValue(telusApi, "PROCEDURE_CODE_CD_SYS__LineItens", this.TD.PROCEDURE_CODE_CD_SYS__LineItens[this.LineItemNumber]);
                this.SetValue(telusApi, "DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens", this.TD.DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens[this.LineItemNumber]);
                this.SetValue(telusApi, "DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens", this.TD.DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens[this.LineItemNumber]);
                // As in the product branch, the shared sections nest inside the service section.
                PopulateProductServiceCommonFields(telusApi);
                telusApi.endSection(this.TD.BILLABLE_CLINICAL_SERVICE__Section);
            }


            // Closing order is the reverse of opening: submitted information, then element
            // details, then invoice component.
            telusApi.endSection(this.TD.SUBMITTED_INVOICE_INFORMATION__Section);

            telusApi.endSection(this.TD.INVOICE_ELEMENT_DETAILS__Section); // END Invoice Element Details  ***** Section 2.50.1 *****

            telusApi.endSection(this.TD.INVOICE_COMPONENT__Section); // END Invoice Component  ***** Section 2.50 *****
        }

        /// <summary>
        /// Writes the performer, an optional referrer and the service location into whatever
        /// section is currently open. It picks performer and referrer section names from ItemType.
        /// </summary>
        private void PopulateProductServiceCommonFields(eClaimsAPI.Api._Api telusApi)
        {
            // Defaults to the service section names; the product case replaces both.
            string performingSectionType = this.TD.SERVICE_PERFORMER__Section;
            string referrerSectionType = this.TD.SERVICE_REFERRER__Section;

            if (this.ItemType == TD.ItemCategory__Product)
            {
                performingSectionType = this.TD.PERFORMER__Section;
                referrerSectionType = this.TD.REFERRER__Section;
            }

            telusApi.addSection(performingSectionType);
            telusApi.setValue("PROVIDER_TYPE_CD", this.TD.PROVIDER_TYPE_CD);
            telusApi.setValue("PROVIDER_TYPE_CD_SYS", this.TD.PROVIDER_TYPE_CD_SYS);

            // Two identifier subsections share one section name. The first uses
            // PROVIDER_IDENTIFIERS_ROOT with the CprId value, and the second uses the licensing
            // body root with the LicenseId value.
            telusApi.addSection(this.TD.PROVIDER_IDENTIFIERS__Section);
            telusApi.setValue("PROVIDER_IDENTIFIERS_ROOT", this.TD.PROVIDER_IDENTIFIERS_ROOT);
            // Read by reflection from the property "PROVIDER_IDENTIFIERS_EXT__CprId" and written
            // through setAllValues under "PROVIDER_IDENTIFIERS_EXT".
            this.SetValue(telusApi, "PROVIDER_IDENTIFIERS_EXT__CprId");
            telusApi.endSection(this.TD.PROVIDER_IDENTIFIERS__Section);

            telusApi.addSection(this.TD.PROVIDER_IDENTIFIERS__Section);
            telusApi.setValue("PROVIDER_IDENTIFIERS_ROOT", this.TD.PROVIDER_TYPE_CD__LicensingBodyOid);
            this.SetValue(telusApi, "PROVIDER_IDENTIFIERS_EXT__LicenseId");
            telusApi.endSection(this.TD.PROVIDER_IDENTIFIERS__Section);

            telusApi.addSection(this.TD.PROVIDER_PERSON__Section);
            telusApi.setValue("PROVIDER_NAME_USE", this.TD.PROVIDER_NAME_USE);
            telusApi.setValue("PROVIDER_NAME_FAMILY", this.TD.PROVIDER_NAME_FAMILY);
            telusApi.setValue("PROVIDER_NAME_PREFIX", this.TD.PROVIDER_NAME_PREFIX);

            telusApi.addSection(this.TD.PROVIDER_NAME_GIVEN__Section);
            telusApi.setValue("PROVIDER_NAME_GIVEN_VALUE", this.TD.PROVIDER_NAME_GIVEN_VALUE);
            telusApi.setValue("PROVIDER_NAME_GIVEN_QUALIFIER", this.TD.PROVIDER_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(this.TD.PROVIDER_NAME_GIVEN__Section);

            // Only the street is checked: a non-empty street writes all eight address fields, even
            // if city or postal code are empty.
            if (!string.IsNullOrEmpty(this.TD.PROVIDER_ADDRESS_STREET))
            {
                telusApi.addSection(this.TD.PROVIDER_ADDRESS__Section);
                telusApi.setValue("PROVIDER_ADDRESS_USE", this.TD.PROVIDER_ADDRESS_USE);
                telusApi.setValue("PROVIDER_ADDRESS_STREET", this.TD.PROVIDER_ADDRESS_STREET);
                telusApi.setValue("PROVIDER_ADDRESS_CITY", this.TD.PROVIDER_ADDRESS_CITY);
                telusApi.setValue("PROVIDER_ADDRESS_POSTAL_CODE", this.TD.PROVIDER_ADDRESS_POSTAL_CODE);
                telusApi.setValue("PROVIDER_ADDRESS_STATE", this.TD.PROVIDER_ADDRESS_STATE);
                telusApi.setValue("PROVIDER_ADDRESS_STATE_CD", this.TD.PROVIDER_ADDRESS_STATE_CD);
                telusApi.setValue("PROVIDER_ADDRESS_COUNTRY", this.TD.PROVIDER_ADDRESS_COUNTRY);
                telusApi.setValue("PROVIDER_ADDRESS_COUNTRY_CD", this.TD.PROVIDER_ADDRESS_COUNTRY_CD);
                telusApi.endSection(this.TD.PROVIDER_ADDRESS__Section);
            }

            telusApi.endSection(this.TD.PROVIDER_PERSON__Section);
            telusApi.endSection(performingSectionType);

            // The whole referrer block, section included, is written only when the referrer family
            // name is non-empty.
            if (!string.IsNullOrEmpty(this.TD.PROVIDER_NAME_FAMILY__Referrer))
            {
                telusApi.addSection(referrerSectionType);
                // The referrer type comes from TD by reflection, but the code system is the
                // performer's PROVIDER_TYPE_CD_SYS.
                this.SetValue(telusApi, "PROVIDER_TYPE_CD__Referrer");
                telusApi.setValue("PROVIDER_TYPE_CD_SYS", this.TD.PROVIDER_TYPE_CD_SYS);

                // The same person and given-name section names as the performer are reused. Only
                // the values differ, read from "__Referrer" properties.
                telusApi.addSection(this.TD.PROVIDER_PERSON__Section);
                telusApi.setValue("PROVIDER_NAME_USE", this.TD.PROVIDER_NAME_USE);
                this.SetValue(telusApi, "PROVIDER_NAME_FAMILY__Referrer");
                this.SetValue(telusApi, "PROVIDER_NAME_PREFIX__Referrer");

                telusApi.addSection(this.TD.PROVIDER_NAME_GIVEN__Section);
                this.SetValue(telusApi, "PROVIDER_NAME_GIVEN_VALUE__Referrer");
                telusApi.setValue("PROVIDER_NAME_GIVEN_QUALIFIER", this.TD.PROVIDER_NAME_GIVEN_QUALIFIER);
                telusApi.endSection(this.TD.PROVIDER_NAME_GIVEN__Section);

                // Referrer address follows the same rule as the performer's: it is gated on the
                // referrer street alone.
                if (!string.IsNullOrEmpty(this.TD.PROVIDER_ADDRESS_STREET__Referrer))
                {
                    telusApi.addSection(this.TD.PROVIDER_ADDRESS__Section);
                    this.SetValue(telusApi, "PROVIDER_ADDRESS_STREET__Referrer");
                    this.SetValue(telusApi, "PROVIDER_ADDRESS_CITY__Referrer");
                    this.SetValue(telusApi, "PROVIDER_ADDRESS_POSTAL_CODE__Referrer");
                    this.SetValue(telusApi, "PROVIDER_ADDRESS_STATE__Referrer");
                    this.SetValue(telusApi, "PROVIDER_ADDRESS_STATE_CD__Referrer");
                    // These two go through setValue directly, under the same unsuffixed field
                    // names as the other referrer address fields.
                    telusApi.setValue("PROVIDER_ADDRESS_COUNTRY", this.TD.PROVIDER_ADDRESS_COUNTRY__Referrer);
                    telusApi.setValue("PROVIDER_ADDRESS_COUNTRY_CD", this.TD.PROVIDER_ADDRESS_COUNTRY_CD__Referrer);
                    telusApi.endSection(this.TD.PROVIDER_ADDRESS__Section);
                }

                telusApi.endSection(this.TD.PROVIDER_PERSON__Section);
                telusApi.endSection(referrerSectionType);
            }

            // Service location is written unconditionally, after the performer and the optional
            // referrer.
            telusApi.addSection(this.TD.SERVICE_LOCATION_INFORMATION__Section);
            telusApi.setValue("SERVICE_LOCATION_IDENTIFIER_ROOT", this.TD.SERVICE_LOCATION_IDENTIFIER_ROOT);
            telusApi.setValue("SERVICE_LOCATION_IDENTIFIER_EXT", this.TD.SERVICE_LOCATION_IDENTIFIER_EXT);
            telusApi.setValue("SERVICE_LOCATION_TYPE_CD", this.TD.SERVICE_LOCATION_TYPE_CD);
            telusApi.setValue("SERVICE_LOCATION_TYPE_CD_SYS", this.TD.SERVICE_LOCATION_TYPE_CD_SYS);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_USE", this.TD.SERVICE_LOCATION_ADDRESS_USE);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_STREET", this.TD.SERVICE_LOCATION_ADDRESS_STREET);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_CITY", this.TD.SERVICE_LOCATION_ADDRESS_CITY);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_POSTAL_CODE", this.TD.SERVICE_LOCATION_ADDRESS_POSTAL_CODE);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_STATE", this.TD.SERVICE_LOCATION_ADDRESS_STATE);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_STATE_CD", this.TD.SERVICE_LOCATION_ADDRESS_STATE_CD);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_COUNTRY", this.TD.SERVICE_LOCATION_ADDRESS_COUNTRY);
            telusApi.setValue("SERVICE_LOCATION_ADDRESS_COUNTRY_CD", this.TD.SERVICE_LOCATION_ADDRESS_COUNTRY_CD);
            // The location name goes through reflection, so it is skipped silently if TD has no
            // public property of this name.
            this.SetValue(telusApi, "SERVICE_LOCATION_NAME_CONTENT");

            telusApi.addSection(this.TD.SERVICE_LOCATION_PHONES_AND_EMAILS__Section);
            // The null-flavor field is written only when both value and use are empty. If just one
            // is filled, both fields are written, including the empty one.
            if (string.IsNullOrEmpty(this.TD.SERVICE_LOCATION_PHONES_AND_EMAILS_VALUE) &&
                string.IsNullOrEmpty(this.TD.SERVICE_LOCATION_PHONES_AND_EMAILS_USE))
            {
                telusApi.setValue("SERVICE_LOCATION_PHONES_AND_EMAILS_NULL_FLAVOR", this.TD.SERVICE_LOCATION_PHONES_AND_EMAILS_NULL_FLAVOR);
            }
            else
            {
                telusApi.setValue("SERVICE_LOCATION_PHONES_AND_EMAILS_VALUE", this.TD.SERVICE_LOCATION_PHONES_AND_EMAILS_VALUE);
                telusApi.setValue("SERVICE_LOCATION_PHONES_AND_EMAILS_USE", this.TD.SERVICE_LOCATION_PHONES_AND_EMAILS_USE);
            }
            telusApi.endSection(this.TD.SERVICE_LOCATION_PHONES_AND_EMAILS__Section);

            telusApi.endSection(this.TD.SERVICE_LOCATION_INFORMATION__Section);
        }

        /// <summary>
        /// Looks up a property on TD's runtime type by the full name, for example
        /// "PROVIDER_NAME_FAMILY__Referrer". It then writes its value under the field name before
        /// the first "__", here "PROVIDER_NAME_FAMILY". If no such public property exists, nothing
        /// is written. A property whose value is not a string is passed on as null.
        /// </summary>
        protected void SetValue(eClaimsAPI.Api._Api telusApi, string propertyName)
        {
            // A name without "__" is used whole. RemoveEmptyEntries also means a name starting
            // with "__" yields the text after it.
            var fieldName = propertyName.Split(new string[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];
            System.Reflection.PropertyInfo propertyInfo = TD.GetType().GetProperty(propertyName);
            if (propertyInfo == null)
                return;
            string val = propertyInfo.GetValue(this.TD, null) as string;

            // Unlike the other writes in this class, this goes through setAllValues rather than
            // setValue.
            telusApi.setAllValues(fieldName, val);
        }

        /// <summary>
        /// Same name stripping as the reflective overload, but the value is given by the caller and
        /// written with setValue. Nothing is skipped when the value is null or empty.
        /// </summary>
        protected void SetValue(eClaimsAPI.Api._Api telusApi, string propertyName, string value)
        {
            var fieldName = propertyName.Split(new string[] { "__" }, StringSplitOptions.RemoveEmptyEntries)[0];
            telusApi.setValue(fieldName, value);
        }
    }
}
