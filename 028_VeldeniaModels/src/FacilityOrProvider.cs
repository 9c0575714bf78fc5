/*
 * Represents either a company row or a provider row within one list.
 */
using System;

namespace Veldenia.Models
{
    public class FacilityOrProvider
    {
        public int TableId { get; set; }

        /// <summary>
        /// Prefixing the kind keeps ids distinct across both kinds of row: TableId 7 gives
        /// "Company-7" or "Provider-7".
        /// </summary>
        public string Id => $"{(IsCompany ? "Company" : "Provider")}-{TableId}";

        public string CompanyOrProviderName { get; set; }

        public string Type { get; set; }

        public string Pin { get; set; }

        public string Wln { get; set; }

        public string Oin { get; set; }

        public bool IsAvailable { get; set; }

        public bool IsCompany { get; set; }
    }
}
