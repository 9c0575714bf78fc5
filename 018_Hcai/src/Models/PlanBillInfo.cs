/*
 * Totals units per item for an OCF plan or a single invoice. Unbilled charges come from
 * ClientCaseCharges and invoiced items from InvoiceItemDetails. Both Fill methods set both arrays,
 * and both share FillInvoiced for the invoiced side.
 */
using System;
using System.Linq;
using Veldenia.Models;

namespace Hcai.Models
{
    /// <summary>
    /// Description of Plan/Bill section
    /// </summary>
    public class PlanBillInfo
    {
        public UnbilledCharge[] Unbilled { get; private set; }
        public InvoicedItem[] Invoiced { get; private set; }

        /// <summary>
        /// Fills info by associated PLAN
        /// </summary>
        public void Fill4Plan(UniversalCPR dbContext, long ocfId)
        {
            // Takes the report's charges that have no invoice (null or 0) and groups them by
            // ItemID and ItemCategory joined as one key. ToArray runs the query before the Select,
            // so the totals are computed in memory. Units is the sum of base unit times quantity,
            // with nulls counted as 0. For example, base 1.5 with qty 2 plus base 1 with null qty
            // gives 3.0.
            Unbilled = System.Linq.Enumerable.ToArray<UnbilledCharge>(dbContext.ClientCaseCharges.Where(cc => cc.ReportID == ocfId && (cc.InvoiceID == null || cc.InvoiceID == 0)).GroupBy(cc => cc.ItemID + cc.ItemCategory).ToArray().Select(cc => { var c = cc.First(); return new UnbilledCharge() { ItemId = c.ItemID, ItemCategory = c.ItemCategory, Units = cc.Sum(x => (x.ItemBaseUnit ?? 0) * (x.ItemQty ?? 0)) }; }));
            // Only positive invoice IDs linked to the report are used.
            var invoices = dbContext.MVAInvoices.Where(m => m.ReportID == ocfId).Where(m => m.InvoiceID > 0).Select(m => m.InvoiceID).ToArray();
            FillInvoiced(dbContext, invoices);
        }

        /// <summary>
        /// Fills info by associated INVOICE
        /// </summary>
        public void Fill4Invoice(UniversalCPR dbContext, long invoiceId)
        {
            // Uses charges on this invoice whose BilledToStatus is null or 0.
            Unbilled = System.Linq.Enumerable.ToArray<UnbilledCharge>(dbContext.ClientCaseCharges.Where(cc => cc.InvoiceID == invoiceId && (cc.BilledToStatus ?? 0) == 0).GroupBy(cc => cc.ItemID + cc.ItemCategory).ToArray().Select(cc => { var c = cc.First(); return new UnbilledCharge() { ItemId = c.ItemID, ItemCategory = c.ItemCategory, Units = cc.Sum(x => (x.ItemBaseUnit ?? 0) * (x.ItemQty ?? 0)) }; }));
            // The ID is widened to double to match FillInvoiced's parameter.
            FillInvoiced(dbContext, new double[] { invoiceId });
        }

        private void FillInvoiced(UniversalCPR dbContext, double[] invoiceIds)
        {
            // An empty ID list gives an empty array without querying the database.
            Invoiced = invoiceIds.Any() ? dbContext.InvoiceItemDetails.Where(t => invoiceIds.Any(v => v == t.InvoiceID)).GroupBy(t => t.ItemID + t.ItemCategory).ToArray().Select(t => { var c = t.First(); return new InvoicedItem() { ItemId = c.ItemID, ItemCategory = c.ItemCategory, Units = t.Sum(I => (I.ItemBaseUnit ?? 0) * (I.ItemQty ?? 0)) }; }).ToArray() : Array.Empty<InvoicedItem>();
        }
    }
}
