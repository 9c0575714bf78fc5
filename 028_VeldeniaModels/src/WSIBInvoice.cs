/*
 * Maps an invoice row that declares only a double InvoiceID.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class WSIBInvoice
    {
        public double InvoiceID { get; set; }
    }
}
