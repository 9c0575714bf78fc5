/*
 * Maps an invoice header row that declares only an integer Id.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eClaimWSIBInvoiceHeader
    {
        public int Id { get; set; }
    }
}
