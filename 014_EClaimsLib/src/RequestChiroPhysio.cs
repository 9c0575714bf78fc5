/*
 * Builds a chiropractic/physiotherapy claim request by copying the fields of a RequestData object
 * into an _Api as nested sections and named values. The constructor creates that RequestData as
 * TD. Callers then set the certificate ids and add line items. When AddCustomFieldsToTelusApi is
 * called, it writes the billed total, then the payee block, then the payment-request block, which
 * holds the primary policy, an optional second policy, each line item and an optional override.
 * Every addSection is closed by an endSection on the same section value, so blocks nest strictly.
 * The order of calls fixes the order in which sections are opened.
 */
using EClaimsLib.Model;
using _Api = eClaimsAPI.Api._Api;
using NLog;

namespace EClaimsLib
{
    /// <summary>
    /// Request constructor for Chiro/Physio service.
    /// </summary>
    [System.Serializable()]
    public class RequestChiroPhysio : RequestChiroPhysioBase
    {
        /// <summary>
        /// Joined to POLICY_ID_EXT with a dot to form the policy holder identifier. It is used both
        /// for the POLHOLD payee identifier and in the primary policy's holder identifier section.
        /// For example, "A1" and "7" give "A1.7". A null value concatenates as empty, giving "A1.".
        /// </summary>
        public string PolicyHolderCertificateId { get; set; }

        /// <summary>
        /// Counterpart of PolicyHolderCertificateId for the second policy. It is joined to
        /// POLICY_ID_EXT__SecondInsurance and is read only when IS_SECOND_INSURANCE_EXIST is true.
        /// </summary>
        public string PolicyHolderCertificateId__SecondInsurance { get; set; }

        /// <summary>
        /// Line items are kept in insertion order and written in that order inside the invoice
        /// element group. This class never clears or removes them.
        /// </summary>
        private readonly System.Collections.Generic.List<InvoiceRequestChiroPhysioLineItem> _lineItems = new System.Collections.Generic.List<InvoiceRequestChiroPhysioLineItem>();

        /// <summary>
        /// TD is created here, before any other member runs, because every writing method reads it
        /// back.
        /// </summary>
        public RequestChiroPhysio()
        {
            InitializeRequestData();
        }

        /// <summary>
        /// TD is assigned from the base's CreateDispatchData with RequestData as the type argument.
        /// All methods below recover it with "as RequestData", so TD must hold a RequestData.
        /// Otherwise the cast yields null and the first field access throws NullReferenceException.
        /// </summary>
        protected void InitializeRequestData()
        {
            TD = CreateDispatchData<RequestData>();
        }

        /// <summary>
        /// No null or duplicate check is made. An item added twice is written twice. A null item
        /// fails later, when FillInLineItem is called on it in PaymentRequestFor.
        /// </summary>
        public void AddLineItem(InvoiceRequestChiroPhysioLineItem item)
        {
            _lineItems.Add(item);
        }

        /// <summary>
        /// The billed total is written at the current level, before any section is opened. After
        /// that, the payee block is built and then the payment-request block, in that sequence.
        /// </summary>
        protected override void AddCustomFieldsToTelusApi(_Api telusApi)
        {
            var data = TD as RequestData;
            telusApi.setValue("TOTAL_BILLED_AMOUNT_VALUE", data.TOTAL_BILLED_AMOUNT_VALUE);

            PayeeIdentification(telusApi);
            PaymentRequestFor(telusApi);
        }


        /// <summary>
        /// Everything is wrapped in a single PAYEE_IDENTIFICATION section. RELATIONSHIP_CODE
        /// selects the content. PROV and POLHOLD get a person block followed by identifier
        /// sections. PROVORG gets an identifier section followed by an organization block. Any
        /// other code, including null, produces only the empty wrapper.
        /// </summary>
        protected virtual void PayeeIdentification(_Api telusApi)
        {
            var requestData = TD as RequestData;

            telusApi.addSection(requestData.PAYEE_IDENTIFICATION__Section);

            // The person block is shared by provider and policy-holder payees. It writes the name
            // fields and RELATIONSHIP_CODE explicitly, then a nested given-name section.
            if (requestData.RELATIONSHIP_CODE == "PROV" || requestData.RELATIONSHIP_CODE == "POLHOLD") // Payee: Provider or Policy Holder
            {
                telusApi.addSection(requestData.PAYEE_PERSON__Section);
                telusApi.setValue("PAYEE_NAME_USE", requestData.PAYEE_NAME_USE);
                telusApi.setValue("PAYEE_NAME_FAMILY", requestData.PAYEE_NAME_FAMILY);
                telusApi.setValue("PAYEE_NAME_PREFIX", requestData.PAYEE_NAME_PREFIX);
                telusApi.setValue("RELATIONSHIP_CODE", requestData.RELATIONSHIP_CODE);

                telusApi.addSection(requestData.PAYEE_NAME_GIVEN__Section);
                telusApi.setValue("PAYEE_NAME_GIVEN_VALUE", requestData.PAYEE_NAME_GIVEN_VALUE);
                telusApi.setValue("PAYEE_NAME_GIVEN_QUALIFIER", requestData.PAYEE_NAME_GIVEN_QUALIFIER);
                telusApi.endSection(requestData.PAYEE_NAME_GIVEN__Section);

                // The address section is written only when the street is non-empty. When it is
                // written, the remaining address fields are set as they are, even if empty.
                if (!string.IsNullOrEmpty(requestData.PAYEE_ADDRESS_STREET))
                {
                    telusApi.addSection(requestData.PAYEE_ADDRESS__Section);
                    telusApi.setValue("PAYEE_ADDRESS_USE", requestData.PAYEE_ADDRESS_USE);
                    telusApi.setValue("PAYEE_ADDRESS_STREET", requestData.PAYEE_ADDRESS_STREET);
                    telusApi.setValue("PAYEE_ADDRESS_CITY", requestData.PAYEE_ADDRESS_CITY);
                    telusApi.setValue("PAYEE_ADDRESS_POSTAL_CODE", requestData.PAYEE_ADDRESS_POSTAL_CODE);
                    telusApi.setValue("PAYEE_ADDRESS_STATE", requestData.PAYEE_ADDRESS_STATE);
                    telusApi.setValue("PAYEE_ADDRESS_STATE_CD", requestData.PAYEE_ADDRESS_STATE_CD);
                    telusApi.setValue("PAYEE_ADDRESS_COUNTRY", requestData.PAYEE_ADDRESS_COUNTRY);
                    telusApi.setValue("PAYEE_ADDRESS_COUNTRY_CD", requestData.PAYEE_ADDRESS_COUNTRY_CD);
                    telusApi.endSection(requestData.PAYEE_ADDRESS__Section);
                }

                // The person section closes after the optional address, so the address is nested
                // inside the person.
                telusApi.endSection(requestData.PAYEE_PERSON__Section);
            }

            // Identifier sections come after the person block but inside the identification
            // wrapper. SetValue is called with only a key name, unlike telusApi.setValue, which
            // passes the value explicitly.
            switch (requestData.RELATIONSHIP_CODE)
            {
                case "PROV":
                    // A provider gets two consecutive identifier sections that reuse the same
                    // section value. The first holds the provider root and extension. The second
                    // holds the licensing-body root and the license number.
                    telusApi.addSection(requestData.PAYEE_IDENTIFIER__Section);
                    SetValue(telusApi, "PAYEE_IDENTIFIER_ROOT__Provider");
                    SetValue(telusApi, "PAYEE_IDENTIFIER_EXT__Provider");
                    telusApi.endSection(requestData.PAYEE_IDENTIFIER__Section);
                    telusApi.addSection(requestData.PAYEE_IDENTIFIER__Section);
                    SetValue(telusApi, "PAYEE_IDENTIFIER_ROOT__Provider_LicensingBody");
                    SetValue(telusApi, "PAYEE_IDENTIFIER_EXT__LicenseNumber");
                    telusApi.endSection(requestData.PAYEE_IDENTIFIER__Section);
                    break;
                case "POLHOLD":
                    telusApi.addSection(requestData.PAYEE_IDENTIFIER__Section);
                    SetValue(telusApi, "PAYEE_IDENTIFIER_ROOT__PolicyHolder");
                    // The extension is built the same way as POLICY_HOLDER_IDENTIFIER_EXT in
                    // PaymentRequestFor, so both places carry the same "policy.certificate"
                    // string.
                    telusApi.setValue("PAYEE_IDENTIFIER_EXT", requestData.POLICY_ID_EXT + "." + PolicyHolderCertificateId);
                    telusApi.endSection(requestData.PAYEE_IDENTIFIER__Section);
                    break;
                case "PROVORG":
                    telusApi.addSection(requestData.PAYEE_IDENTIFIER__Section);
                    SetValue(telusApi, "PAYEE_IDENTIFIER_ROOT__Organization");
                    SetValue(telusApi, "PAYEE_IDENTIFIER_EXT__Organization");
                    telusApi.endSection(requestData.PAYEE_IDENTIFIER__Section);
                    break;
            }

            // The organization block follows the organization's identifier section. Here
            // RELATIONSHIP_CODE goes through the SetValue helper rather than being written
            // explicitly as in the person block.
            if (requestData.RELATIONSHIP_CODE == "PROVORG")  // Payee: Provider Organization
            {
                telusApi.addSection(requestData.PAYEE_ORGANIZATION__Section);
                telusApi.setValue("PAYEE_ORGANIZATION_NAME_CONTENT", requestData.PAYEE_ORGANIZATION_NAME_CONTENT);
                SetValue(telusApi, "RELATIONSHIP_CODE");

                telusApi.addSection(requestData.PAYEE_ORGANIZATION_ADDRESS__Section);
                telusApi.setValue("PAYEE_ORGANIZATION_ADDRESS_USE", requestData.PAYEE_ORGANIZATION_ADDRESS_USE);
                telusApi.setValue("PAYEE_ORGANIZATION_ADDRESS_STREET", requestData.PAYEE_ORGANIZATION_ADDRESS_STREET);
                telusApi.setValue("PAYEE_ORGANIZATION_ADDRESS_CITY", requestData.PAYEE_ORGANIZATION_ADDRESS_CITY);
                telusApi.setValue("PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE", requestData.PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE);
                telusApi.setValue("PAYEE_ORGANIZATION_ADDRESS_STATE", requestData.PAYEE_ORGANIZATION_ADDRESS_STATE);
                telusApi.setValue("PAYEE_ORGANIZATION_ADDRESS_STATE_CD", requestData.PAYEE_ORGANIZATION_ADDRESS_STATE_CD);
                telusApi.setValue("PAYEE_ORGANIZATION_ADDRESS_COUNTRY", requestData.PAYEE_ORGANIZATION_ADDRESS_COUNTRY);
                telusApi.setValue("PAYEE_ORGANIZATION_ADDRESS_COUNTRY_CD", requestData.PAYEE_ORGANIZATION_ADDRESS_COUNTRY_CD);
                telusApi.endSection(requestData.PAYEE_ORGANIZATION_ADDRESS__Section);

                telusApi.endSection(requestData.PAYEE_ORGANIZATION__Section);
            }

            // Closed last, after whichever person, identifier or organization sections the code
            // produced.
            telusApi.endSection(requestData.PAYEE_IDENTIFICATION__Section);
        }

        /// <summary>
        /// Writes the claim body. The nesting is PAYMENT_REQUEST_FOR, then INVOICE_ELEMENT_GROUP.
        /// That group holds, in order: invoice fields, an optional predecessor cross-reference, the
        /// primary POLICY, an optional second POLICY, each line item and an optional override
        /// section.
        /// </summary>
        protected virtual void PaymentRequestFor(_Api telusApi)
        {
            var requestData = TD as RequestData;

            telusApi.addSection(requestData.PAYMENT_REQUEST_FOR__Section);
            telusApi.addSection(requestData.INVOICE_ELEMENT_GROUP__Section);

            telusApi.setValue("INVOICE_GROUPING_IDENTIFIERS_ROOT", requestData.INVOICE_GROUPING_IDENTIFIERS_ROOT);
            telusApi.setValue("INVOICE_GROUPING_IDENTIFIERS_EXT", requestData.INVOICE_GROUPING_IDENTIFIERS_EXT);
            telusApi.setValue("INVOICE_TYPE_CD", requestData.INVOICE_TYPE_CD);
            telusApi.setValue("INVOICE_TYPE_CD_SYS", requestData.INVOICE_TYPE_CD_SYS);
            telusApi.setValue("INVOICE_SUBTOTAL_VALUE", requestData.INVOICE_SUBTOTAL_VALUE);

            // The cross-reference section appears only when its root is non-empty. The extension
            // is then written whether or not it is empty.
            if (!string.IsNullOrEmpty(requestData.CROSS_REFERENCE_IDENTIFIER_ROOT))
            {
                telusApi.addSection(requestData.PREDECESSOR_CROSS_REFERENCE__Section);
                telusApi.setValue("CROSS_REFERENCE_IDENTIFIER_ROOT", requestData.CROSS_REFERENCE_IDENTIFIER_ROOT);
                telusApi.setValue("CROSS_REFERENCE_IDENTIFIER_EXT", requestData.CROSS_REFERENCE_IDENTIFIER_EXT);
                telusApi.endSection(requestData.PREDECESSOR_CROSS_REFERENCE__Section);
            }

            telusApi.addSection(requestData.POLICY__Section);
            telusApi.setValue("POLICY_ID_ROOT", requestData.POLICY_ID_ROOT);
            telusApi.setValue("POLICY_ID_EXT", requestData.POLICY_ID_EXT);


            // Both covered-party parts must be present to write them. If either is null or empty,
            // only the null-flavor value is written. For example, root "X" with an empty extension
            // writes the null flavor and drops "X".
            if (string.IsNullOrEmpty(requestData.COVERED_PARTY_IDENTIFIER_ROOT) ||
                string.IsNullOrEmpty(requestData.COVERED_PARTY_IDENTIFIER_EXT))
            {
                telusApi.setValue("COVERED_PARTY_IDENTIFIER_NULL_FLAVOR",
                    requestData.COVERED_PARTY_IDENTIFIER_NULL_FLAVOR);
            }
            else
            {
                telusApi.setValue("COVERED_PARTY_IDENTIFIER_ROOT",
                    requestData.COVERED_PARTY_IDENTIFIER_ROOT);
                telusApi.setValue("COVERED_PARTY_IDENTIFIER_EXT",
                    requestData.COVERED_PARTY_IDENTIFIER_EXT);
            }


            // These patient values are set directly at the POLICY level, before its nested type,
            // name, gender and birth-date sections.
            telusApi.setValue("RELATIONSHIP_TO_POLICY_HOLDER_CD", requestData.RELATIONSHIP_TO_POLICY_HOLDER_CD);
            telusApi.setValue("RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS", requestData.RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS);
            telusApi.setValue("PERSON_NAME_USE", requestData.PERSON_NAME_USE);
            telusApi.setValue("PERSON_NAME_FAMILY", requestData.PERSON_NAME_FAMILY);
            telusApi.setValue("PERSON_NAME_PREFIX", requestData.PERSON_NAME_PREFIX);

            telusApi.addSection(requestData.POLICY_TYPE__Section);
            telusApi.setValue("POLICY_TYPE_CD", requestData.POLICY_TYPE_CD);
            telusApi.setValue("POLICY_TYPE_CD_SYS", requestData.POLICY_TYPE_CD_SYS);
            telusApi.endSection(requestData.POLICY_TYPE__Section);

            telusApi.addSection(requestData.PERSON_NAME_GIVEN__Section);
            telusApi.setValue("PERSON_NAME_GIVEN_VALUE", requestData.PERSON_NAME_GIVEN_VALUE);
            telusApi.setValue("PERSON_NAME_GIVEN_QUALIFIER", requestData.PERSON_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(requestData.PERSON_NAME_GIVEN__Section);

            telusApi.addSection(requestData.PERSON_GENDER__Section);
            telusApi.setValue("PERSON_GENDER_CD", requestData.PERSON_GENDER_CD);
            telusApi.setValue("PERSON_GENDER_CD_SYS", requestData.PERSON_GENDER_CD_SYS);
            telusApi.endSection(requestData.PERSON_GENDER__Section);

            telusApi.addSection(requestData.PERSON_DATE_OF_BIRTH__Section);
            telusApi.setValue("PERSON_DATE_OF_BIRTH_VALUE", requestData.PERSON_DATE_OF_BIRTH_VALUE);
            telusApi.endSection(requestData.PERSON_DATE_OF_BIRTH__Section);

            // The personal relationship section is added only when the relationship code equals
            // the family-dependent code held in the same RequestData. This is a value comparison
            // of strings.
            if (requestData.RELATIONSHIP_TO_POLICY_HOLDER_CD == requestData.RELATIONSHIP_TO_POLICY_HOLDER_CD__FamilyDependent)
            {
                telusApi.addSection(requestData.PERSONAL_RELATIONSHIP__Section);
                telusApi.setValue("PERSONAL_RELATIONSHIP_TYPE_CD", requestData.PERSONAL_RELATIONSHIP_TYPE_CD);
                telusApi.setValue("PERSONAL_RELATIONSHIP_TYPE_CD_SYS", requestData.PERSONAL_RELATIONSHIP_TYPE_CD_SYS);
                telusApi.endSection(requestData.PERSONAL_RELATIONSHIP__Section);
            }

            // Policy holder identification nests an identifier section, then a person section. The
            // person section in turn nests the given name and the optional birth date.
            telusApi.addSection(requestData.POLICY_HOLDER_IDENTIFICATION__Section);

            telusApi.addSection(requestData.POLICY_HOLDER_IDENTIFIER__Section);
            telusApi.setValue("POLICY_HOLDER_IDENTIFIER_ROOT", requestData.POLICY_HOLDER_IDENTIFIER_ROOT);
            telusApi.setValue("POLICY_HOLDER_IDENTIFIER_EXT",
               requestData.POLICY_ID_EXT + "." + PolicyHolderCertificateId);
            telusApi.endSection(requestData.POLICY_HOLDER_IDENTIFIER__Section);

            telusApi.addSection(requestData.POLICY_HOLDER_PERSON__Section);
            telusApi.setValue("POLICY_HOLDER_NAME_USE",
                requestData.POLICY_HOLDER_NAME_USE);
            telusApi.setValue("POLICY_HOLDER_NAME_FAMILY",
                requestData.POLICY_HOLDER_NAME_FAMILY);
            telusApi.setValue("POLICY_HOLDER_NAME_PREFIX",
                requestData.POLICY_HOLDER_NAME_PREFIX);

            telusApi.addSection(requestData.POLICY_HOLDER_NAME_GIVEN__Section);
            telusApi.setValue("POLICY_HOLDER_NAME_GIVEN_VALUE",
                requestData.POLICY_HOLDER_NAME_GIVEN_VALUE);
            telusApi.setValue("POLICY_HOLDER_NAME_GIVEN_QUALIFIER",
                requestData.POLICY_HOLDER_NAME_GIVEN_QUALIFIER);
            telusApi.endSection(requestData.POLICY_HOLDER_NAME_GIVEN__Section);


            // The holder's birth-date section is written only when a birth date is present.
            if (!string.IsNullOrEmpty(requestData.POLICY_HOLDER_BIRTH_DATE_VALUE))
            {
                telusApi.addSection(requestData.POLICY_HOLDER_BIRTH_DATE__Section);
                telusApi.setValue("POLICY_HOLDER_BIRTH_DATE_VALUE",
                    requestData.POLICY_HOLDER_BIRTH_DATE_VALUE);
                telusApi.endSection(requestData.POLICY_HOLDER_BIRTH_DATE__Section);
            }

            telusApi.endSection(requestData.POLICY_HOLDER_PERSON__Section);
            telusApi.endSection(requestData.POLICY_HOLDER_IDENTIFICATION__Section);

            // Carrier identification sits inside POLICY, after the holder identification has
            // closed.
            telusApi.addSection(requestData.CARRIER_IDENTIFICATION__Section);
            telusApi.setValue("CARRIER_ID_ROOT", requestData.CARRIER_ID_ROOT);
            telusApi.setValue("CARRIER_ID_EXT", requestData.CARRIER_ID_EXT);
            telusApi.setValue("CARRIER_NAME_VALUE", requestData.CARRIER_NAME_VALUE);
            telusApi.endSection(requestData.CARRIER_IDENTIFICATION__Section);

            // Incident information is written only when an incident type code is present. Its code
            // system and date are then written as they are.
            if (!string.IsNullOrEmpty(requestData.INCIDENT_TYPE_CD))
            {
                telusApi.addSection(requestData.INCIDENT_INFORMATION__Section);
                telusApi.setValue("INCIDENT_TYPE_CD",
                    requestData.INCIDENT_TYPE_CD);
                telusApi.setValue("INCIDENT_TYPE_CD_SYS",
                    requestData.INCIDENT_TYPE_CD_SYS);
                telusApi.setValue("INCIDENT_DATE_OR_TIME_VALUE",
                    requestData.INCIDENT_DATE_OR_TIME_VALUE);
                telusApi.endSection(requestData.INCIDENT_INFORMATION__Section);
            }

            // Closes the primary POLICY. Everything from POLICY_ID_ROOT down to the incident is
            // nested inside it.
            telusApi.endSection(requestData.POLICY__Section);


            // The second policy repeats the primary layout in its own POLICY section, opened after
            // the first has closed. The policy ids, covered party, relationship codes, holder
            // root, family name, prefix, given name, birth date and carrier come from the
            // __SecondInsurance fields. The patient's name, gender, birth date, code systems, name
            // use, given-name qualifier and null flavor are shared with the primary policy.
            if (requestData.IS_SECOND_INSURANCE_EXIST)
            {
                telusApi.addSection(requestData.POLICY__Section);
                telusApi.setValue("POLICY_ID_ROOT", requestData.POLICY_ID_ROOT__SecondInsurance);
                telusApi.setValue("POLICY_ID_EXT", requestData.POLICY_ID_EXT__SecondInsurance);

                // The same rule as for the primary policy applies: if either second-policy
                // covered-party part is empty, only the shared null flavor is written.
                if (string.IsNullOrEmpty(requestData.COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance) ||
                    string.IsNullOrEmpty(requestData.COVERED_PARTY_IDENTIFIER_EXT__SecondInsurance))
                {
                    telusApi.setValue("COVERED_PARTY_IDENTIFIER_NULL_FLAVOR",
                        requestData.COVERED_PARTY_IDENTIFIER_NULL_FLAVOR);
                }
                else
                {
                    telusApi.setValue("COVERED_PARTY_IDENTIFIER_ROOT",
                        requestData.COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance);
                    telusApi.setValue("COVERED_PARTY_IDENTIFIER_EXT",
                        requestData.COVERED_PARTY_IDENTIFIER_EXT__SecondInsurance);
                }

                telusApi.setValue("RELATIONSHIP_TO_POLICY_HOLDER_CD", requestData.RELATIONSHIP_TO_POLICY_HOLDER_CD__SecondInsurance);
                telusApi.setValue("RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS", requestData.RELATIONSHIP_TO_POLICY_HOLDER_CD_SYS);
                telusApi.setValue("PERSON_NAME_USE", requestData.PERSON_NAME_USE);
                telusApi.setValue("PERSON_NAME_FAMILY", requestData.PERSON_NAME_FAMILY);
                telusApi.setValue("PERSON_NAME_PREFIX", requestData.PERSON_NAME_PREFIX);

                telusApi.addSection(requestData.PERSON_NAME_GIVEN__Section);
                telusApi.setValue("PERSON_NAME_GIVEN_VALUE", requestData.PERSON_NAME_GIVEN_VALUE);
                telusApi.setValue("PERSON_NAME_GIVEN_QUALIFIER", requestData.PERSON_NAME_GIVEN_QUALIFIER);
                telusApi.endSection(requestData.PERSON_NAME_GIVEN__Section);

                telusApi.addSection(requestData.PERSON_GENDER__Section);
                telusApi.setValue("PERSON_GENDER_CD", requestData.PERSON_GENDER_CD);
                telusApi.setValue("PERSON_GENDER_CD_SYS", requestData.PERSON_GENDER_CD_SYS);
                telusApi.endSection(requestData.PERSON_GENDER__Section);

                telusApi.addSection(requestData.PERSON_DATE_OF_BIRTH__Section);
                telusApi.setValue("PERSON_DATE_OF_BIRTH_VALUE", requestData.PERSON_DATE_OF_BIRTH_VALUE);
                telusApi.endSection(requestData.PERSON_DATE_OF_BIRTH__Section);

                // The second policy's own relationship code decides whether its personal
                // relationship section appears. The family-dependent code it is compared with is
                // the same one used for the primary.
                if (requestData.RELATIONSHIP_TO_POLICY_HOLDER_CD__SecondInsurance == requestData.RELATIONSHIP_TO_POLICY_HOLDER_CD__FamilyDependent)
                {
                    telusApi.addSection(requestData.PERSONAL_RELATIONSHIP__Section);
                    telusApi.setValue("PERSONAL_RELATIONSHIP_TYPE_CD", requestData.PERSONAL_RELATIONSHIP_TYPE_CD__SecondInsurance);
                    telusApi.setValue("PERSONAL_RELATIONSHIP_TYPE_CD_SYS", requestData.PERSONAL_RELATIONSHIP_TYPE_CD_SYS);
                    telusApi.endSection(requestData.PERSONAL_RELATIONSHIP__Section);
                }

                telusApi.addSection(requestData.POLICY_HOLDER_IDENTIFICATION__Section);

                telusApi.addSection(requestData.POLICY_HOLDER_IDENTIFIER__Section);
                telusApi.setValue("POLICY_HOLDER_IDENTIFIER_ROOT", requestData.POLICY_HOLDER_IDENTIFIER_ROOT__SecondInsurance);
                // Uses the second policy id and second certificate id. For example, "B2" and "3"
                // give "B2.3".
                telusApi.setValue("POLICY_HOLDER_IDENTIFIER_EXT",
                   requestData.POLICY_ID_EXT__SecondInsurance + "." + PolicyHolderCertificateId__SecondInsurance);
                telusApi.endSection(requestData.POLICY_HOLDER_IDENTIFIER__Section);

                telusApi.addSection(requestData.POLICY_HOLDER_PERSON__Section);
                telusApi.setValue("POLICY_HOLDER_NAME_USE",
                    requestData.POLICY_HOLDER_NAME_USE);
                telusApi.setValue("POLICY_HOLDER_NAME_FAMILY",
                    requestData.POLICY_HOLDER_NAME_FAMILY__SecondInsurance);
                telusApi.setValue("POLICY_HOLDER_NAME_PREFIX",
                    requestData.POLICY_HOLDER_NAME_PREFIX__SecondInsurance);

                telusApi.addSection(requestData.POLICY_HOLDER_NAME_GIVEN__Section);
                telusApi.setValue("POLICY_HOLDER_NAME_GIVEN_VALUE",
                    requestData.POLICY_HOLDER_NAME_GIVEN_VALUE__SecondInsurance);
                telusApi.setValue("POLICY_HOLDER_NAME_GIVEN_QUALIFIER",
                    requestData.POLICY_HOLDER_NAME_GIVEN_QUALIFIER);
                telusApi.endSection(requestData.POLICY_HOLDER_NAME_GIVEN__Section);


                if (!string.IsNullOrEmpty(requestData.POLICY_HOLDER_BIRTH_DATE_VALUE__SecondInsurance))
                {
                    telusApi.addSection(requestData.POLICY_HOLDER_BIRTH_DATE__Section);
                    telusApi.setValue("POLICY_HOLDER_BIRTH_DATE_VALUE",
                        requestData.POLICY_HOLDER_BIRTH_DATE_VALUE__SecondInsurance);
                    telusApi.endSection(requestData.POLICY_HOLDER_BIRTH_DATE__Section);
                }

                telusApi.endSection(requestData.POLICY_HOLDER_PERSON__Section);
                telusApi.endSection(requestData.POLICY_HOLDER_IDENTIFICATION__Section);

                telusApi.addSection(requestData.CARRIER_IDENTIFICATION__Section);
                telusApi.setValue("CARRIER_ID_ROOT", requestData.CARRIER_ID_ROOT__SecondInsurance);
                telusApi.setValue("CARRIER_ID_EXT", requestData.CARRIER_ID_EXT__SecondInsurance);
                telusApi.setValue("CARRIER_NAME_VALUE", requestData.CARRIER_NAME_VALUE__SecondInsurance);
                telusApi.endSection(requestData.CARRIER_IDENTIFICATION__Section);

                // The incident block is written again, with the same shared incident values as the
                // primary policy, whenever the type code is present.
                if (!string.IsNullOrEmpty(requestData.INCIDENT_TYPE_CD))
                {
                    telusApi.addSection(requestData.INCIDENT_INFORMATION__Section);
                    telusApi.setValue("INCIDENT_TYPE_CD",
                        requestData.INCIDENT_TYPE_CD);
                    telusApi.setValue("INCIDENT_TYPE_CD_SYS",
                        requestData.INCIDENT_TYPE_CD_SYS);
                    telusApi.setValue("INCIDENT_DATE_OR_TIME_VALUE",
                        requestData.INCIDENT_DATE_OR_TIME_VALUE);
                    telusApi.endSection(requestData.INCIDENT_INFORMATION__Section);
                }

                telusApi.endSection(requestData.POLICY__Section);
            }

            var lineNum = 1;
            foreach (var lineItem in _lineItems)
            {
                // Each item writes its own sections into the same _Api. It is given the invoice
                // grouping extension read directly from TD, the same value written as
                // INVOICE_GROUPING_IDENTIFIERS_EXT above. Items are written after both policy
                // sections and before the override section.
                lineItem.FillInLineItem(telusApi, TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                lineNum += 1;
            }

            // This check tests only for null, unlike the empty-string checks above. An empty
            // override code still produces the section.
            if (requestData.INVOICE_OVERRIDE_CODE_CD != null)
            {
                telusApi.addSection(requestData.INVOICE_OVERRIDE__Section);
                telusApi.setValue("INVOICE_OVERRIDE_CODE_CD", requestData.INVOICE_OVERRIDE_CODE_CD);
                telusApi.setValue("INVOICE_OVERRIDE_CODE_CD_SYS", requestData.INVOICE_OVERRIDE_CODE_CD_SYS);
                telusApi.endSection(requestData.INVOICE_OVERRIDE__Section);
            }


            // The two outer sections are closed in the reverse of their opening order, so the
            // element group ends inside the payment request.
            telusApi.endSection(requestData.INVOICE_ELEMENT_GROUP__Section);
            telusApi.endSection(requestData.PAYMENT_REQUEST_FOR__Section);
        }
    }
}
