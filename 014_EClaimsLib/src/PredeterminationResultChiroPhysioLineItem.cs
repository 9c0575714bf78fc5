/*
 * Pairs a predetermination adjudicated line item with its adjudicated invoice; both objects are
 * created at construction and never reassigned inside the class.
 */
using EClaimsLib.Model.Predetermination;

namespace EClaimsLib
{
    public class PredeterminationResultChiroPhysioLineItem
    {
        public ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM { get; private set; } = new ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM();

        public ADJUDICATED_INVOICE ADJUDICATED_INVOICE { get; private set; } = new ADJUDICATED_INVOICE();
    }
}
