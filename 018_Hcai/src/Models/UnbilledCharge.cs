namespace Hcai.Models
{
    /// <summary>
    /// Represents an unbilled charge for plan/bill section
    /// </summary>
    public class UnbilledCharge
    {
        /// <summary>
        /// Grouping key part; rows with equal ItemId + ItemCategory are merged.
        /// </summary>
        public string ItemId{ get; set; }
        public string ItemCategory { get; set; }
        /// <summary>
        /// Sum of base unit times quantity.
        /// </summary>
        public double Units { get; set; }
    }
}
