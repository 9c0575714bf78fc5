/*
 * Represents one service line of a rejected claim, with its own five error codes, child
 * explanation code items and billable items. GetErrors resolves the five codes through the static
 * helpers on McedtClaimError. GetExplanCodes collects descriptions from the child
 * McedtErrorCodeItems rather than from this line's own ExplanCode property.
 */
using System;
using System.Collections.Generic;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class McedtClaimErrorItem 
    {
        public McedtClaimErrorItem()
        {
            // Both collections start empty, so GetExplanCodes on a new item returns an empty list
            // instead of failing.
            McedtErrorCodeItems = new HashSet<McedtErrorCodeItem>();
            McedtBillableItems = new HashSet<McedtBillableItem>();
        }

        public int Id { get; set; }
        public int ClaimErrorId { get; set; }
        public string ServiceCode { get; set; }
        public decimal? FeeSubmitted { get; set; }
        public int? NumberOfServices { get; set; }
        public DateTime? ServiceDate { get; set; }
        public string DiagnosticCode { get; set; }
        public string ExplanCode { get; set; }
        public string ErrorCode1 { get; set; }
        public string ErrorCode2 { get; set; }
        public string ErrorCode3 { get; set; }
        public string ErrorCode4 { get; set; }
        public string ErrorCode5 { get; set; }
        public bool? IsReconsiled { get; set; }

        public virtual McedtClaimError McedtClaimError { get; set; }
        public virtual ICollection<McedtErrorCodeItem> McedtErrorCodeItems { get; set; }
        public virtual ICollection<McedtBillableItem> McedtBillableItems { get; set; }

        /// <summary>
        /// GetErrors
        /// </summary>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public List<CodeInfo> GetErrors(UniversalCPR dbContext)
        {
            var codes = new List<CodeInfo>();

            // Handled the same way as the claim-level GetErrors: fields are read in order from
            // ErrorCode1 to ErrorCode5, and empty ones are skipped.
            var errorCodes = new[] { ErrorCode1, ErrorCode2, ErrorCode3, ErrorCode4, ErrorCode5 };
            foreach (var errorCode in errorCodes)
            {
                Veldenia.Models.McedtClaimError.AddClaimErrorCode(codes, errorCode, dbContext);
            }

            return codes;
        }//GetErrors

        /// <summary>
        /// GetExplanCodes
        /// </summary>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public List<CodeInfo> GetExplanCodes(UniversalCPR dbContext)
        {
            var codes = new List<CodeInfo>();
            // Walks only the items currently held in McedtErrorCodeItems, and each item is
            // resolved with its own database lookup.
            foreach (var error in McedtErrorCodeItems)
            {
                var code = error.GetExplanCodeInfo(dbContext);
                // GetExplanCodeInfo returns null for an item with an empty ExplanCode, so such
                // items are left out rather than added as blanks.
                if (code != null)
                    codes.Add(code);
            }//foreach

            return codes;
        }//GetExplanCodes
    }//class McedtClaimErrorItem
}
