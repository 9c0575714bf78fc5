/*
 * Holds one explanation code attached to a claim error line, along with a stored description, and
 * resolves the code to a CodeInfo on request.
 */
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class McedtErrorCodeItem 
    {
        public int Id { get; set; }
        public int ClaimErrorItemId { get; set; }
        public string ExplanCode { get; set; }
        public string ExplanDescription { get; set; }

        public virtual McedtClaimErrorItem McedtClaimErrorItem { get; set; }

        /// <summary>
        /// GetExplanCodeInfo
        /// </summary>
        /// <param name="dbContext"></param> driving dbContext
        /// <returns></returns>
        public CodeInfo GetExplanCodeInfo(UniversalCPR dbContext)
        {
            //Pull the latest description from OhipErrorCodes table
            if (!string.IsNullOrEmpty(ExplanCode))
            {
                // Uses the default "Unknown" fallback, so a code missing from the lookup table
                // gets "Unknown" rather than the ExplanDescription stored on this row.
                return McedtClaimError.GetCodeInfo(ExplanCode, dbContext);
            }

            // Returning null here lets GetExplanCodes skip the item.
            return null;
        }//GetExplanCodeInfo
    }
}
