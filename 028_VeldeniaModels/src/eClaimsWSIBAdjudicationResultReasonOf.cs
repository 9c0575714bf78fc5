/*
 * Maps a row tied by the required integer eClaimsWSIBAdjudicationResultId to the
 * eClaimsWSIBAdjudicationResult it navigates to.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class eClaimsWSIBAdjudicationResultReasonOf
    {
        public int Id { get; set; }
        public int eClaimsWSIBAdjudicationResultId { get; set; }
        public virtual eClaimsWSIBAdjudicationResult eClaimsWSIBAdjudicationResult { get; set; }
    }
}
