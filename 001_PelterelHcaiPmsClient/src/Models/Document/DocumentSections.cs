/*
 * Declares serializable types that each stand for one section of the submitted forms, so a
 * document model can refer to every section by its own type. None of them has members, so each
 * carries no section data.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    // Sections of the submitted documents. No caller reads their fields yet.

    [Serializable]
    public class Applicant { }

    [Serializable]
    public class Insurer { }

    [Serializable]
    public class OtherInsurance { }

    [Serializable]
    public class ApplicantSignature { }

    [Serializable]
    public class HealthPractitioner { }

    [Serializable]
    public class OtherHealthPractitionerOCF18 { }

    [Serializable]
    public class ActivityLimitationsOCF18 { }

    [Serializable]
    public class NonSessionGoodsAndServicesItemsOCF18 { }

    [Serializable]
    public class InsurerTotalsOCF18 { }

    [Serializable]
    public class InjuriesAndSequelaeOCF { }

    /// <summary>
    /// The types from here to AttendantCareServices follow the same pattern, with the form named in
    /// the type's suffix where a section belongs to one form.
    /// </summary>
    [Serializable]
    public class InvoiceInformationOCF21 { }

    [Serializable]
    public class AccountActivityOCF21 { }

    [Serializable]
    public class OtherInsuranceAmountsOCF21 { }

    [Serializable]
    public class InsurerTotalsOCF21B { }

    [Serializable]
    public class InsurerTotalsOCF21C { }

    [Serializable]
    public class PAFReimbursableFeesItemsOCF21C { }

    [Serializable]
    public class OtherReimbursableGoodsAndServicesItemsOCF21C { }

    [Serializable]
    public class Assessor { }

    [Serializable]
    public class AttendantCareServices { }
}
