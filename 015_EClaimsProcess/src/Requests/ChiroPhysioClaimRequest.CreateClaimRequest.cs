/*
 * Builds a chiropractic/physiotherapy e-claim request by copying data from the invoice, provider,
 * facility, licensing body and one or two insurers into the request's RequestData. Header,
 * provider, payee, referrer, policy, patient and organization fields are filled in a single pass,
 * and some fields read values written earlier, such as state codes or the primary covered-party
 * identifiers. Second-insurance fields are written only when InsuranceSecond is set. Each invoice
 * item detail then becomes a line item whose service-code system comes from a database lookup and
 * whose amounts include tax.
 */
#region Using Directives

using System;
using System.Linq;
using EClaimsLib;
using UniversalInfrastructure.ConfigurationModel;
using System.Linq.Expressions;
using Veldenia.Models;
using EClaimsLib.Model;

#endregion

namespace EClaimsProcess.Requests
{
    internal partial class ChiroPhysioClaimRequest
    {
		/// <summary>
		/// Reads only state the class already holds (Provider, Facility, Invoice, Insurance,
		/// InsuranceSecond, LicensingBody, CANO, connectionString) and returns a new
		/// RequestChiroPhysio with its TD filled and one line item per invoice item detail.
		/// </summary>
		private RequestChiroPhysio CreateChiroPhysioRequest()
		{
			// E24 Submission Request OHIP
			RequestChiroPhysio result = new RequestChiroPhysio();
			// The `as` cast needs result.TD to be a RequestData; otherwise requestTD is null and
			// the next assignment throws.
			RequestData requestTD = result.TD as RequestData;
			requestTD.ProviderUserName = Provider.UserName;
			requestTD.ProviderPassword = Provider.UserPassword;
			requestTD.ProviderLicense = Provider.LicenseNo;
			requestTD.MESSAGE_IDENTIFIER_ROOT = Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId;
            requestTD.IS_SECOND_INSURANCE_EXIST = InsuranceSecond != null; //Отгружен полис вторичного страхования
			requestTD.EVENT_IDENTIFIER_EXT = Facility.eClaimEventId.ToString();
			requestTD.EVENT_IDENTIFIER_ROOT = string.Format("{0}.{1}.{2}", ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT, this.CANO, this.Facility.EventIdBranch);
			requestTD.INVOICE_GROUPING_IDENTIFIERS_EXT = Invoice.InvoiceID.ToString();
			requestTD.INVOICE_GROUPING_IDENTIFIERS_ROOT = string.Format("{0}.{1}.{2}", ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT, this.CANO, this.Facility.InvoiceElementGroupBranch);
			requestTD.SENDING_APPLICATION_IDENTIFIER_ROOT = string.Format("{0}.{1}.{2}", ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT, this.CANO, this.CANO);
			requestTD.SENDING_APPLICATION_IDENTIFIER_EXT = this.Facility.eClaimsOrganizationName;
			requestTD.HEALTHCARE_WORKER_IDENTIFIER_EXT__User = Provider.UserName;
			requestTD.HEALTHCARE_WORKER_NAME_GIVEN_VALUE__User = Provider.FirstName;
			requestTD.HEALTHCARE_WORKER_NAME_FAMILY__User = Provider.LastName;
			requestTD.HEALTHCARE_WORKER_NAME_PREFIX__User = string.Empty;
			// An organization sends the facility's name and address as the service location, while
			// an individual provider sends the literal "NI" and the provider address stored on the
			// invoice.
			if (!IsIndividualProvider)
			{
				requestTD.SERVICE_LOCATION_NAME_CONTENT = Facility.eClaimsOrganizationName;
				requestTD.SERVICE_LOCATION_ADDRESS_STREET = Facility.Address;
				requestTD.SERVICE_LOCATION_ADDRESS_CITY = Facility.City;
				requestTD.SERVICE_LOCATION_ADDRESS_POSTAL_CODE = Facility.PostalCode;
				requestTD.SERVICE_LOCATION_ADDRESS_STATE = Facility.Province?.ToUpper();
				// Joins the country code already on requestTD and the upper-cased province with a
				// hyphen; a null province leaves nothing after the hyphen.
				requestTD.SERVICE_LOCATION_ADDRESS_STATE_CD = string.Format("{0}-{1}", requestTD.SERVICE_LOCATION_ADDRESS_COUNTRY_CD, requestTD.SERVICE_LOCATION_ADDRESS_STATE);
				if (Facility.eClaimsIsAvailableDefaultUser)
				{
					requestTD.ProviderUserName = Facility.eClaimsUserName;
					requestTD.ProviderPassword = Facility.eClaimsUserPassword;
					requestTD.ProviderLicense = Provider.LicenseNo;
					requestTD.HEALTHCARE_WORKER_IDENTIFIER_EXT__User = Facility.eClaimsUserName;
				}
			}
			else
			{
				requestTD.SERVICE_LOCATION_NAME_CONTENT = "NI";
				requestTD.SERVICE_LOCATION_ADDRESS_STREET = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet;
				requestTD.SERVICE_LOCATION_ADDRESS_CITY = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderCity;
				requestTD.SERVICE_LOCATION_ADDRESS_POSTAL_CODE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPostal;
				requestTD.SERVICE_LOCATION_ADDRESS_STATE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderProvince?.ToUpper();
				requestTD.SERVICE_LOCATION_ADDRESS_STATE_CD = string.Format("{0}-{1}", requestTD.SERVICE_LOCATION_ADDRESS_COUNTRY_CD, requestTD.SERVICE_LOCATION_ADDRESS_STATE);
			}
			requestTD.SERVICE_LOCATION_IDENTIFIER_EXT = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderWIN;
			requestTD.PROVIDER_TYPE_CD = Invoice.EHCInvoice.AType;
			requestTD.HEALTHCARE_WORKER_IDENTIFIER_EXT__Provider = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPIN;
			requestTD.LICENSE_NUMBER_ROOT = LicensingBody.OidRoot;
			requestTD.LICENSE_NUMBER_EXT = Invoice.EHCInvoice.ANumber;
			requestTD.PAYEE_NAME_GIVEN_VALUE = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeFistName;
			requestTD.PAYEE_NAME_FAMILY = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeLastName;
			requestTD.PAYEE_NAME_PREFIX = "";
			requestTD.HEALTHCARE_WORKER_NAME_GIVEN_VALUE__Provider = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderFistName;
			requestTD.HEALTHCARE_WORKER_NAME_FAMILY__Provider = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLastName;
			requestTD.HEALTHCARE_WORKER_NAME_PREFIX__Provider = "";
			requestTD.PAYEE_IDENTIFIER_EXT__LicenseNumber = Invoice.EHCInvoice.ANumber;
			// Must stay after the branch above so it picks up the facility user name when that
			// override applies.
			requestTD.PAYEE_IDENTIFIER_EXT__UserName = requestTD.HEALTHCARE_WORKER_IDENTIFIER_EXT__User;
			requestTD.PAYEE_ADDRESS_STREET = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet;
			requestTD.PAYEE_ADDRESS_CITY = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity;
			requestTD.PAYEE_ADDRESS_POSTAL_CODE = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal;
			requestTD.PAYEE_ADDRESS_STATE = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince?.ToUpper();
			requestTD.PAYEE_ADDRESS_STATE_CD = string.Format("{0}-{1}", requestTD.PAYEE_ADDRESS_COUNTRY_CD, requestTD.PAYEE_ADDRESS_STATE);
			requestTD.PROVIDER_TYPE_CD__LicensingBodyOid = LicensingBody.OidRoot;
			requestTD.PROVIDER_IDENTIFIERS_EXT__CprId = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPIN;
			requestTD.PROVIDER_IDENTIFIERS_EXT__LicenseId = Invoice.EHCInvoice.ANumber;
			requestTD.PROVIDER_NAME_GIVEN_VALUE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderFistName;
			requestTD.PROVIDER_NAME_FAMILY = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLastName;
			requestTD.PROVIDER_NAME_PREFIX = string.Empty;
			// When ServiceRenderedLocation is one of ServiceRenderedLocations, it is put before
			// the street with a comma and a space; any other value gives the bare street.
			requestTD.PROVIDER_ADDRESS_STREET = ServiceRenderedLocations.Contains(Invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation)
				? $"{Invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation}, {Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet}"
				: Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet;
			requestTD.PROVIDER_ADDRESS_CITY = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderCity;
			requestTD.PROVIDER_ADDRESS_POSTAL_CODE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPostal;
			requestTD.PROVIDER_ADDRESS_STATE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderProvince?.ToUpper();
			requestTD.PROVIDER_ADDRESS_STATE_CD = string.Format("{0}-{1}", requestTD.PROVIDER_ADDRESS_COUNTRY_CD, requestTD.PROVIDER_ADDRESS_STATE);

			//--- Refferer
			requestTD.PROVIDER_TYPE_CD__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSpecialty;
			requestTD.PROVIDER_NAME_GIVEN_VALUE__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralFistName;
			requestTD.PROVIDER_NAME_FAMILY__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralLastName;
			requestTD.PROVIDER_NAME_PREFIX__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSolutation;
			requestTD.PROVIDER_ADDRESS_STREET__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralStreet;
			requestTD.PROVIDER_ADDRESS_CITY__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCity;
			requestTD.PROVIDER_ADDRESS_POSTAL_CODE__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralPostal;
			requestTD.PROVIDER_ADDRESS_STATE__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralProvince?.ToUpper();
            // The referrer state code is built the same way as the other state codes, from the
            // referrer country code and upper-cased province.
            requestTD.PROVIDER_ADDRESS_STATE_CD__Referrer = $"{requestTD.PROVIDER_ADDRESS_COUNTRY_CD__Referrer}-{requestTD.PROVIDER_ADDRESS_STATE__Referrer}";

            requestTD.CARRIER_ID_ROOT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchCarrierId}";
			requestTD.CARRIER_ID_EXT = Insurance.eClaimsInsurerID;
			requestTD.CARRIER_NAME_VALUE = Invoice.EHCInvoice.TPName;
			requestTD.ROUTING_NAME_CONTENT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchRoutingName}";
			// ISTEST is read from requestTD rather than set here, so its value must already be in
			// place when the request object is created.
			requestTD.ROUTING_TYPE_CONTENT = requestTD.ISTEST ? "Simulated Adjudicator" : Invoice.EHCInvoice.TPName;
			// The override code is sent only when the provincial plan is exactly "PIE"; every
			// other value, null included, gives null.
			requestTD.INVOICE_OVERRIDE_CODE_CD = Invoice.EHCInvoice.EClaimsEHCInvoice.ProvincialMedicalPlan == "PIE" ? Invoice.EHCInvoice.EClaimsEHCInvoice.ProvincialMedicalPlan : null;
			requestTD.POLICY_ID_ROOT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchPolicyId}";
			requestTD.POLICY_HOLDER_IDENTIFIER_ROOT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchPolicyHolderIdentifier}";
			requestTD.POLICY_ID_EXT = Invoice.EHCInvoice.PGroupNo;
			requestTD.POLICY_TYPE_CD = Invoice.EHCInvoice.EClaimsEHCInvoice.PolicyType;
			requestTD.COVERED_PARTY_IDENTIFIER_ROOT = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchPolicyHolderIdentifier}";
			// With patient id empty or null the identifier is empty; otherwise group, certificate
			// and patient id are joined with dots, so "G1", "C2", "P3" gives "G1.C2.P3".
			requestTD.COVERED_PARTY_IDENTIFIER_EXT = string.IsNullOrEmpty(Invoice.EHCInvoice.eClaimsEHC1PatientId) ? string.Empty : 
				Invoice.EHCInvoice.PGroupNo + '.' + Invoice.EHCInvoice.IDCertNo + "." + Invoice.EHCInvoice.eClaimsEHC1PatientId;
			requestTD.RELATIONSHIP_TO_POLICY_HOLDER_CD = Invoice.EHCInvoice.EClaimsEHCInvoice.EHC1RelationshipToPolicyHolder;
			requestTD.PERSONAL_RELATIONSHIP_TYPE_CD = Invoice.EHCInvoice.EClaimsEHCInvoice.EHC1PersonalRelationshipType;
			result.PolicyHolderCertificateId = Invoice.EHCInvoice.IDCertNo;
			// Only organizations send the facility OIN as payee identifier; individual providers
			// send an empty string.
			requestTD.PAYEE_IDENTIFIER_EXT__Organization = IsIndividualProvider == false ? this.Facility.eClaimsOIN : string.Empty;
			requestTD.RELATIONSHIP_CODE = this.Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeType;
			requestTD.POLICY_HOLDER_NAME_GIVEN_VALUE = Invoice.EHCInvoice.ClaimantFirstName;
			requestTD.POLICY_HOLDER_NAME_FAMILY = Invoice.EHCInvoice.ClaimantLastName;
			requestTD.POLICY_HOLDER_NAME_PREFIX = Invoice.EHCInvoice.ClaimantInitial;
			requestTD.POLICY_HOLDER_BIRTH_DATE_VALUE = Invoice.EHCInvoice.ClaimantDOB?.ToString(EClaimManager.DateFormat);
			// Incident fields are set only when AccidentType equals one of the two incident codes
			// on requestTD and is also literally "MVA" or "WSIB"; any other value leaves both
			// incident fields untouched.
			if (Invoice.EHCInvoice.EClaimsEHCInvoice.AccidentType == requestTD.INCIDENT_TYPE_CD__MVA || Invoice.EHCInvoice.EClaimsEHCInvoice.AccidentType == requestTD.INCIDENT_TYPE_CD__WPA)
			{
				switch (Invoice.EHCInvoice.EClaimsEHCInvoice.AccidentType)
				{
					case "MVA":
						requestTD.INCIDENT_TYPE_CD = requestTD.INCIDENT_TYPE_CD__MVA;
						requestTD.INCIDENT_DATE_OR_TIME_VALUE = Invoice.EHCInvoice.EClaimsEHCInvoice.DateOfLoss?.ToString(EClaimManager.DateFormat);
						break;
					case "WSIB":
						requestTD.INCIDENT_TYPE_CD = requestTD.INCIDENT_TYPE_CD__WPA;
						requestTD.INCIDENT_DATE_OR_TIME_VALUE = Invoice.EHCInvoice.EClaimsEHCInvoice.DateOfLoss?.ToString(EClaimManager.DateFormat);
						break;
					default:
						break;
				}
			}
			#region Second Insurance
			if (requestTD.IS_SECOND_INSURANCE_EXIST)
			{
				// Three cases: with an OID root, root plus policy branch; without a root but with
				// an insurer ID, the configured unregistered-insurance OID plus that ID; with
				// neither, the configured OID plus the configured unregistered insurer ID.
				requestTD.POLICY_ID_ROOT__SecondInsurance = string.IsNullOrEmpty(InsuranceSecond.eClaimsOidRoot) ?
					string.IsNullOrEmpty(InsuranceSecond.eClaimsInsurerID) ? $"{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID}.{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_INSURER_ID}" 
					: $"{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID}.{InsuranceSecond.eClaimsInsurerID}"
					: $"{InsuranceSecond.eClaimsOidRoot}.{InsuranceSecond.eClaimsBranchPolicyId}";
				requestTD.POLICY_ID_EXT__SecondInsurance = Invoice.EHCInvoice.PGroupNo2;
				// Same three-way choice as the policy root, but it uses the policy-holder branch.
				// The result is reused as the policy-holder root on the next line.
				requestTD.COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance = !string.IsNullOrEmpty(InsuranceSecond.eClaimsOidRoot) ? $"{InsuranceSecond.eClaimsOidRoot}.{InsuranceSecond.eClaimsBranchPolicyHolderIdentifier}"
					: string.IsNullOrEmpty(InsuranceSecond.eClaimsInsurerID) ? $"{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID}.{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_INSURER_ID}" 
					: $"{ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID}.{InsuranceSecond.eClaimsInsurerID}";
				requestTD.POLICY_HOLDER_IDENTIFIER_ROOT__SecondInsurance = requestTD.COVERED_PARTY_IDENTIFIER_ROOT__SecondInsurance;
				requestTD.COVERED_PARTY_IDENTIFIER_EXT__SecondInsurance = string.IsNullOrEmpty(Invoice.EHCInvoice.eClaimsEHC2PatientId)
					? string.Empty
					: Invoice.EHCInvoice.PGroupNo2 + '.' + Invoice.EHCInvoice.IDCertNo2 + "." + Invoice.EHCInvoice.eClaimsEHC2PatientId;
				requestTD.RELATIONSHIP_TO_POLICY_HOLDER_CD__SecondInsurance = Invoice.EHCInvoice.EClaimsEHCInvoice.EHC2RelationshipToPolicyHolder;
				requestTD.PERSONAL_RELATIONSHIP_TYPE_CD__SecondInsurance = Invoice.EHCInvoice.EClaimsEHCInvoice.EHC2PersonalRelationshipType;
				result.PolicyHolderCertificateId__SecondInsurance = Invoice.EHCInvoice.IDCertNo2;
				requestTD.POLICY_HOLDER_NAME_GIVEN_VALUE__SecondInsurance = Invoice.EHCInvoice.ClaimantFirstName2;
				requestTD.POLICY_HOLDER_NAME_FAMILY__SecondInsurance = Invoice.EHCInvoice.ClaimantLastName2;
				requestTD.POLICY_HOLDER_NAME_PREFIX__SecondInsurance = Invoice.EHCInvoice.ClaimantInitial2;
				requestTD.POLICY_HOLDER_BIRTH_DATE_VALUE__SecondInsurance = Invoice.EHCInvoice.ClaimantDOB2?.ToString(EClaimManager.DateFormat);
				requestTD.CARRIER_ID_ROOT__SecondInsurance = string.IsNullOrEmpty(InsuranceSecond.eClaimsOidRoot)
					? ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_OID
					: $"{InsuranceSecond.eClaimsOidRoot}.{InsuranceSecond.eClaimsBranchCarrierId}";
				requestTD.CARRIER_ID_EXT__SecondInsurance = string.IsNullOrEmpty(InsuranceSecond.eClaimsInsurerID)
					? ServerConfiguration.CurrConfig.NOT_REGISTERED_INSURANCE_INSURER_ID
					: InsuranceSecond.eClaimsInsurerID;
				requestTD.CARRIER_NAME_VALUE__SecondInsurance = Invoice.EHCInvoice.TPName2;
			}
			#endregion
			requestTD.PATIENT_IDENTIFIER_ROOT = requestTD.COVERED_PARTY_IDENTIFIER_ROOT;
			requestTD.PATIENT_IDENTIFIER_EXT = requestTD.COVERED_PARTY_IDENTIFIER_EXT;
			requestTD.PATIENT_NAME_PREFIX = Invoice.Client_Case.Client.salutation;
			requestTD.PATIENT_NAME_GIVEN_VALUE = Invoice.Client_Case.Client.first_name;
			requestTD.PATIENT_NAME_FAMILY = Invoice.Client_Case.Client.last_name;
			// "Male" and "Female" map to "M" and "F". Any other text, or null, falls to the
			// default and gives "UN" for both the person and the patient.
			switch (Invoice.Client_Case.Client.gender)
			{
				case "Male":
					requestTD.PERSON_GENDER_CD = "M";
					requestTD.PATIENT_GENDER_CD = "M";
					break;
				case "Female":
					requestTD.PERSON_GENDER_CD = "F";
					requestTD.PATIENT_GENDER_CD = "F";
					break;
				default:
					requestTD.PERSON_GENDER_CD = "UN";
					requestTD.PATIENT_GENDER_CD = "UN";
					break;
			}
			requestTD.PATIENT_BIRTH_DATE_VALUE = Invoice.Client_Case.Client.DOB?.ToString(EClaimManager.DateFormat);
			requestTD.PERSON_NAME_GIVEN_VALUE = Invoice.Client_Case.Client.first_name;
			requestTD.PERSON_NAME_FAMILY = Invoice.Client_Case.Client.last_name;
			requestTD.PERSON_NAME_PREFIX = Invoice.Client_Case.Client.salutation;
			requestTD.PERSON_DATE_OF_BIRTH_VALUE = Invoice.Client_Case.Client.DOB?.ToString(EClaimManager.DateFormat);
			// For individual providers the organization identifier and names are empty, while the
			// payee organization address below is still filled from the invoice payee.
			requestTD.ORGANIZATION_IDENTIFIER_EXT = IsIndividualProvider == true ? string.Empty : this.Facility.eClaimsOIN;
			requestTD.ORGANIZATION_NAME_CONTENT = IsIndividualProvider == true ? string.Empty : this.Facility.eClaimsOrganizationName;
			requestTD.PAYEE_ORGANIZATION_NAME_CONTENT = IsIndividualProvider == true ? string.Empty : this.Facility.eClaimsOrganizationName;
			requestTD.PAYEE_ORGANIZATION_ADDRESS_STREET = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeStreet;
			requestTD.PAYEE_ORGANIZATION_ADDRESS_CITY = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeCity;
			requestTD.PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeePostal;
			requestTD.PAYEE_ORGANIZATION_ADDRESS_STATE = Invoice.EHCInvoice.EClaimsEHCInvoice.PayeeProvince?.ToUpper();
			requestTD.PAYEE_ORGANIZATION_ADDRESS_STATE_CD = string.Format("{0}-{1}", requestTD.PAYEE_ORGANIZATION_ADDRESS_COUNTRY_CD, requestTD.PAYEE_ORGANIZATION_ADDRESS_STATE);
			requestTD.SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT = $"{ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT}.{this.CANO}";
			// The "#.00" format always shows two decimals, so 125.5 becomes "125.50". The integer
			// part is optional, so 0.5 becomes ".50".
			requestTD.TOTAL_BILLED_AMOUNT_VALUE = $"{Invoice.InvoiceTotal:#.00}";
			requestTD.PAYEE_IDENTIFIER_ROOT__Provider_LicensingBody = LicensingBody.OidRoot;
			requestTD.PAYEE_IDENTIFIER_ROOT__PolicyHolder = $"{Insurance.eClaimsOidRoot}.{Insurance.eClaimsBranchPolicyHolderIdentifier}";
			requestTD.PAYEE_IDENTIFIER_EXT__Provider = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPIN;

			// All returns true on an empty sequence, so an invoice with no item details is marked
			// services-only. A mixed invoice matches neither check and becomes
			// products-and-services.
			bool provideOnlyServices = this.Invoice.InvoiceItemDetails.All(i => i.ItemCategory == EClaimItemCategory.Service);
			bool provideOnlyProducts = this.Invoice.InvoiceItemDetails.All(i => i.ItemCategory == EClaimItemCategory.Product);
			if (provideOnlyServices) requestTD.INVOICE_TYPE_CD = requestTD.INVOICE_TYPE_CD__ServicesOnly;
			else if (provideOnlyProducts) requestTD.INVOICE_TYPE_CD = requestTD.INVOICE_TYPE_CD__ProductsOnly;
			else requestTD.INVOICE_TYPE_CD = requestTD.INVOICE_TYPE_CD__ProductsAndServices;
			requestTD.CROSS_REFERENCE_IDENTIFIER_ROOT = Invoice.EHCInvoice.EClaimsEHCInvoice.PredAdjudicatedResultsIdentifierOID;
			requestTD.CROSS_REFERENCE_IDENTIFIER_EXT = Invoice.EHCInvoice.EClaimsEHCInvoice.PredAdjudicatedResultsIdentifierEXT;

			foreach (var itemDetail in Invoice.InvoiceItemDetails)
			{
				// The line item number is the item's ItemOrder as text, and the request's TD is
				// handed to the line item. Each value below is added under that number.
				InvoiceRequestChiroPhysioLineItem invoiceItem = new InvoiceRequestChiroPhysioLineItem(
					string.Format("{0}", itemDetail.ItemOrder), result.TD as RequestData);
				string serviceCodeGroupCode = null;
				invoiceItem.TD.SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems.Add(invoiceItem.LineItemNumber, itemDetail.ItemServiceCode);
				// A new UniversalCPR is opened and disposed for each item just to look up the code
				// system.
				using (UniversalCPR cpr = new UniversalCPR(this.connectionString))
				{
					// Takes the first service code whose code matches the item and whose group
					// type is eClaimsModuleName. A match must exist, since the chained member
					// access on a null result throws.
					serviceCodeGroupCode = cpr.ServiceCodes.FirstOrDefault(code => code.ServiceCode1 == itemDetail.ItemServiceCode && code.ServiceCodesGroup.Type == eClaimsModuleName).ServiceCodesGroup.EClaimsSystemCode.CodeValue;
					invoiceItem.TD.SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS__LineItems.Add(invoiceItem.LineItemNumber, serviceCodeGroupCode);
				}
				double gstRate = itemDetail.GST ?? 0;
				double pstRate = itemDetail.PST ?? 0;
				// Only one rate is applied, never both: GST when it is above zero, otherwise PST.
				// GST 13 and PST 8 gives 13, and GST 0 and PST 8 gives 8.
				double taxRate = (gstRate != 0 || pstRate != 0) ? (gstRate > 0) ? gstRate : pstRate : 0;

				// Tax is computed per unit on the item rate, so a rate of 80 at 13 percent gives
				// 10.4.
				double totalTax = (itemDetail.ItemRate ?? 0) * taxRate / 100;

				if (itemDetail.ItemMeasure == "hr")
				{
					// Hourly items are sent in minutes. A base unit of 0.5 hours gives 30 minutes,
					// and a null base unit gives 0.
					Int32 minutes = itemDetail.ItemBaseUnit == null ? 0 : (Int32)Math.Round((double)itemDetail.ItemBaseUnit * 60d, 0);

					// A null ItemQty counts as 1, so 30 minutes with a quantity of 2 gives 60.
					Int32 qty = minutes * (itemDetail.ItemQty ?? 1);
					// The taxed rate is spread over the minutes, so (80 + 10.4) / 30 is about
					// 3.0133. A null rate or zero minutes gives 0, which avoids dividing by zero.
					double unitAmount = (itemDetail.ItemRate == null || minutes == 0) ? 0.0d : (double)(itemDetail.ItemRate + totalTax) / (double)minutes;

					invoiceItem.TD.SUBMITTED_UNIT_QUANTITY_VALUE__LineItems.Add(invoiceItem.LineItemNumber, qty.ToString());
					invoiceItem.TD.SUBMITTED_UNIT_QUANTITY_UNIT__LineItems.Add(invoiceItem.LineItemNumber, "min");
					invoiceItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems.Add(invoiceItem.LineItemNumber, $"{Math.Round(unitAmount, 2, MidpointRounding.ToEven):0.00}");
					invoiceItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems.Add(invoiceItem.LineItemNumber, "min");
					// The line amount multiplies the unrounded unit price, so 60 × 3.0133 gives
					// "180.80", while the unit price itself is sent as "3.01".
					invoiceItem.TD.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems.Add(invoiceItem.LineItemNumber, $"{Math.Round(qty * unitAmount, 2, MidpointRounding.ToEven):0.00}");
				}
				else
				{
					// The taxed rate is multiplied by the quantity, so 50 with no tax and a
					// quantity of 3 gives 150. If either the rate or the quantity is null, the
					// amount is 0.
					double? itemLineAmount = itemDetail.ItemRate == null || itemDetail.ItemQty == null ? 0.0d : (itemDetail.ItemRate + totalTax) * (double)itemDetail.ItemQty;
					// A null quantity is sent as null rather than 0, although the line amount
					// above treats it as zero.
					invoiceItem.TD.SUBMITTED_UNIT_QUANTITY_VALUE__LineItems.Add(invoiceItem.LineItemNumber, itemDetail.ItemQty == null ? null : itemDetail.ItemQty.ToString());
					invoiceItem.TD.SUBMITTED_UNIT_QUANTITY_UNIT__LineItems.Add(invoiceItem.LineItemNumber, string.Empty);
					invoiceItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT__LineItems.Add(invoiceItem.LineItemNumber, $"{(itemDetail.ItemRate == null ? 0.0d : (double)itemDetail.ItemRate + totalTax):0.00}");

					invoiceItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR_UNIT__LineItems.Add(invoiceItem.LineItemNumber, null);
					invoiceItem.TD.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems.Add(invoiceItem.LineItemNumber, $"{itemLineAmount:0.00}");
				}
				// The price denominator is "1" for both branches. For hourly items this means a
				// price per one minute.
				invoiceItem.TD.SUBMITTED_UNIT_AMOUNT_PRICE_DENOMINATOR__LineItems.Add(invoiceItem.LineItemNumber, "1");

				invoiceItem.ItemType = itemDetail.ItemCategory;
				// Products get time-of-sale and product-code entries, and every other category
				// gets occurrence-duration and procedure-code entries. Both use the item date as
				// low and high and the code system found above.
				if (invoiceItem.ItemType == invoiceItem.TD.ItemCategory__Product)
				{
					invoiceItem.TD.TIME_OF_SALE_LOW__LineItens.Add(invoiceItem.LineItemNumber, itemDetail.ItemDate?.ToString(EClaimManager.DateFormat));
					invoiceItem.TD.TIME_OF_SALE_HIGH__LineItens.Add(invoiceItem.LineItemNumber, itemDetail.ItemDate?.ToString(EClaimManager.DateFormat));
					invoiceItem.TD.PRODUCT_CODE_CD__LineItens.Add(invoiceItem.LineItemNumber, itemDetail.ItemServiceCode);
					invoiceItem.TD.PRODUCT_CODE_CD_SYS__LineItens.Add(invoiceItem.LineItemNumber, serviceCodeGroupCode);
				}
				else
				{
					invoiceItem.TD.DURATION_DATE_TIME_OF_OCCURENCE_LOW__LineItens.Add(invoiceItem.LineItemNumber, itemDetail.ItemDate?.ToString(EClaimManager.DateFormat));
					invoiceItem.TD.DURATION_DATE_TIME_OF_OCCURENCE_HIGH__LineItens.Add(invoiceItem.LineItemNumber, itemDetail.ItemDate?.ToString(EClaimManager.DateFormat));
					invoiceItem.TD.PROCEDURE_CODE_CD__LineItens.Add(invoiceItem.LineItemNumber, itemDetail.ItemServiceCode);
					invoiceItem.TD.PROCEDURE_CODE_CD_SYS__LineItens.Add(invoiceItem.LineItemNumber, serviceCodeGroupCode);
				}
				// The finished line item is registered on the request. The loop's order follows
				// Invoice.InvoiceItemDetails.
				result.AddLineItem(invoiceItem);
			}
			return result;
		}
    }
}
