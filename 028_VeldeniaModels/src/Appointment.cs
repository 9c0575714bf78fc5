/*
 * Serializable appointment data. The StartDate, StartTime and Duration strings are computed from
 * the nullable AppDate, AppStartTime and AppEndTime each time they are read. Their setters discard
 * the value, so deserializing those strings changes nothing. Reading them needs the underlying
 * times to have values, because Nullable.Value throws InvalidOperationException when they are
 * null.
 */
using System;
using System.Runtime.Serialization;
using UniversalCommunications;

namespace Veldenia.Models
{
	[Serializable]
	[DataContract]
	public class Appointment
	{
		[DataMember]
		public double BookId { get; set; }
		[DataMember]
		public DateTime? AppDate { get; set; }
		[DataMember]
		public string StartDate
		{
			get { return AppDate.Value.ToString("MMM dd, yyyy"); }
			set { }
		}
		[DataMember]
		public int? Status { get; set; }
		[DataMember]
		public string Treatment { get; set; }
		[DataMember]
		public string ActivityId { get; set; }
		[DataMember]
		public DateTime? AppStartTime  { get; set; }

		[DataMember]
		public string StartTime
		{
			get { return AppStartTime.Value.ToString("hh:mm tt"); }
			set { }
		}

		[DataMember]
		public DateTime? AppEndTime { get; set; }
		[DataMember]
		public string Duration
		{
			get {
				// Splits the end-minus-start minutes into hours and remainder. For example, 90
				// gives "1 hr 30 min", 120 gives "2 hr" and 45 gives "45 min". Fractional minutes
				// carry through, so 90.5 gives "1 hr 30.5 min".
				TimeSpan ts = AppEndTime.Value.Subtract(AppStartTime.Value);
				if (ts.TotalMinutes >= 60)
				{
					double hr = Math.Floor(ts.TotalMinutes / 60);
					double min = ts.TotalMinutes % 60;
					if (min > 0)
					{
						return string.Format("{0} hr {1} min", hr, min);
					}
					return string.Format("{0} hr", hr);
				}
				return string.Format("{0} min", ts.TotalMinutes); 
			}
			set { }
		}
		[DataMember]
		public string ResourceId { get; set; }
		[DataMember]
		public string ProviderName { get; set; }
		[DataMember]
		public double? ClientId { get; set; }
		[DataMember]
		public string PationtName { get; set; }
		[DataMember]
		public string ActionBy { get; set; }
	}
}
