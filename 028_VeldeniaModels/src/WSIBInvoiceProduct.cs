/*
 * Maps a row that declares only a double InvoiceID, like WSIBInvoice.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class WSIBInvoiceProduct
    {
        public double InvoiceID { get; set; }
    }
}
