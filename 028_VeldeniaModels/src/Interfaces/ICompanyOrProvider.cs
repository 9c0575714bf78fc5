namespace Veldenia.Models
{
    /// <summary>
    /// A payee of an eClaim: the clinic or one of its registered providers.
    /// </summary>
    public interface ICompanyOrProvider
    {
        string CompanyOrProviderName { get; }
        string PayeeType { get; }
        string PayeeDescription { get; }
        string ItemId { get; }
        string Wln { get; }
        string Pin { get; }
        string Oin { get; }
        string PhoneNumber { get; }
        string FacilityWarning { get; }
    }
}
