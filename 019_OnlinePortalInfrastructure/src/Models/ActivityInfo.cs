/*
 * Data contracts describing a bookable activity in full (ActivityInfo), in reduced form
 * (ActivityLite), and its tags, for serialization. Durations and intervals travel as whole minutes
 * in long fields. The ts properties are not serialized; they convert those minutes to and from
 * TimeSpan through the UnixConvert minute helpers.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using UniversalInfrastructure;

namespace OnlinePortalInfrastructure.Models
{
	/// <summary>
	/// Activity for output
	/// </summary>
	[Serializable]
	[DataContract]
	public class ActivityInfo
	{
		[DataMember]
		public int ActivityId { get; set; }

		[DataMember]
		public string ActivityName { get; set; }
        
		[DataMember]
		public string ActivityDescription { get; set; }
        
		[DataMember]
		public string OnlineDisplayName { get; set; }

		/// <summary>
		/// Whole minutes; read and write it through tsActivityDuration to get a TimeSpan view.
		/// </summary>
		[DataMember]
		public long ActivityDuration { get; set; }

		/// <summary>
		/// Not a DataMember, so only the minute value is serialized; setting 90 seconds stores 1,
		/// because the cast drops fractional minutes.
		/// </summary>
		public System.TimeSpan tsActivityDuration
		{
			get { return ActivityDuration.FromMinute2TimeSpan();  }
			set { ActivityDuration = value.ToMinuteTimeSpan(); }
		}

		[DataMember]
		public double PrivateFee { get; set; }

		[DataMember]
		public bool HideDuration { get; set; }

		[DataMember]
		public string ActivityType { get; set; }

		/// <summary>
		/// Also whole minutes, exposed as a TimeSpan by tsTimeInterval.
		/// </summary>
		[DataMember]
		public long TimeInterval { get; set; }

		public System.TimeSpan tsTimeInterval
		{
			get { return TimeInterval.FromMinute2TimeSpan(); }
			set { TimeInterval = value.ToMinuteTimeSpan(); }
		}

		[DataMember]
		public ActivityTag[] ActivityTags { get; set; }

        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public bool HideFee { get; set; }
    
		/// <summary>
		/// Tags print ordered by OrderNumber, then by Name; a null or empty ActivityTags array
		/// gives empty brackets.
		/// </summary>
		public override string ToString()
		{
			return $"(ActivityLite: ActivityId={ActivityId}, ActivityName='{ActivityName}', ActivityDuration={ActivityDuration}," +
				$" PrivateFee={PrivateFee}," +
				$" ActivityTags=[{(ActivityTags == null || !ActivityTags.Any() ? "" : string.Join(",", ActivityTags.OrderBy(t => t.OrderNumber).ThenBy(t => t.Name).Select(t => t.ToString())))}])";
		}
	}

	[Serializable]
	[DataContract]
	public class ActivityLite
	{
		[DataMember]
		public int ActivityId { get; set; }

		[DataMember]
		public string ActivityName { get; set; }

		[DataMember]
		public long ActivityDuration { get; set; }

		/// <summary>
		/// Same minute conversion as ActivityInfo, so any fraction of a minute is dropped on set.
		/// </summary>
		public System.TimeSpan tsActivityDuration
		{
			get { return ActivityDuration.FromMinute2TimeSpan(); }
			set { ActivityDuration = value.ToMinuteTimeSpan(); }
		}

		[DataMember]
		public double PrivateFee { get; set; }

		[DataMember]
		public bool HideDuration { get; set; }

		[DataMember]
		public string ActivityType { get; set; }

		[DataMember]
		public long TimeInterval { get; set; }

		public override string ToString()
		{
			return $"(ActivityLite: ActivityId={ActivityId}, ActivityName='{ActivityName}', ActivityDuration={ActivityDuration},"
				+ $" PrivateFee={PrivateFee})";
		}
	}

	[Serializable]
	[DataContract]
	public class ActivityTag
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Primary sort key when ActivityInfo.ToString lists tags, with Name breaking ties.
		/// </summary>
		[DataMember]
		public int OrderNumber { get; set; }

		public override string ToString()
		{
			return $"Id={Id}, Name='{Name}', OrderNumber={OrderNumber}";
		}
	}

}
