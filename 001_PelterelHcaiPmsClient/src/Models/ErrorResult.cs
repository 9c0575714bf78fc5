/*
 * Collects the error details of an HCAI call in four parts: an error type, an exception
 * description, a complete description and a list of messages. HasErrors, the two error checks and
 * ToString all read those same four fields, so text placed in any of them counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class ErrorResult
    {
        public string ExceptionDescription { get; set; } = "";
        public string Error_HCAI_ErrorType { get; set; } = "";
        public IList<string> Error_ErrorList { get; set; } = new List<string>();
        public string Error_CompleteErrorDesc { get; set; } = "";

        /// <summary>
        /// True if any of the three strings is non-empty, or the list is non-null and has at least
        /// one entry; &amp;&amp; binds tighter than ||.
        /// </summary>
        public bool HasErrors => !string.IsNullOrEmpty(ExceptionDescription)
                                 || !string.IsNullOrEmpty(Error_HCAI_ErrorType)
                                 || !string.IsNullOrEmpty(Error_CompleteErrorDesc)
                                 || Error_ErrorList != null && Error_ErrorList.Any();

        /// <summary>
        /// Both checks search the formatted ToString text, so the marker is found in whichever
        /// field holds it.
        /// </summary>
        public bool IsHcaiLoginError => ToString().Contains("108:?:");
        public bool IsHcaiAuthorizationError => ToString().Contains("109:?:");


        /// <summary>
        /// Parts are joined in a fixed order, and only a part after an earlier one gets its label;
        /// for example, ExceptionDescription "boom\r\n" alone gives "boom", while ErrorType "X" as
        /// well gives "ErrorType='X', ExceptionDescription=boom".
        /// </summary>
        public override string ToString()
        {
            var message = String.Empty;

            if (!String.IsNullOrEmpty(Error_HCAI_ErrorType))
            {
                message = $"ErrorType='{Error_HCAI_ErrorType}'";
            }

            if (!String.IsNullOrEmpty(ExceptionDescription))
            {
                message += (!String.IsNullOrEmpty(message) ? ", ExceptionDescription=" : String.Empty) +
                           ExceptionDescription.TrimEnd('\n', '\r').Trim();
            }

            if (!String.IsNullOrEmpty(Error_CompleteErrorDesc))
            {
                message += (!String.IsNullOrEmpty(message) ? ", CompleteErrorDesc=" : String.Empty) +
                           Error_CompleteErrorDesc.TrimEnd('\n', '\r').Trim();
            }

            if (Error_ErrorList != null && Error_ErrorList.Any())
            {
                // A list of "a" and "b" adds a new line when text comes before it, then
                // "ErrorList:, a, b".
                message += $"{(String.IsNullOrEmpty(message) ? String.Empty : Environment.NewLine)}ErrorList:";
                foreach (var item in Error_ErrorList)
                {
                    message += ", " + item.TrimEnd('\n', '\r').Trim();
                }
            }

            return message;
        }
    }
}
