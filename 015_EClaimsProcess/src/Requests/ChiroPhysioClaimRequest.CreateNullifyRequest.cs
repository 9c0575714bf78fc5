/*
 * Fills a nullify request for a chiro/physio claim by copying provider, facility, invoice,
 * insurance, licensing-body and client values into the request's data object. The method reads
 * only class state and the nullify reason held on the instance, and returns the filled wrapper.
 * Branches cover individual versus facility providers, gender mapping and invoice type.
 */
using EClaimsLib;
using System;
using System.Linq;
using UniversalInfrastructure.ConfigurationModel;
using EClaimsLib.Model;

namespace EClaimsProcess.Requests
{
  internal partial class ChiroPhysioClaimRequest
  {
    #region Other

    /// <summary>
    /// Creates the chiro physio nullify request.
    /// </summary>
    /// <returns></returns>
    private NullifyRequestChiroPhysio CreateNullifyChiroPhysioRequest()
    {
      NullifyRequestChiroPhysio requestClass = new NullifyRequestChiroPhysio();
      // The data to fill is the TD member of the new wrapper, so every assignment below lands
      // inside the returned object.
      NullifyRequestData rqData = requestClass.TD as NullifyRequestData;

      // The provider's own credentials are the starting values; a facility with a default eClaims
      // user replaces them further down.
      rqData.ProviderUserName = Provider.UserName;
      rqData.ProviderPassword = Provider.UserPassword;
      rqData.ProviderLicense = Provider.LicenseNo;
      rqData.MESSAGE_IDENTIFIER_ROOT = Invoice.EHCInvoice.EClaimsEHCInvoice.NullifyMessageId;
      rqData.EVENT_IDENTIFIER_EXT = Facility.eClaimEventId.ToString();
      // Three parts are joined with dots: the configured root, CANO and a facility branch. For
      // example, root "R", CANO 7 and branch 3 give "R.7.3".
      rqData.EVENT_IDENTIFIER_ROOT = string.Format("{0}.{1}.{2}", ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT, CANO, Facility.EventIdBranch);
      rqData.INVOICE_GROUPING_IDENTIFIERS_EXT = Invoice.InvoiceID.ToString();
      rqData.INVOICE_GROUPING_IDENTIFIERS_ROOT = string.Format("{0}.{1}.{2}", ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT, CANO, Facility.InvoiceElementGroupBranch);

      rqData.SENDING_APPLICATION_IDENTIFIER_ROOT = string.Format("{0}.{1}.{2}", ServerConfiguration.CurrConfig.SENDING_APPLICATION_IDENTIFIER_ROOT, CANO, CANO);
      rqData.SENDING_APPLICATION_IDENTIFIER_EXT = Facility.eClaimsOrganizationName;
      rqData.HEALTHCARE_WORKER_IDENTIFIER_EXT__User = Provider.UserName;
      rqData.HEALTHCARE_WORKER_NAME_GIVEN_VALUE__User = Provider.FirstName;
      rqData.HEALTHCARE_WORKER_NAME_FAMILY__User = Provider.LastName;
      rqData.HEALTHCARE_WORKER_NAME_PREFIX__User = string.Empty;

      // A facility provider reports the facility's name and address as the service location. An
      // individual provider instead reports "NI" and the provider address stored on the invoice.
      if (!IsIndividualProvider)
      {
        rqData.SERVICE_LOCATION_NAME_CONTENT = Facility.eClaimsOrganizationName;
        rqData.SERVICE_LOCATION_ADDRESS_STREET = Facility.Address;
        rqData.SERVICE_LOCATION_ADDRESS_CITY = Facility.City;
        rqData.SERVICE_LOCATION_ADDRESS_POSTAL_CODE = Facility.PostalCode;
        rqData.SERVICE_LOCATION_ADDRESS_STATE = Facility.Province?.ToUpper();
        // The country code already on rqData is prefixed to the upper-cased province. A null
        // province leaves only the country code and a trailing hyphen.
        rqData.SERVICE_LOCATION_ADDRESS_STATE_CD = rqData.SERVICE_LOCATION_ADDRESS_COUNTRY_CD + "-" + rqData.SERVICE_LOCATION_ADDRESS_STATE;
        // When the facility has a default user, its username and password are sent in place of the
        // provider's login. The license number stays the provider's.
        if (Facility.eClaimsIsAvailableDefaultUser)
        {
          rqData.ProviderUserName = Facility.eClaimsUserName;
          rqData.ProviderPassword = Facility.eClaimsUserPassword;
          rqData.ProviderLicense = Provider.LicenseNo;
          rqData.HEALTHCARE_WORKER_IDENTIFIER_EXT__User = Facility.eClaimsUserName;
        }
      }
      else
      {
        rqData.SERVICE_LOCATION_NAME_CONTENT = "NI";
        rqData.SERVICE_LOCATION_ADDRESS_STREET = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet;
        rqData.SERVICE_LOCATION_ADDRESS_CITY = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderCity;
        rqData.SERVICE_LOCATION_ADDRESS_POSTAL_CODE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPostal;
        rqData.SERVICE_LOCATION_ADDRESS_STATE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderProvince?.ToUpper();
        rqData.SERVICE_LOCATION_ADDRESS_STATE_CD = rqData.SERVICE_LOCATION_ADDRESS_COUNTRY_CD + "-" + rqData.SERVICE_LOCATION_ADDRESS_STATE;
      }

      rqData.SERVICE_LOCATION_IDENTIFIER_EXT = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderWIN;

      rqData.PROVIDER_TYPE_CD = Invoice.EHCInvoice.AType;
      rqData.HEALTHCARE_WORKER_IDENTIFIER_EXT__Provider = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPIN;
      rqData.LICENSE_NUMBER_ROOT = LicensingBody.OidRoot;
      rqData.LICENSE_NUMBER_EXT = Invoice.EHCInvoice.ANumber;
      rqData.HEALTHCARE_WORKER_NAME_GIVEN_VALUE__Provider = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderFistName;
      rqData.HEALTHCARE_WORKER_NAME_FAMILY__Provider = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLastName;
      rqData.HEALTHCARE_WORKER_NAME_PREFIX__Provider = "";

      rqData.PROVIDER_TYPE_CD__LicensingBodyOid = LicensingBody.OidRoot;
      rqData.PROVIDER_IDENTIFIERS_EXT__CprId = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPIN;
      rqData.PROVIDER_IDENTIFIERS_EXT__LicenseId = Invoice.EHCInvoice.ANumber;

      rqData.PROVIDER_NAME_GIVEN_VALUE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderFistName;
      rqData.PROVIDER_NAME_FAMILY = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLastName;
      rqData.PROVIDER_NAME_PREFIX = string.Empty;
      rqData.PROVIDER_ADDRESS_STREET = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet;
      // If the invoice's service-rendered location is one of ServiceRenderedLocations, it is put
      // before the street. Location "X" and street "12 Main" give "X, 12 Main"; otherwise only the
      // street is used.
      rqData.PROVIDER_ADDRESS_STREET = ServiceRenderedLocations.Contains(Invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation) ? (Invoice.EHCInvoice.EClaimsEHCInvoice.ServiceRenderedLocation + ", " + Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet) : Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderStreet;

      rqData.PROVIDER_ADDRESS_CITY = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderCity;
      rqData.PROVIDER_ADDRESS_POSTAL_CODE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderPostal;
      rqData.PROVIDER_ADDRESS_STATE = Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderProvince?.ToUpper();
      rqData.PROVIDER_ADDRESS_STATE_CD = rqData.PROVIDER_ADDRESS_COUNTRY_CD + "-" + rqData.PROVIDER_ADDRESS_STATE;

      rqData.PROVIDER_TYPE_CD__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSpecialty;
      rqData.PROVIDER_NAME_GIVEN_VALUE__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralFistName;
      rqData.PROVIDER_NAME_FAMILY__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralLastName;
      rqData.PROVIDER_NAME_PREFIX__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralSolutation;
      rqData.PROVIDER_ADDRESS_STREET__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralStreet;
      rqData.PROVIDER_ADDRESS_CITY__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralCity;
      rqData.PROVIDER_ADDRESS_POSTAL_CODE__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralPostal;
      rqData.PROVIDER_ADDRESS_STATE__Referrer = Invoice.EHCInvoice.EClaimsEHCInvoice.ReferralProvince?.ToUpper();
      rqData.PROVIDER_ADDRESS_STATE_CD__Referrer = rqData.PROVIDER_ADDRESS_COUNTRY_CD__Referrer + "-" + rqData.PROVIDER_ADDRESS_STATE__Referrer;
      rqData.ROUTING_NAME_CONTENT = Insurance.eClaimsOidRoot + "." + Insurance.eClaimsBranchRoutingName;

      // Test requests are routed with the fixed "Simulated Adjudicator" text instead of the
      // invoice's TPName.
      rqData.ROUTING_TYPE_CONTENT = rqData.ISTEST ? "Simulated Adjudicator" : Invoice.EHCInvoice.TPName;

      rqData.PATIENT_IDENTIFIER_ROOT = Insurance.eClaimsOidRoot + "." + Insurance.eClaimsBranchPolicyHolderIdentifier;
      // The patient extension joins group number, certificate number and patient id with dots,
      // e.g. "G1.C2.P3". It is empty when the patient id is null or empty.
      rqData.PATIENT_IDENTIFIER_EXT = !string.IsNullOrEmpty(Invoice.EHCInvoice.eClaimsEHC1PatientId) ? Invoice.EHCInvoice.PGroupNo + "." + Invoice.EHCInvoice.IDCertNo + "." + Invoice.EHCInvoice.eClaimsEHC1PatientId : string.Empty;

      rqData.PATIENT_NAME_PREFIX = Invoice.Client_Case.Client.salutation;
      rqData.PATIENT_NAME_GIVEN_VALUE = Invoice.Client_Case.Client.first_name;
      rqData.PATIENT_NAME_FAMILY = Invoice.Client_Case.Client.last_name;
      // Matching is exact and case-sensitive. Any other value, including null or "male", falls to
      // "UN". Person and patient codes are always set to the same value.
      switch (Invoice.Client_Case.Client.gender)
      {
        case "Male":
          rqData.PERSON_GENDER_CD = "M";
          rqData.PATIENT_GENDER_CD = "M";
          break;
        case "Female":
          rqData.PERSON_GENDER_CD = "F";
          rqData.PATIENT_GENDER_CD = "F";
          break;
        default:
          rqData.PERSON_GENDER_CD = "UN";
          rqData.PATIENT_GENDER_CD = "UN";
          break;
      }

      // A null DOB yields a null date string rather than a formatted one.
      rqData.PATIENT_BIRTH_DATE_VALUE = Invoice.Client_Case.Client.DOB?.ToString(EClaimManager.DateFormat);
      rqData.PERSON_NAME_GIVEN_VALUE = Invoice.Client_Case.Client.first_name;
      rqData.PERSON_NAME_FAMILY = Invoice.Client_Case.Client.last_name;
      rqData.PERSON_NAME_PREFIX = Invoice.Client_Case.Client.salutation;
      rqData.PERSON_DATE_OF_BIRTH_VALUE = Invoice.Client_Case.Client.DOB?.ToString(EClaimManager.DateFormat);


      // The organization id is sent only for a facility provider whose eClaims flag is on. It is
      // empty in every other case.
      rqData.ORGANIZATION_IDENTIFIER_EXT = IsIndividualProvider ? string.Empty : Facility.eClaimsIsAvailable ? Facility.eClaimsOIN : string.Empty;
      rqData.ORGANIZATION_NAME_CONTENT = IsIndividualProvider ? string.Empty : Facility.eClaimsOrganizationName;

      // The custom format always keeps two decimals but drops a leading zero: 45.5 becomes
      // "45.50", 0.5 becomes ".50" and 0 becomes ".00".
      rqData.TOTAL_BILLED_AMOUNT_VALUE = string.Format("{0:#.00}", Invoice.InvoiceTotal);
      // All returns true for an empty item list, so both flags are true then. The services-only
      // branch, checked first, wins.
      bool isServiceOnly = Invoice.InvoiceItemDetails.All(item => item.ItemCategory == "Activity");
      bool isProductOnly = Invoice.InvoiceItemDetails.All(item => item.ItemCategory == "Product");
      // A mix of activities and products, or any item of another category, falls through to the
      // products-and-services code.
      if (isServiceOnly)
      {
        rqData.INVOICE_TYPE_CD = rqData.INVOICE_TYPE_CD__ServicesOnly;
      }
      else if (isProductOnly)
      {
        rqData.INVOICE_TYPE_CD = rqData.INVOICE_TYPE_CD__ProductsOnly;
      }
      else
      {
        rqData.INVOICE_TYPE_CD = rqData.INVOICE_TYPE_CD__ProductsAndServices;
      }

      // The reason comes from the instance field, so it must be assigned before this method is
      // called.
      rqData.EVENT_REASON_CD = this.nullifyReason;

      // The caller receives the wrapper, not the bare data object, with the filled data under TD.
      return requestClass;
    }

    #endregion

  }

}
