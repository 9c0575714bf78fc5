/*
 * Two records for an OCF9 response, each with an int Id. A line holds claimed, payable and
 * interest amounts and a string ItemNotPayable; a reason holds a code and a description.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class Ocf9LineItem
    {
        public int Id { get; set; }
        public string Item { get; set; }
        public string Details { get; set; }
        public decimal AmountClaimed { get; set; }
        public decimal AmountPayable { get; set; }
        public decimal InterestPayable { get; set; }
        public string ItemNotPayable { get; set; }
    }

    [Serializable]
    public class Ocf9Reason
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
