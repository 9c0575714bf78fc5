/*
 * Generic envelope for a service result, with a response code defaulting to 200 and empty Message
 * and DisplayError strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    public class ResultWrapper<T>
    {
        public T Result { get; set; }
        public int ResponseCode { get; set; } = 200;
        public string Message { get; set; } = string.Empty;
        public string DisplayError { get; set; } = string.Empty;

        public override string ToString()
        {
            // Arrays of reference types are joined with ", ". A value-type array such as int[] is
            // not an IEnumerable<object>, so it prints empty. Other results use their own
            // ToString.
            string resultStr = (Result != null && Result.GetType().IsArray) ? (Result as IEnumerable<object>)?.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + string.Format("{0}", elem)) : Result?.ToString();
            return string.Format("ResponseCode={0}, Message='{1}', DisplayError='{2}', Result={3}",
            ResponseCode, Message, DisplayError, resultStr);
        }
    }
}
