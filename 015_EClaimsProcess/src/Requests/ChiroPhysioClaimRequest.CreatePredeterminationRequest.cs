/*
 * Builds a PredeterminationRequestChiroPhysio by copying provider, facility, insurer, patient and
 * referral data into its request-data object, then adding one line item per entry in
 * OcfFGoodsAndServices. It reads state shared across the partial class: Provider, Facility,
 * Insurance, InsuranceSecond, Predetermination, LicensingBody, CANO, connectionString and
 * eClaimsModuleName. Some later fields are copied from fields set earlier, so those assignments
 * must keep their order: patient identifiers come from the covered-party identifiers, and the
 * second policy-holder root comes from the second covered-party root. For each line item, a
 * database lookup supplies a system code, and the tax-inclusive unit price and line total are
 * derived before product- or service-specific fields are recorded.
 */
using EClaimsLib;
using EClaimsLib.Model;
using System;
using System.Linq;
using UniversalInfrastructure.ConfigurationModel;
using Veldenia.Models;

namespace EClaimsProcess.Requests
{
    internal partial class ChiroPhysioClaimRequest
    {
        /// <summary>
        /// Returns a newly built request; all header fields are set on DispatchData and every line
        /// item goes through predRequest.AddLineItem, so the returned object carries both.
        /// </summary>
        private PredeterminationRequestChiroPhysio CreatePredeterminationChiroPhysioRequest()
        {
            PredeterminationRequestChiroPhysio predRequest = new PredeterminationRequestChiroPhysio();
            // The as-cast returns null if TD is not a PredeterminationRequestData, and every
            // following DispatchData assignment relies on it being non-null.
            PredeterminationRequestData DispatchData = predRequest.TD as PredeterminationRequestData;

            // Provider credentials are the default here; they must be set before the facility
            // branch below so that its default-user override can replace them.
            DispatchData.ProviderUserName = Provider.UserName;
            DispatchData.ProviderPassword = Provider.UserPassword;
            DispatchData.ProviderLicense = Provider.LicenseNo;
            DispatchData.MESSAGE_IDENTIFIER_ROOT = Predetermination.EClaimsPred.MessageId;
            DispatchData.IS_SECOND_INSURANCE_EXIST = InsuranceSecond != null;
            DispatchData.EVENT_IDENTIFIER_EXT = Facility.eClaimEventId.ToString();

            // The root is a dotted string of the configured sending-application root, CANO and a
            // facility branch, e.g. root R, CANO 7 and branch 3 give "R.7.3"; the next two roots
            // follow the same pattern.
            DispatchData.EVENT_IDENTIFIER_ROOT = string.Format("{0}.{1}.{2}",
                                                                ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT,
                                                                CANO,
                                                                Facility.EventIdBranch);

            DispatchData.INVOICE_GROUPING_IDENTIFIERS_EXT = Predetermination.ReportID.ToString();

            DispatchData.INVOICE_GROUPING_IDENTIFIERS_ROOT = string.Format("{0}.{1}.{2}",
                                                                ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT,
                                                                CANO,
                                                                Facility.InvoiceElementGroupBranch);

            // CANO fills both the second and third segments, so R and 7 give "R.7.7".
            DispatchData.SENDING_APPLICATION_IDENTIFIER_ROOT = string.Format("{0}.{1}.{2}",
                                                                ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT,
                                                                CANO,
                                                                CANO);

            DispatchData.SENDING_APPLICATION_IDENTIFIER_EXT = Facility.eClaimsOrganizationName;
            DispatchData.HEALTHCARE_WORKER_IDENTIFIER_EXT__User = Provider.UserName;
            DispatchData.HEALTHCARE_WORKER_NAME_GIVEN_VALUE__User = Provider.FirstName;
            DispatchData.HEALTHCARE_WORKER_NAME_FAMILY__User = Provider.LastName;
            DispatchData.HEALTHCARE_WORKER_NAME_PREFIX__User = string.Empty;

            // Facility-based providers take the location name and address from Facility, while
            // individual providers take them from the predetermination's provider fields.
            if (!IsIndividualProvider)
            {

                DispatchData.SERVICE_LOCATION_NAME_CONTENT = Facility.eClaimsOrganizationName;
                DispatchData.SERVICE_LOCATION_ADDRESS_STREET = Facility.Address;
                DispatchData.SERVICE_LOCATION_ADDRESS_CITY = Facility.City;
                DispatchData.SERVICE_LOCATION_ADDRESS_POSTAL_CODE = Facility.PostalCode;
                DispatchData.SERVICE_LOCATION_ADDRESS_STATE = Facility.Province?.ToUpper();
                // The state code joins the country code already held in DispatchData with the
                // upper-cased province, e.g. country code C and province "on" give "C-ON"; a null
                // province leaves just the country code and a hyphen.
                DispatchData.SERVICE_LOCATION_ADDRESS_STATE_CD = $"{DispatchData.SERVICE_LOCATION_ADDRESS_COUNTRY_CD}-{DispatchData.SERVICE_LOCATION_ADDRESS_STATE}";

                // When the facility has a default user, its user name and password replace the
                // provider credentials set at the top, and the healthcare-worker identifier
                // follows the same user name.
                if (Facility.eClaimsIsAvailableDefaultUser)
                {
                    DispatchData.ProviderUserName = Facility.eClaimsUserName;
                    DispatchData.ProviderPassword = Facility.eClaimsUserPassword;
                    DispatchData.ProviderLicense = Provider.LicenseNo;
                    DispatchData.HEALTHCARE_WORKER_IDENTIFIER_EXT__User = Facility.eClaimsUserName;
                }
            }
            else 
            {
                // The location name is the fixed text "NI" for individual providers rather than an
                // organization name.
                DispatchData.SERVICE_LOCATION_NAME_CONTENT = "NI";
                DispatchData.SERVICE_LOCATION_ADDRESS_STREET = Predetermination.EClaimsPred.ProviderStreet;
                DispatchData.SERVICE_LOCATION_ADDRESS_CITY = Predetermination.EClaimsPred.ProviderCity;
                DispatchData.SERVICE_LOCATION_ADDRESS_POSTAL_CODE = Predetermination.EClaimsPred.ProviderPostal;
                DispatchData.SERVICE_LOCATION_ADDRESS_STATE = Predetermination.EClaimsPred.ProviderProvince?.ToUpper();
                DispatchData.SERVICE_LOCATION_ADDRESS_STATE_CD = $"{DispatchData.SERVICE_LOCATION_ADDRESS_COUNTRY_CD}-{DispatchData.SERVICE_LOCATION_ADDRESS_STATE}";
            }

            DispatchData.SERVICE_LOCATION_IDENTIFIER_EXT = Predetermination.EClaimsPred.ProviderWIN;

            DispatchData.PROVIDER_TYPE_CD = Predetermination.EClaimsPred.CasePlan.AType;
            DispatchData.HEALTHCARE_WORKER_IDENTIFIER_EXT__Provider = Predetermination.EClaimsPred.ProviderPIN;
            // LicensingBody.OidRoot serves both as the license-number root here and as the
            // provider-type licensing-body value further down.
            DispatchData.LICENSE_NUMBER_ROOT = LicensingBody.OidRoot;
            DispatchData.LICENSE_NUMBER_EXT = Predetermination.EClaimsPred.CasePlan.ANumber;
            DispatchData.HEALTHCARE_WORKER_NAME_GIVEN_VALUE__Provider = Predetermination.EClaimsPred.ProviderFistName;
            DispatchData.HEALTHCARE_WORKER_NAME_FAMILY__Provider = Predetermination.EClaimsPred.ProviderLastName;
            DispatchData.HEALTHCARE_WORKER_NAME_PREFIX__Provider = "";

            DispatchData.PROVIDER_TYPE_CD__LicensingBodyOid = LicensingBody.OidRoot;
            DispatchData.PROVIDER_IDENTIFIERS_EXT__CprId = Predetermination.EClaimsPred.ProviderPIN;
            DispatchData.PROVIDER_IDENTIFIERS_EXT__LicenseId = Predetermination.EClaimsPred.CasePlan.ANumber;
            DispatchData.PROVIDER_NAME_GIVEN_VALUE = Predetermination.EClaimsPred.ProviderFistName;
            DispatchData.PROVIDER_NAME_FAMILY = Predetermination.EClaimsPred.ProviderLastName;
            DispatchData.PROVIDER_NAME_PREFIX = string.Empty;

            // When the predetermination's ServiceRenderedLocation is one of
            // ServiceRenderedLocations, it is prepended to the street, e.g. location L and street
            // S give "L, S"; otherwise the street is used unchanged.
            DispatchData.PROVIDER_ADDRESS_STREET = ServiceRenderedLocations.Contains(Predetermination.EClaimsPred.ServiceRenderedLocation) ? 
                $"{Predetermination.EClaimsPred.ServiceRenderedLocation}, " + Predetermination.EClaimsPred.ProviderStreet : Predetermination.EClaimsPred.ProviderStreet;
            DispatchData.PROVIDER_ADDRESS_CITY = Predetermination.EClaimsPred.ProviderCity;
            DispatchData.PROVIDER_ADDRESS_POSTAL_CODE = Predetermination.EClaimsPred.ProviderPostal;
            DispatchData.PROVIDER_ADDRESS_STATE = Predetermination.EClaimsPred.ProviderProvince?.ToUpper();
            DispatchData.PROVIDER_ADDRESS_STATE_CD = $"{DispatchData.PROVIDER_ADDRESS_COUNTRY_CD}-{DispatchData.PROVIDER_ADDRESS_STATE}";

            DispatchData.PROVIDER_TYPE_CD__Referrer = Predetermination.EClaimsPred.ReferralSpecialty;
            DispatchData.PROVIDER_NAME_GIVEN_VALUE__Referrer = Predetermination.EClaimsPred.ReferralFistName;
            DispatchData.PROVIDER_NAME_FAMILY__Referrer = Predetermination.EClaimsPred.ReferralLastName;
            DispatchData.PROVIDER_NAME_PREFIX__Referrer = Predetermination.EClaimsPred.ReferralSolutation;
            DispatchData.PROVIDER_ADDRESS_STREET__Referrer = Predetermination.EClaimsPred.ReferralStreet;
            DispatchData.PROVIDER_ADDRESS_CITY__Referrer = Predetermination.EClaimsPred.ReferralCity;
            DispatchData.PROVIDER_ADDRESS_POSTAL_CODE__Referrer = Predetermination.EClaimsPred.ReferralPostal;
            DispatchData.PROVIDER_ADDRESS_STATE__Referrer = Predetermination.EClaimsPred.ReferralProvince?.ToUpper();
            // The referrer state code is built the same way from the referrer country code already
            // in DispatchData and the upper-cased referral province.
            DispatchData.PROVIDER_ADDRESS_STATE_CD__Referrer = $"{DispatchData.PROVIDER_ADDRESS_COUNTRY_CD__Referrer}-{DispatchData.PROVIDER_ADDRESS_STATE__Referrer}";

            // The carrier, routing, policy and policy-holder roots all join
            // Insurance.eClaimsOidRoot with a branch value using a dot.
            DispatchData.CARRIER_ID_ROOT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchCarrierId}";
            DispatchData.CARRIER_ID_EXT = Insurance.eClaimsInsurerID;
            DispatchData.CARRIER_NAME_VALUE = Predetermination.EClaimsPred.EHC1CompanyName;
            DispatchData.ROUTING_NAME_CONTENT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchRoutingName}";
            // The routing type reads ISTEST from DispatchData: test requests get the fixed
            // "Simulated Adjudicator", and others get the first insurer's company name.
            DispatchData.ROUTING_TYPE_CONTENT = !DispatchData.ISTEST ? Predetermination.EClaimsPred.EHC1CompanyName : "Simulated Adjudicator";
            // The override code is set only when the provincial medical plan is exactly "PIE";
            // every other value, including null, leaves it null.
            DispatchData.INVOICE_OVERRIDE_CODE_CD = Predetermination.EClaimsPred.ProvincialMedicalPlan == "PIE" ? Predetermination.EClaimsPred.ProvincialMedicalPlan : null;

            DispatchData.POLICY_ID_ROOT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchPolicyId}";
            DispatchData.POLICY_HOLDER_IDENTIFIER_ROOT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchPolicyHolderIdentifier}";
            DispatchData.POLICY_ID_EXT = Predetermination.EClaimsPred.EHC1PGroupNo;
            DispatchData.POLICY_TYPE_CD = Predetermination.EClaimsPred.PolicyType;
            DispatchData.COVERED_PARTY_IDENTIFIER_ROOT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchPolicyHolderIdentifier}";
            // An empty or null patient id gives an empty identifier; otherwise group number,
            // certificate number and patient id are joined with dots, e.g. "G.C.P".
            DispatchData.COVERED_PARTY_IDENTIFIER_EXT = string.IsNullOrEmpty(Predetermination.EClaimsPred.EHC1PatientId) ? string.Empty : 
                    Predetermination.EClaimsPred.EHC1PGroupNo + "." + Predetermination.EClaimsPred.EHC1IDCertNo + "." + Predetermination.EClaimsPred.EHC1PatientId;
            DispatchData.RELATIONSHIP_TO_POLICY_HOLDER_CD = Predetermination.EClaimsPred.EHC1RelationshipToPolicyHolder;
            DispatchData.PERSONAL_RELATIONSHIP_TYPE_CD = Predetermination.EClaimsPred.EHC1PersonalRelationshipType;
            // The certificate id is stored on predRequest itself, not on DispatchData.
            predRequest.PolicyHolderCertificateId = Predetermination.EClaimsPred.EHC1IDCertNo;
            DispatchData.POLICY_HOLDER_NAME_GIVEN_VALUE = Predetermination.EClaimsPred.EHC1ClaimantFirstName;
            DispatchData.POLICY_HOLDER_NAME_FAMILY = Predetermination.EClaimsPred.EHC1ClaimantLastName;
            DispatchData.POLICY_HOLDER_NAME_PREFIX = Predetermination.EClaimsPred.EHC1ClaimantInitial;
            DispatchData.POLICY_HOLDER_BIRTH_DATE_VALUE = Predetermination.EClaimsPred.EHC1ClaimantDOB?.ToString(EClaimManager.DateFormat);

            // Incident fields are filled only when AccidentType equals one of DispatchData's MVA
            // or WPA codes and also matches a case label below. Any other value leaves
            // INCIDENT_TYPE_CD and the incident date as they were.
            if (Predetermination.EClaimsPred.AccidentType == DispatchData.INCIDENT_TYPE_CD__MVA || Predetermination.EClaimsPred.AccidentType == DispatchData.INCIDENT_TYPE_CD__WPA)
            {
                // The case labels compare against the literals "MVA" and "WSIB", while the guard
                // above compares against DispatchData's codes, so an accident type has to satisfy
                // both to be recorded.
                switch (Predetermination.EClaimsPred.AccidentType)
                {
                    case "MVA":
                        DispatchData.INCIDENT_TYPE_CD = DispatchData.INCIDENT_TYPE_CD__MVA;
                        DispatchData.INCIDENT_DATE_OR_TIME_VALUE = Predetermination.EClaimsPred.DateOfLoss?.ToString(EClaimManager.DateFormat);
                        break;
                    case "WSIB":
                        DispatchData.INCIDENT_TYPE_CD = DispatchData.INCIDENT_TYPE_CD__WPA;
                        DispatchData.INCIDENT_DATE_OR_TIME_VALUE = Predetermination.EClaimsPred.DateOfLoss?.ToString(EClaimManager.DateFormat);
                        break;
                }
            }

            // The flag is recomputed here, and every second-insurance field below is written only
            // when InsuranceSecond is present.
            DispatchData.IS_SECOND_INSURANCE_EXIST = InsuranceSecond != null;
            if (DispatchData.IS_SECOND_INSURANCE_EXIST)
            {
                // The policy root falls back in three steps: a non-empty OidRoot gives
                // OidRoot.BranchPolicyId. An empty OidRoot with an insurer id X gives the
                // configured not-registered OID followed by ".X". With both empty, the
                // not-registered OID and not-registered insurer id are joined.
                DispatchData.POLICY_ID_ROOT__SecondInsurance = string.IsNullOrEmpty(InsuranceSecond.eClaimsOidRoot) ?
                    string.IsNullOrEmpty(InsuranceSecond.eClaimsInsurerID) ?
                    $"{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID}.{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_INSURER_ID}" :
                    $"{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID}.{InsuranceSecond.eClaimsInsurerID}" :
                    $"{InsuranceSecond.eClaimsOidRoot}.{InsuranceSecond.eClaimsBranchPolicyId}";

                DispatchData.POLICY_ID_EXT__SecondInsurance = Predetermination.EClaimsPred.EHC2PGroupNo;

                // The covered-party root uses the same fallbacks as the policy root above, except
                // that a registered insurer contributes its policy-holder branch instead of its
                // policy branch.
                DispatchData.COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance = !string.IsNullOrEmpty(InsuranceSecond.eClaimsOidRoot) ?
                    $"{InsuranceSecond.eClaimsOidRoot}.{InsuranceSecond.eClaimsBranchPolicyHolderIdentifier}" :
                    string.IsNullOrEmpty(InsuranceSecond.eClaimsInsurerID) ?
                    $"{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID}.{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_INSURER_ID}" :
                    $"{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID}.{InsuranceSecond.eClaimsInsurerID}";

                // Built like the primary covered-party extension: empty when EHC2PatientId is
                // empty, otherwise group, certificate and patient id joined with dots.
                DispatchData.COVERED_PARTY_IDENTIFIER_EXT__SecondInsurance = string.IsNullOrEmpty(Predetermination.EClaimsPred.EHC2PatientId) ? string.Empty :
                    Predetermination.EClaimsPred.EHC2PGroupNo + "." + Predetermination.EClaimsPred.EHC2IDCertNo + "." + Predetermination.EClaimsPred.EHC2PatientId;

                // Copies the covered-party root just computed, so this line must stay after it.
                DispatchData.POLICY_HOLDER_IDENTIFIER_ROOT__SecondInsurance = DispatchData.COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance;

                DispatchData.RELATIONSHIP_TO_POLICY_HOLDER_CD__SecondInsurance = Predetermination.EClaimsPred.EHC2RelationshipToPolicyHolder;
                DispatchData.PERSONAL_RELATIONSHIP_TYPE_CD__SecondInsurance = Predetermination.EClaimsPred.EHC2PersonalRelationshipType;
                predRequest.PolicyHolderCertificateId__SecondInsurance = Predetermination.EClaimsPred.EHC2IDCertNo;
                DispatchData.POLICY_HOLDER_NAME_GIVEN_VALUE__SecondInsurance = Predetermination.EClaimsPred.EHC2ClaimantFirstName;
                DispatchData.POLICY_HOLDER_NAME_FAMILY__SecondInsurance = Predetermination.EClaimsPred.EHC2ClaimantLastName;
                DispatchData.POLICY_HOLDER_NAME_PREFIX__SecondInsurance = Predetermination.EClaimsPred.EHC2ClaimantInitial;
                DispatchData.POLICY_HOLDER_BIRTH_DATE_VALUE__SecondInsurance = Predetermination.EClaimsPred.EHC2ClaimantDOB?.ToString(EClaimManager.DateFormat);

                // With no OidRoot, the carrier root is the bare not-registered OID without a
                // branch segment. The carrier extension falls back separately to the
                // not-registered insurer id when eClaimsInsurerID is empty.
                DispatchData.CARRIER_ID_ROOT__SecondInsurance = string.IsNullOrEmpty(InsuranceSecond.eClaimsOidRoot) ? ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID :
                    $"{InsuranceSecond.eClaimsOidRoot}.{InsuranceSecond.eClaimsBranchCarrierId}";
                DispatchData.CARRIER_ID_EXT__SecondInsurance = string.IsNullOrEmpty(InsuranceSecond.eClaimsInsurerID) ? ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_INSURER_ID : InsuranceSecond.eClaimsInsurerID;
                DispatchData.CARRIER_NAME_VALUE__SecondInsurance = Predetermination.EClaimsPred.EHC2CompanyName;
            }

            // The patient identifiers reuse the primary covered-party values set earlier, so they
            // carry the same group.cert.patient form or an empty string.
            DispatchData.PATIENT_IDENTIFIER_ROOT = DispatchData.COVERED_PARTY_IDENTIFIER_ROOT;
            DispatchData.PATIENT_IDENTIFIER_EXT = DispatchData.COVERED_PARTY_IDENTIFIER_EXT;
            DispatchData.PATIENT_NAME_PREFIX = Predetermination.Client_Case.Client.salutation;
            DispatchData.PATIENT_NAME_GIVEN_VALUE = Predetermination.Client_Case.Client.first_name;
            DispatchData.PATIENT_NAME_FAMILY = Predetermination.Client_Case.Client.last_name;

            // Only "Male" and "Female" map to "M" and "F"; any other value, including null, falls
            // to default and gives "UN" for both person and patient.
            switch (Predetermination.Client_Case.Client.gender)
            {
                case "Male":
                    DispatchData.PERSON_GENDER_CD = "M";
                    DispatchData.PATIENT_GENDER_CD = "M";
                    break;
                case "Female":
                    DispatchData.PERSON_GENDER_CD = "F";
                    DispatchData.PATIENT_GENDER_CD = "F";
                    break;
                default:
                    DispatchData.PERSON_GENDER_CD = "UN";
                    DispatchData.PATIENT_GENDER_CD = "UN";
                    break;
            }

            DispatchData.PATIENT_BIRTH_DATE_VALUE = Predetermination.Client_Case.Client.DOB?.ToString(EClaimManager.DateFormat);

            DispatchData.PERSON_NAME_GIVEN_VALUE = Predetermination.Client_Case.Client.first_name;
            DispatchData.PERSON_NAME_FAMILY = Predetermination.Client_Case.Client.last_name;
            DispatchData.PERSON_NAME_PREFIX = Predetermination.Client_Case.Client.salutation;
            DispatchData.PERSON_DATE_OF_BIRTH_VALUE = Predetermination.Client_Case.Client.DOB?.ToString(EClaimManager.DateFormat);

            // The organization identifier is filled only for facility-based providers whose
            // facility has eClaimsIsAvailable set; all other cases give an empty string.
            DispatchData.ORGANIZATION_IDENTIFIER_EXT = !IsIndividualProvider ? Facility.eClaimsIsAvailable ? Facility.eClaimsOIN : string.Empty : string.Empty;
            DispatchData.ORGANIZATION_NAME_CONTENT = !IsIndividualProvider ? Facility.eClaimsOrganizationName : string.Empty;

            DispatchData.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = $"{ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT}.{CANO}";
            // The "#.00" format suppresses the leading zero, so 250 gives "250.00" and 0.75 gives
            // ".75".
            DispatchData.TOTAL_BILLED_AMOUNT_VALUE = $"{Predetermination.PlanTotal:#.00}";

            // Services-only wins when every item is a service, and All is true on an empty list,
            // so no items also gives services-only. Products-only needs every item to be a
            // product, and any mix falls to products-and-services.
            if (OcfFGoodsAndServices.All(d => d.ItemCategory == EClaimItemCategory.Service))
                DispatchData.INVOICE_TYPE_CD = DispatchData.INVOICE_TYPE_CD__ServicesOnly;
            else if (OcfFGoodsAndServices.All(d=> d.ItemCategory == EClaimItemCategory.Product))
                DispatchData.INVOICE_TYPE_CD = DispatchData.INVOICE_TYPE_CD__ProductsOnly;
            else DispatchData.INVOICE_TYPE_CD = DispatchData.INVOICE_TYPE_CD__ProductsAndServices;

            foreach (var itemDetail in OcfFGoodsAndServices)
            {
                // Each line item's number is its ItemOrder as text, and every value added below is
                // paired with that number.
                PredeterminationRequestChiroPhysioLineItem requestLineItem = 
                    new PredeterminationRequestChiroPhysioLineItem($"{itemDetail.ItemOrder}",
                    predRequest.TD as PredeterminationRequestData);
                // Declared outside the using block so the looked-up system code stays available
                // for the product or procedure fields after the context is disposed.
                string code = null;
                requestLineItem.TD.SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems.Add(requestLineItem.LineItemNumber, itemDetail.ItemServiceCode);

                // A new database context is opened and disposed for each line item.
                using (UniversalCPR dbContext = new UniversalCPR(connectionString))
                {
                    // The lookup takes the first service code whose code matches the item and
                    // whose group type equals eClaimsModuleName, then reads the code value of that
                    // group's EClaimsSystemCode.
                    code = dbContext.ServiceCodes.FirstOrDefault(d => d.ServiceCode1 == itemDetail.ItemServiceCode &&
                                                                      d.ServiceCodesGroup.Type == eClaimsModuleName).ServiceCodesGroup.EClaimsSystemCode.CodeValue;
                    requestLineItem.TD.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS__LineItems.Add(requestLineItem.LineItemNumber, code);
                }

                // Only one tax rate is applied: GST when it is positive, otherwise PST, with null
                // treated as 0. They are not added, so GST 5 and PST 7 give 5.
                var itemGst = (itemDetail.GST ?? 0) != 0 || (itemDetail.PST ?? 0) != 0
                    ? ((itemDetail.GST ?? 0) > 0 ? itemDetail.GST ?? 0 : itemDetail.PST ?? 0)
                    : 0;
                // The tax is a percentage of the rate, e.g. rate 120 at 13 gives 15.6; a null rate
                // gives 0.
                var gstPstTax = itemDetail.ItemRate != null ? itemDetail.ItemRate.Value * itemGst / 100 : 0;

                // Items measured in hours are sent in minutes, with the price spread per minute.
                if (itemDetail.ItemMeasure == $@"hr")
                {
                    // Hours are converted to whole minutes, e.g. 1.5 gives 90. A null ItemQty
                    // counts as 1 here, so 2 items of 90 minutes give 180 units.
                    var minutes = itemDetail.ItemBaseUnit != null ? (int) Math.Round(itemDetail.ItemBaseUnit.Value * 60, 0) : 0;
                    var units = minutes *(itemDetail.ItemQty ?? 1);
                    // With rate 120 and tax 15.6 over 90 minutes, the unit cost is 135.6 / 90 =
                    // 1.50666…; zero minutes give 0 instead of dividing.
                    var unitCost = itemDetail.ItemRate != null && minutes != 0 ? (itemDetail.ItemRate.Value + gstPstTax) / minutes : 0;

                    requestLineItem.TD.SUBMITTED_UNIT_QUANTITY_VALUE__LineItems.Add(requestLineItem.LineItemNumber, units.ToString());
                    requestLineItem.TD.SUBMITTED_UNIT_QUANTITY_UNIT__LineItems.Add(requestLineItem.LineItemNumber, $@"min");
                    // The unit price is rounded to 2 places with banker's rounding, so 1.50666… is
                    // sent as "1.51".
                    requestLineItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems.Add(requestLineItem.LineItemNumber, $@"{Math.Round(unitCost, 2, MidpointRounding.ToEven):0.00}");
                    requestLineItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems.Add(requestLineItem.LineItemNumber, "min");
                    // The line amount multiplies by the unrounded unit cost, so 180 × 1.50666…
                    // gives "271.20" rather than 180 × 1.51 = 271.80.
                    requestLineItem.TD.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems.Add(requestLineItem.LineItemNumber, $@"{Math.Round(units * unitCost, 2, MidpointRounding.ToEven):0.00}");
                }
                else
                {
                    // Unlike the hour branch, a null ItemQty or ItemRate makes the amount 0. For
                    // example, rate 50 with PST 7 and quantity 3 gives (50 + 3.5) × 3 = 160.50.
                    var amounts = itemDetail.ItemRate != null && itemDetail.ItemQty != null ? ((itemDetail.ItemRate + gstPstTax) * itemDetail.ItemQty) : 0;

                    // A null ItemQty is added as a null quantity value.
                    requestLineItem.TD.SUBMITTED_UNIT_QUANTITY_VALUE__LineItems.Add(requestLineItem.LineItemNumber, itemDetail.ItemQty?.ToString());
                    requestLineItem.TD.SUBMITTED_UNIT_QUANTITY_UNIT__LineItems.Add(requestLineItem.LineItemNumber, string.Empty);
                    requestLineItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems.Add(requestLineItem.LineItemNumber, $@"{(itemDetail.ItemRate != null ? itemDetail.ItemRate + gstPstTax : 0):0.00}");
                    // Non-hour items have no denominator unit, while both branches use the
                    // denominator "1" added below.
                    requestLineItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems.Add(requestLineItem.LineItemNumber, null);
                    requestLineItem.TD.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems.Add(requestLineItem.LineItemNumber, $@"{amounts:0.00}");
                }

                requestLineItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR__LineItems.Add(requestLineItem.LineItemNumber, "1");

                requestLineItem.ItemType = itemDetail.ItemCategory;

                // Products get time-of-sale fields and services get occurrence-duration fields. In
                // both, the low and high values are the current local date in
                // EClaimManager.DateFormat, and the system code looked up above is reused.
                if (requestLineItem.ItemType == requestLineItem.TD.ItemCategory__Product)
                {
                    requestLineItem.TD.TIME_OF_SALE_LOW__LineItens.Add(requestLineItem.LineItemNumber, DateTime.Now.ToString(EClaimManager.DateFormat));
                    requestLineItem.TD.TIME_OF_SALE_HIGH__LineItens.Add((requestLineItem.LineItemNumber), DateTime.Now.ToString(EClaimManager.DateFormat));
                    requestLineItem.TD.PRODUCT_CODE_CD__LineItens.Add(requestLineItem.LineItemNumber, itemDetail.ItemServiceCode);
                    requestLineItem.TD.PRODUCT_CODE_CD_SYS__LineItens.Add(requestLineItem.LineItemNumber, code);
                }
                else
                {
                    requestLineItem.TD.DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens.Add(requestLineItem.LineItemNumber, DateTime.Now.ToString(EClaimManager.DateFormat));
                    requestLineItem.TD.DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens.Add((requestLineItem.LineItemNumber), DateTime.Now.ToString(EClaimManager.DateFormat));
                    requestLineItem.TD.PROCEDURE_CODE_CD__LineItens.Add(requestLineItem.LineItemNumber, itemDetail.ItemServiceCode);
                    requestLineItem.TD.PROCEDURE_CODE_CD_SYS__LineItens.Add(requestLineItem.LineItemNumber, code);
                }

                // The finished line item is handed to predRequest, so its values are carried by
                // the returned request.
                predRequest.AddLineItem(requestLineItem);
            }
            return predRequest;
        }
    }
}
