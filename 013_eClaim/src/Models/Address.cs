using System;

namespace eClaim.Models
{
    /// <summary>
    /// An address typed in the address dialogs.
    /// </summary>
    public class Address : ICloneable
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Postal { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
