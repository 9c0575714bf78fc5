/*
 * Maps a header row that declares only an integer Id.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eClaimWSIBAdjudicationAndPaymentHeader
    {
        public int Id { get; set; }
    }
}
