/*
 * Holds timing marks for one test request, keyed by TestId, from start to response, and prints
 * them one line per mark.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class TestingTimes
    {
        [DataMember]
        public String TestId {get;set;}
            
        /// <summary>
        /// ToString reads each time as a Windows file time, in 100-nanosecond ticks counted in UTC.
        /// </summary>
        [DataMember]
        public Int64 StartTime {get;set;}
            
        [DataMember]
        public Int64 RequestTime {get;set;}
            
        [DataMember]
        public Int64 ForwardTime {get;set;}
            
        [DataMember]
        public Int64 WorkingTime {get;set;}
            
        [DataMember]
        public Int64 BackwardTime {get;set;}
            
        [DataMember]
        public Int64 ResponseTime {get;set;}

        public override String ToString()
        {
            String str = "Test Id = " + TestId + Environment.NewLine;
            // Only the time of day to milliseconds is shown. A value of 0 prints 00:00:00.000, and
            // a negative value makes FromFileTimeUtc throw.
            str = str + $"Start Time = {DateTime.FromFileTimeUtc(StartTime):HH:mm:ss.fff}{Environment.NewLine}";
            str = str + $"Request Time = {DateTime.FromFileTimeUtc(RequestTime):HH:mm:ss.fff}{Environment.NewLine}";
            str = str + $"Forward Time = {DateTime.FromFileTimeUtc(ForwardTime):HH:mm:ss.fff}{Environment.NewLine}";
            str = str + $"Working Time = {DateTime.FromFileTimeUtc(WorkingTime):HH:mm:ss.fff}{Environment.NewLine}";
            str = str + $"Backward Time = {DateTime.FromFileTimeUtc(BackwardTime):HH:mm:ss.fff}{Environment.NewLine}";
            // The last line has no trailing newline.
            str = str + $"Response Time = {DateTime.FromFileTimeUtc(ResponseTime):HH:mm:ss.fff}";
            return str;
        }

    }


}
