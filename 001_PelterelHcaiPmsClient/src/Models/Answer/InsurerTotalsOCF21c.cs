/*
 * OCF21B totals plus one approved subtotal for other reimbursable goods and services.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class InsurerTotalsOCF21c : InsurerTotalsOCF21b
    {
        public decimal SubTotalOtherReimbursableGoodsAndServices_Approved { get; set; }
    }
}
