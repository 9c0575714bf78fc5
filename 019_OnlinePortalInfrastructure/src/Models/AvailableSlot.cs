using System;
using System.Linq;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
	/// <summary>
	/// Available timeslots by provider
	/// </summary>
	[Serializable]
	[DataContract]
	public class AvailableSlot : TimeSlot
	{
		[DataMember]
		public ProviderInfoWithActivities[] CalendarsWithActivities { get; set; }

		public override string ToString()
		{
			// Throws if CalendarsWithActivities is null; an empty array prints nothing after the
			// label.
			var calendarsWithActivities = CalendarsWithActivities.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + $"{elem}");
			return $"(AvailableSlot: {base.ToString()}, CalendarsWithActivities: {calendarsWithActivities})";
		}
	}

	/// <summary>
	/// Available timeslots by provider
	/// </summary>
	[Serializable]
	[DataContract]
	public class AvailableSlotByProvider
	{
		[DataMember]
		public ProviderInfoWithActivities Calendar { get; set; }

		/// <summary>
		/// List of available timeslots, can be muti-timeslot on the provider
		/// </summary>
		[DataMember]
		public TimeSlot[] TimeSlots { get; set; }

		public override string ToString()
		{
			// Throws if TimeSlots is null.
			var timeSlots = TimeSlots.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + $"{elem}");
			return $"(AvailableSlotByProvider: Calendar={Calendar}, TimeSlots: {timeSlots})";
		}
	}

	/// <summary>
	/// Available timeslots by provider and activity
	/// </summary>
	[Serializable]
	[DataContract]
	public class AvailableSlotByProviderActivity
	{
		[DataMember]
		public ProviderInfo Calendar { get; set; }
		[DataMember]
		public ActivityInfo Activity { get; set; }

		/// <summary>
		/// List of available timeslots, can be muti-timeslot on the provider
		/// </summary>
		[DataMember]
		public TimeSlot[] TimeSlots { get; set; }

		public override string ToString()
		{
			var timeSlots = TimeSlots.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + $"{elem}");
			return $"(AvailableSlotByProviderActivity: {Calendar}, {Activity}, TimeSlots: {timeSlots})";
		}
	}

	/// <summary>
	/// Available timeslots by provider
	/// </summary>
	[Serializable]
	[DataContract]
	public class AvailableSlotByProviderActivityRecurring
	{
		[DataMember]
		public ProviderInfo Calendar { get; set; }
		[DataMember]
		public ActivityInfo Activity { get; set; }

		/// <summary>
		/// List of available timeslots, can be muti-timeslot on the provider
		/// </summary>
		[DataMember]
		public DayTimeSlot[] TimeSlots { get; set; }

		public override string ToString()
		{
			var timeSlots = TimeSlots.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + $"{elem}");
			return $"(AvailableSlotByProviderActivityRecurring: {Calendar}, {Activity}, TimeSlots: {timeSlots})";
		}
	}

	/// <summary>
	/// Available timeslots by activity
	/// </summary>
	[Serializable]
	[DataContract]
	public class AvailableSlotsByActivity
	{
		[DataMember]
		public ActivityInfo Activity { get; set; }

		/// <summary>
		/// Sorted timeslots array
		/// </summary>
		[DataMember]
		public TimeSlot4ActivityWithProviders[] TimeSlots { get; set; }

		[DataMember]
		public string TimeZone { get; set; } = Constants.CurrTimeZone;

		public override string ToString()
		{
			var timeSlots = TimeSlots.Aggregate("", (current, elem) => current + (current == "" ? "" : ", ") + $"{elem}");
			return $"(AvailableSlotsByActivity: {Activity}, TimeSlots: {timeSlots})";
		}
	}
}
