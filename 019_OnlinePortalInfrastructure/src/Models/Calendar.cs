/*
 * Serializable calendar settings, with a subtype that also carries the calendar's activities; the
 * minimum duration is stored as whole minutes and exposed as a TimeSpan.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
	[Serializable]
	[DataContract]
	public class Calendar
	{
		[DataMember]
		public int CalendarId { get; set; }

		[DataMember]
		public string CalendarName { get; set; }

		[DataMember]
		public bool CalendarActive { get; set; }

		[DataMember]
		public bool TimeUtilization { get; set; }

		[DataMember]
		public string Location { get; set; } = "Canada";

		[DataMember]
		public string Scale { get; set; } = "GREGORIAN";

		/// <summary>
		/// Defaults to the host's time zone id, which Constants captures once.
		/// </summary>
		[DataMember]
		public string TimeZone { get; set; } = Constants.CurrTimeZone;

		[DataMember]
		public bool enabledBooking { get; set; } = true;

		[DataMember]
		public long minDuration { get; set; }

		/// <summary>
		/// Not serialized; the setter truncates to whole minutes, so 2.5 minutes becomes 2.
		/// </summary>
		public TimeSpan MinDuration
		{
			get { return minDuration.FromMinute2TimeSpan(); }
			set { minDuration = value.ToMinuteTimeSpan(); }
		}

		public override string ToString()
		{
			return $"(Calendar: CalendarId={CalendarId}, CalendarName='{CalendarName}', TimeUtilization={TimeUtilization})";
		}
	}

	/// <summary>
	/// Calendar entity with Activities
	/// </summary>
	[Serializable]
	[DataContract]
	public class CalendarWithActivities : Calendar
	{
		[DataMember]
		public ActivityInfo[] Activities { get; set; }

		public override string ToString()
		{
			// Joins each activity's ToString with ", " and puts no separator before the first, so
			// two activities give "a, b".
			var activities = Activities.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + $"{elem}");
			return $"(CalendarWithActivities: {base.ToString()}, {activities})";
		}
	}

}
