using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models
{
    /// <summary>
    /// A person named in an adjuster response, such as the claimant or the applicant.
    /// </summary>
    [Serializable]
    public class PersonModel
    {
        public string First_Name { get; set; }
        public string Middle_Name { get; set; }
        public string Last_Name { get; set; }
        public DateTime? Date_Of_Birth { get; set; }
        public GenderEnum Gender { get; set; }
        public int Extension { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Postal_Code { get; set; }
    }
}
