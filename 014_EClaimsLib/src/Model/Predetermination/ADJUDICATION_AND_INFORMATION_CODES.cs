/*
 * Holds adjudication reason and information codes. Each ADJUDICATION_AND_INFORMATION_CODES object
 * carries one ADJUDICATION_RESULT_REASON and one ADJUDICATION_RESULTS_INFORMATION, both created up
 * front. Each of those keeps its own list of REQUIRED_ACTION entries.
 */
using System.Collections.Generic;

namespace EClaimsLib.Model.Predetermination
{
    public class ADJUDICATION_AND_INFORMATION_CODES
    {
        public ADJUDICATION_RESULT_REASON ADJUDICATION_RESULT_REASON { get; private set; } = new ADJUDICATION_RESULT_REASON();

        public ADJUDICATION_RESULTS_INFORMATION ADJUDICATION_RESULTS_INFORMATION { get; private set; } = new ADJUDICATION_RESULTS_INFORMATION();
    }

    public class ADJUDICATION_RESULTS_INFORMATION
    {
        public string ADJUDICATION_INFORMATION_CODE_CD { get; set; }

        public string ADJUDICATION_INFORMATION_CODE_CD_SYS { get; set; }

        public string ADJUDICATION_INFORMATION_CODE_ORIG { get; set; }

        public string ADJUDICATION_INFORMATION_CONTENT { get; set; }

        public string ADJUDICATION_INFORMATION_DETAILS_CONTENT { get; set; }

        /// <summary>
        /// Starts empty and cannot be reassigned from outside, so callers add entries to it. With
        /// no entries it stays an empty list, not null.
        /// </summary>
        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();
    }

    public class ADJUDICATION_RESULT_REASON
    {
        public string ADJUDICATION_REASON_CD { get; set; }

        public string ADJUDICATION_REASON_CD_SYS { get; set; }

        public string ADJUDICATION_REASON_ORIG { get; set; }

        public string ADJUDICATION_REASON_DETAILS_CONTENT { get; set; }

        /// <summary>
        /// This is a separate list from the one in ADJUDICATION_RESULTS_INFORMATION, so entries
        /// added here do not appear there.
        /// </summary>
        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();
    }
}
