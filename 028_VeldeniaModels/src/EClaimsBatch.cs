/*
 * Holds a batch number, the batch's date and an insurance company name.
 */
using System;

namespace Veldenia.Models
{
    public class EClaimsBatch
    {
        public int BatchN { get; set; }
        public System.DateTime BatchDate { get; set; }
        public string InsuranceCompany { get; set; }
    }
}
