/*
 * Flat, serializable record of one error or warning on an e-claim, held in
 * AbstractEClaimCommand.ErrorsOrWarnings.
 */
using System;

namespace UniversalInfrastructure.Communication.EClaimsProcess
{
    [Serializable]
    public class ErrorOrWarning
    {
        /// <summary>
        /// All ten fields are plain strings, null until set, and each *_NULL_FLAVOR field sits
        /// beside the value fields it pairs with.
        /// </summary>
        public string NULL_FLAVOR { get; set; }
        public string MESSAGE_TYPE { get; set; }
        public string RESPONSE_CODE_NULL_FLAVOR { get; set; }
        public string RESPONSE_CODE_CD { get; set; }
        public string RESPONSE_CODE_CD_SYS { get; set; }
        public string RESPONSE_CODE_ORIG { get; set; }
        public string MESSAGE_DESCRIPTION_NULL_FLAVOR { get; set; }
        public string MESSAGE_DESCRIPTION_CONTENT { get; set; }
        public string REFERENCED_MESSAGE_LOCATIONS_NULL_FLAVOR { get; set; }
        public string REFERENCED_MESSAGE_LOCATIONS_CONTENT { get; set; }
    }
}
