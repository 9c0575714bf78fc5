/*
 * Serializable calendar event joining the calendar, the client and the activity booked. Start and
 * End hold milliseconds since the Unix epoch. The dtStart and dtEnd setters also write the
 * startDate and endDate strings, so use those setters rather than the raw fields to keep both
 * forms consistent.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
	/// <summary>
	/// The calendar event
	/// </summary>
	[Serializable]
	[DataContract]
	public class Event
	{
		[DataMember]
		public int EventId { get; set; }

		[DataMember]
		public int CalendarId { get; set; }

		/// <summary>
		/// Calendar name
		/// </summary>
		[DataMember]
		public string CalendarName { get; set; }
		
		/// <summary>
		/// Calendar color
		/// </summary>
		[DataMember]
		public string Color { get; set; }

		[DataMember]
		public int Status { get; set; }

		[DataMember]
		public string Description { get; set; }

		/// <summary>
		/// Zero reads back through dtStart as DateTime.MinValue rather than as the epoch.
		/// </summary>
		[DataMember]
		public long Start { get; set; }

		[DataMember]
		public long End { get; set; }

		public DateTime dtStart
		{
			// Returns the instant converted to the host's local time.
			get { return Start.FromUnixDateTime(); }
			set
			{
				Start = value.ToUnixDateTime();
				// The "s" pattern writes yyyy-MM-ddTHH:mm:ss from the value as given, with no
				// offset, so the value's kind matters here, while Start is always based on UTC.
				startDate = value.ToString("s");
			}
		}

		public DateTime dtEnd
		{
			get { return End.FromUnixDateTime(); }
			set
			{
				End = value.ToUnixDateTime();
				endDate = value.ToString("s");
			}
		}

		[DataMember]
		public string EndTimeZone { get; set; }

		[DataMember]
		public string Scale { get; set; } = "GREGORIAN";

		[DataMember]
		public string StartTimeZone { get; set; }

		[DataMember]
		public string Location { get; set; }

		[DataMember]
		public string Title { get; set; }
        
		[DataMember]
		public int ClientId { get; set; }

		/// <summary>
		/// Patient FirstName
		/// </summary>
		[DataMember]
		public string FirstName { get; set; }

		/// <summary>
		/// Patient LastName
		/// </summary>
		[DataMember]
		public string LastName { get; set; }

		[DataMember]
		public int ActivityId { get; set; }

		/// <summary>
		/// Activity name
		/// </summary>
		[DataMember]
		public string ActivityName { get; set; }

		[DataMember]
		public double ActivityFee { get; set; }

		[DataMember]
		public bool HideDuration { get; set; }
    
		[DataMember]
		public string CaseId { get; set; }

		/// <summary>
		/// Assigning Start directly leaves this string unchanged.
		/// </summary>
		[DataMember]
		public string startDate { get; set; }
		[DataMember]
		public string endDate { get; set; }

		[DataMember]
		public string Ip { get; set; }

        [DataMember]
        public bool HideFee { get; set; }

		public override string ToString()
		{
			// Omits names, fees and descriptions, and prints the raw millisecond Start and End
			// alongside the text dates.
			return
				$"(Event: Ip={Ip}, EventId={EventId}, CalendarId={CalendarId}, " +
				$" Status={Status}, Start={Start}, End={End}, ClientId={ClientId}, ActivityId={ActivityId}," +
                $" startDate=" + startDate + ", endDate=" + endDate + ")";
		}
	}
}
