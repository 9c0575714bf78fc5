namespace EClaimsProcess
{
    /// <summary>
    /// The ItemCategory values of invoice and plan items: services are stored as "Activity".
    /// </summary>
    internal static class EClaimItemCategory
    {
        public const string Service = "Activity";
        public const string Product = "Product";
    }
}
