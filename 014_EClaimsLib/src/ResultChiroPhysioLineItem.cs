/*
 * Holds one adjudicated line item with its adjudicated invoice; both are created at construction
 * and never reassigned inside the class, so neither starts null.
 */
using System;

namespace EClaimsLib
{
    [Serializable]
    public class ResultChiroPhysioLineItem
    {
        public Model.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM { get; private set; }
                                         = new Model.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM();
        public Model.ADJUDICATED_INVOICE ADJUDICATED_INVOICE { get; private set; }
                                         = new Model.ADJUDICATED_INVOICE();
    }
}
