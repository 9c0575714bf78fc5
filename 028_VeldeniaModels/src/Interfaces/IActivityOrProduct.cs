namespace Veldenia.Models
{
    /// <summary>
    /// A billable activity or product as the claim screens list it.
    /// </summary>
    public interface IActivityOrProduct
    {
        string ItemId { get; }
        string Description { get; }
        string Category { get; }
        string Type { get; }
        string UnitOfMeasure { get; }
        double? Unit { get; }
        string ServiceCode { get; }
        double? EhcFee { get; }
        string ehcTaxID { get; }
    }
}
