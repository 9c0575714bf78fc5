/*
 * A span of time held as Int64 Start and End plus the string copies startDate and endDate. Its
 * DateTime views keep the numbers and strings in step when they are set. Subclasses add providers
 * or availability to it.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class TimeSlot
    {
        [DataMember]
        public Int64 Start {get;set;}
            
        [DataMember]
        public Int64 End {get;set;}

        [DataMember]
        public String startDate { get; set; }

        [DataMember]
        public String endDate { get; set; }
        
        /// <summary>
        /// Leaves Start and End at 0 and both date strings null.
        /// </summary>
        public TimeSlot()
        {
        }

        /// <summary>
        /// Goes through the dtStart and dtEnd setters, so both strings are filled.
        /// </summary>
        public TimeSlot(DateTime start, DateTime end)
        {
            dtStart = start;
            dtEnd = end;
        }
        public bool Intersects(TimeSlot other)
        {
            // Sharing a start or an end counts as an intersection at once.
            if (Start != other.Start && End != other.End)
            {
                // Otherwise the slots overlap if this one starts strictly inside the other, or
                // starts earlier and ends after the other starts. So [10,20] and [15,30]
                // intersect, while [20,30] and [10,20] only touch and do not.
                if ((Start > other.Start && Start < other.End) ||
                        (Start < other.Start && End > other.Start))
                    return true;
                return false;
            }
            return true;
        }
        public bool Equels(TimeSlot other)
        {
            if (Start == other.Start && End == other.End)
                return true;
            return false;
        }

        public DateTime dtStart
        {
            get
            {
                return UnixConvert.FromUnixDateTime(Start);
            }
            set
            {
                Start = UnixConvert.ToUnixDateTime(value);
                // Stores the sortable "s" form; setting Start directly leaves startDate unchanged.
                startDate = value.ToString("s");
            }
        }

        public DateTime dtEnd
        {
            get
            {
                return UnixConvert.FromUnixDateTime(End);
            }
            set
            {
                End = UnixConvert.ToUnixDateTime(value);
                endDate = value.ToString("s");
            }
        }

        public override string ToString()
        {
            return string.Format("(TimeSlot: Start={0}, End={1}, dtStart={2}, dtEnd={3})", Start, End, dtStart, dtEnd);
        }
    }
}
