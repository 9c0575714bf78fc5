/*
 * Builds booking-availability answers and maps Schedule_Book, Activity and Resource rows into
 * Event, ActivityInfo and Calendar objects. The two week methods find the first free start and
 * then ask for slots over the seven days from it. When nothing is free they return an empty slot
 * list instead of an error, while a missing calendar or activity becomes a 404 ResultWrapper. The
 * recurring method expands a start time and a weekday list into concrete occurrence slots before
 * checking them. The helper methods below supply the shared projections and event queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Entity;
using System.Globalization;
using OnlinePortalInfrastructure.Models;
using Calendar = OnlinePortalInfrastructure.Models.Calendar;
using Veldenia.Models;

namespace OnlinePortalInfrastructure
{
    public partial class QueryMethods
	{
		/// <summary>
		/// Прочитать доступные для записи слоты на старте через неделю
		/// activityId
		/// </summary>
		public ResultWrapper<AvailableSlotsByActivity> GetAvailableWeekProviderSlotsByActivity(int activityId)
		{
			DateTime? dtStart = null;
			long unixStart;
			long unixEnd;
			using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
			{
				var activity = dbContext.Activities.FirstOrDefault(a => a.Id == activityId);
				if (activity == null)
				{
					return new ResultWrapper<AvailableSlotsByActivity>()
						{Message = $"Activity with Id={activityId} is not found.", ResponseCode = 404};
				}
				
				dtStart = FindStartAvailableWeekProviderSlotsByActivity(dbContext, activityId, false);
				// No free start gives the activity details with an empty slot list and no error
				// code, not a 404.
				if (!dtStart.HasValue)
				{
					var businessCenter = dbContext.Business_Center.First();
					TimeSpan timeInterval = businessCenter.MinTimeInterval;
					AvailableSlotsByActivity availableSlots = new AvailableSlotsByActivity()
					{
						Activity = ParseActivityInfo(activity, timeInterval),
						TimeSlots = new TimeSlot4ActivityWithProviders[] { }
					};
					return new ResultWrapper<AvailableSlotsByActivity>()
					{
						Result = availableSlots
					};
				}
			}
			// The window is the seven days from the first free start, converted after the context
			// is disposed.
			unixStart = UnixConvert.ToUnixDateTime(dtStart.Value);
			unixEnd = UnixConvert.ToUnixDateTime(dtStart.Value.AddDays(7));
			return GetAvailableProviderSlotsByActivity(unixStart, unixEnd, activityId);
		}

		/// <summary>
		/// Прочитать доступные для записи слоты на старте через неделю для назначения с определенным календарем
		/// calendarId
		/// activityId
		/// </summary>
		public ResultWrapper<AvailableSlotByProviderActivity> GetAvailableWeekProviderSlotsByProviderActivity(int calendarId, int activityId)
		{
			DateTime? dtStart = null;
			long unixStart;
			long unixEnd;
			long activityDuration = 0;
			using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
			{
				var businessCenter = dbContext.Business_Center.First();
				TimeSpan timeInterval = businessCenter.MinTimeInterval;
				var calendar = Calendar(dbContext, calendarId, timeInterval);
				if (calendar == null)
				{
					return new ResultWrapper<AvailableSlotByProviderActivity>()
						{Message = $"Calendar with Id={calendarId} is not found.", ResponseCode = 404};
				}
				var activity = dbContext.Activities.FirstOrDefault(a => a.Id == activityId);
				if (activity == null)
				{
					return new ResultWrapper<AvailableSlotByProviderActivity>()
						{Message = $"Activity with Id={activityId} is not found.", ResponseCode = 404};
				}

				// Passing false runs the search as a client booking, so the resource's
				// online-booking notice and OB limit apply.
				dtStart = FindStartAvailableWeekProviderSlotsByProviderActivity(dbContext, calendarId, activityId, false);
				if (!dtStart.HasValue)
				{
					AvailableSlotByProviderActivity availableSlots = new AvailableSlotByProviderActivity()
					{
						Activity = ParseActivityInfo(activity, timeInterval),
						Calendar = new ProviderInfo()
						{
							CalendarId = calendarId,
							CalendarName = calendar.CalendarName,
							MinDuration = timeInterval
						},
						TimeSlots = new TimeSlot[] { }
					};
					return new ResultWrapper<AvailableSlotByProviderActivity>()
					{
						Result = availableSlots
					};
				}
				// This minute count is passed on; the common method falls back to
				// activity.Duration only when it is zero or less.
				activityDuration = UnixConvert.ToMinuteTimeSpan(activity.Duration);
			}
			unixStart = UnixConvert.ToUnixDateTime(dtStart.Value);
			unixEnd = UnixConvert.ToUnixDateTime(dtStart.Value.AddDays(7));
			return GetAvailableProviderSlotsByProviderActivityCmn(unixStart, unixEnd, calendarId, activityId, activityDuration, false);
		}
		/// <summary>
		/// Прочитать доступные для записи слоты для повторяемых событий
		/// lStartTime - unix timestamp начала события
		/// lDuration - длина события
		/// </summary>
		public ResultWrapper<AvailableSlotByProviderActivityRecurring> GetAvailableProviderSlotsByProviderActivityRecurring(long lStartTime, 
			int activityId, int calendarId, int patientId, long lDuration, EventRecurringParameter parameters)
		{
			using (UniversalCPR dbContext = UniversalCPR.Open(_serverName, _dbName))
			{
				var businessCenter = dbContext.Business_Center.First();
				TimeSpan timeInterval = businessCenter.MinTimeInterval;
				var calendar = Calendar(dbContext, calendarId, timeInterval);
				if (calendar == null)
				{
					return new ResultWrapper<AvailableSlotByProviderActivityRecurring>()
					{ Message = $"Calendar with Id={calendarId} is not found.", ResponseCode = 404 };
				}
				var activity = dbContext.Activities.FirstOrDefault(a => a.Id == activityId);
				if (activity == null)
				{
					return new ResultWrapper<AvailableSlotByProviderActivityRecurring>()
					{ Message = $"Activity with Id={activityId} is not found.", ResponseCode = 404 };
				}
				DateTime dtStartEvent = UnixConvert.FromUnixDateTime(lStartTime);
				TimeSpan duration = UnixConvert.FromMinute2TimeSpan(lDuration);

				// RepeatOn values are cast directly to DayOfWeek, so 0 is Sunday.
				DayOfWeek[] repeatOn = parameters.RepeatOn.Select(d => (DayOfWeek)d).ToArray();
				// startWeekBase is the Sunday of the start's week at the start's time of day, so
				// each occurrence begins at the same clock time.
				DateTime startWeekBase = dtStartEvent.AddDays(-(int)(dtStartEvent.DayOfWeek));
				// If any repeat day falls on or after the start's weekday, this week's dates are
				// used; otherwise next week's are. For a Wednesday 10:00 start with Monday,
				// Wednesday and Friday, this week is used, and Monday is later skipped for being
				// before the start.
				var dtArr = repeatOn.Any(d => d >= dtStartEvent.DayOfWeek) ? repeatOn.Select(d => startWeekBase.AddDays((int)d)).ToArray() :
					repeatOn.Select(d => startWeekBase.AddDays(7 + (int)d)).ToArray();

				List<DayTimeSlot> dtList = new List<DayTimeSlot>();
				// In "weeks" mode NumberOccurrences counts weeks. Each pass adds every date not
				// before the start, then shifts all dates by RepeatFrequency weeks. The example
				// above over two weeks gives Wednesday, Friday, Monday, Wednesday, Friday.
				if (parameters.TypeOccurrences == "weeks")
				{
					for (int i = 0; i < parameters.NumberOccurrences; i++)
					{
						var dtArrCur = dtArr.ToArray();
						foreach (var dt in dtArrCur)
						{
							if(dt >= dtStartEvent)
								dtList.Add(
									new DayTimeSlot()
									{
										dtStart = dt,
										dtEnd = dt.Add(duration)
									}
								);
						}
						dtArr = dtArrCur.Select(d => d.AddDays(7 * parameters.RepeatFrequency)).ToArray();
					}
				}
				else
				{
					// Any other TypeOccurrences counts single occurrences and stops at exactly
					// NumberOccurrences, even partway through a week.
					for (int i = 0; i < parameters.NumberOccurrences;)
					{
						var dtArrCur = dtArr.ToArray();
						int added = 0;
						foreach (var dt in dtArrCur)
						{
							if (dt >= dtStartEvent)
							{
								dtList.Add(
									new DayTimeSlot()
									{
										dtStart = dt,
										dtEnd = dt.Add(duration)
									}
								);
								i++;
								added++;
								if(i == parameters.NumberOccurrences)
									break;
							}
						}
						// A pass that adds nothing, as with an empty RepeatOn, ends the loop;
						// without this the counter would never grow.
						if (added == 0)
							break;
						dtArr = dtArrCur.Select(d => d.AddDays(7 * parameters.RepeatFrequency)).ToArray();
					}
				}
				AvailableSlotByProviderActivityRecurring availableSlots = new AvailableSlotByProviderActivityRecurring()
				{
					Activity = ParseActivityInfo(activity, timeInterval),
					Calendar = new ProviderInfo()
					{
						CalendarId = calendarId,
						CalendarName = calendar.CalendarName,
						MinDuration = timeInterval
					},
					TimeSlots = AvailableProviderSlotsRecurring(dbContext, dtList.ToArray(), duration, calendarId, patientId, true)
				};
				return new ResultWrapper<AvailableSlotByProviderActivityRecurring>()
				{
					Result = availableSlots
				};
			}
		}

		#region Private functional

		/// <summary>
		/// Returns null for a booking missing its date, start or end time. Start and end are the
		/// booking date plus each time's time of day, labelled with the local zone.
		/// </summary>
		private static Event FillEvent(Schedule_Book sb, TimeSpan timeInterval)
		{
            if (sb?.app_date == null || sb.app_start_time == null || sb.app_end_time == null)
				return null;
			try
			{
				string suffix = sb.Client != null ? $"_{sb.Client.client_id}" : string.Empty;
				// A CaseID ending in "_" plus the client id loses that suffix, so "A17_42" for
				// client 42 becomes "A17". Other values pass through unchanged.
				string caseId = sb.CaseID != null && !string.IsNullOrEmpty(suffix) && sb.CaseID.EndsWith(suffix) ? 
					sb.CaseID.Substring(0, sb.CaseID.Length - suffix.Length) : sb.CaseID;
				// ActivityName prefers OnlineDisplayName over activity_name. ActivityFee is the
				// first positive value of privateFee, mvaFee and ehcFee, or 0.
				Event result = new Event()
				{
					CalendarId = sb.Resource?.Id ?? 0,
					CalendarName = sb.Resource?.resource_name ?? string.Empty,
					Location = "Canada",
					Scale = "GREGORIAN",
					EventId = sb.book_id,
					Color = !string.IsNullOrEmpty(sb.app_color) ? UnixConvert.ToHexColor(sb.app_color) : "",
					Status = sb.status ?? 0,
					Description = sb.app_note,
					Title = sb.activity_id,
					dtStart = ((DateTime)sb.app_date).Add(sb.app_start_time.Value.TimeOfDay),
					dtEnd = ((DateTime)sb.app_date).Add(sb.app_end_time.Value.TimeOfDay),
					StartTimeZone = TimeZoneInfo.Local.Id,
					EndTimeZone = TimeZoneInfo.Local.Id,
					ActivityId = sb.Activity?.Id ?? 0,
					ActivityName = !string.IsNullOrEmpty(sb.Activity?.OnlineDisplayName) ? sb.Activity?.OnlineDisplayName : sb.Activity?.activity_name ?? string.Empty,
					ActivityFee = sb.Activity != null && sb.Activity.privateFee.HasValue && sb.Activity.privateFee.Value > 0 ? sb.Activity.privateFee.Value :
						(sb.Activity != null && sb.Activity.mvaFee.HasValue && sb.Activity.mvaFee.Value > 0 ? sb.Activity.mvaFee.Value :
							(sb.Activity != null && sb.Activity.ehcFee.HasValue && sb.Activity.ehcFee.Value > 0 ? sb.Activity.ehcFee.Value : 0)),
					HideDuration = sb.Activity?.HideDuration ?? false,
					HideFee = sb.Activity?.HideFee ?? false,
					ClientId = (int)(sb.client_id ?? 0),
					CaseId = caseId,
					FirstName = sb.Client?.first_name,
					LastName = sb.Client?.last_name
				};
				return result;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Duration defaults to 30 minutes when activity_duration is empty. Tags sort by
		/// TagNameOrder, with a missing order placed last through 999999, then by name.
		/// </summary>
		private static ActivityInfo ParseActivityInfo(Activity activity, TimeSpan timeInterval) =>
			new ActivityInfo()
			{
				ActivityId = activity.Id,
				ActivityName = activity.activity_id,
				ActivityDescription = activity.activity_name,
				OnlineDisplayName = activity.OnlineDisplayName ?? string.Empty,
				ActivityType = activity.activity_type ?? string.Empty,
				PrivateFee = activity.privateFee ?? 0,
				HideFee = activity.HideFee,
				tsActivityDuration = !string.IsNullOrEmpty(activity.activity_duration) ? activity.Duration : TimeSpan.FromMinutes(30),
				ActivityTags = activity.ActivityOnlineTags.Select(t => new ActivityTag { Id = t.Id, Name = t.TagName, OrderNumber = t.TagNameOrder ?? 999999 })
					 .OrderBy(t => t.OrderNumber).ThenBy(t => t.Name).ToArray(),
				HideDuration = activity.HideDuration,
				tsTimeInterval = timeInterval,
				Color = UnixConvert.ToHexColor(activity.color)
			};

		/// <summary>
		/// Keeps only active activities that are allowed online, loading the relations into memory
		/// before mapping each one.
		/// </summary>
		private static ActivityInfo[] GetProviderActivities(Resource resource, TimeSpan timeInterval) =>
			resource.Resource_Activity_Relation.Where(ra => ra.Activity != null && ra.Activity.active_activity == 1 && ra.Activity.AllowToBookOnline == 1)
				.ToList().Select(ra => ParseActivityInfo(ra.Activity, timeInterval)).ToArray();
		

		/// <summary>
		/// Lists every resource with status 1, whether or not online booking is allowed.
		/// </summary>
		private static Calendar[] AllCalendars(UniversalCPR dbContext)
		{
			var businessCenter = dbContext.Business_Center.First();
			TimeSpan timeInterval = businessCenter.MinTimeInterval;
			var cals = dbContext.Resources.Where(r => r.status == 1).Select(r  => new Calendar()
			{
				CalendarId = r.Id,
				CalendarName = r.resource_name,
				Location = "Canada",
				Scale = "GREGORIAN", 
				CalendarActive = r.status == 1, 
				enabledBooking = r.AllowToOnline == 1,
				TimeUtilization = r.TimeUtilization,
				MinDuration = timeInterval
			}).ToArray();
			return cals;
		}
		
		/// <summary>
		/// Also requires AllowToOnline and at least one active, online-bookable activity, so
		/// CalendarActive and enabledBooking are always true here.
		/// </summary>
		private static Calendar[] Calendars(UniversalCPR dbContext)
		{
			var businessCenter = dbContext.Business_Center.First();
			TimeSpan timeInterval = businessCenter.MinTimeInterval;
			var cals = dbContext.Resources.Where(r => r.status == 1 && r.AllowToOnline == 1 &&
				r.Resource_Activity_Relation.Any(ra => ra.Activity != null && ra.Activity.AllowToBookOnline == 1 && ra.Activity.active_activity == 1)).Select(r => new Calendar()
			{
				CalendarId = r.Id,
				CalendarName = r.resource_name,
				Location = "Canada",
				Scale = "GREGORIAN",
				CalendarActive = r.status == 1,
				enabledBooking = r.AllowToOnline == 1,
				TimeUtilization = r.TimeUtilization,
				MinDuration = timeInterval
			}).ToArray();
			return cals;
		}

		private static Resource GetResource(UniversalCPR dbContext, int id)
		{
			return dbContext.Resources.FirstOrDefault(r => r.Id == id);
		}

		/// <summary>
		/// A null resource gives null, which Calendar(dbContext, id, ...) passes on so callers can
		/// answer 404.
		/// </summary>
		private static Calendar Calendar(Resource resource, TimeSpan timeInterval) =>
			resource == null
				? null
				: new Calendar()
				{
					CalendarId = resource.Id,
					CalendarName = resource.resource_name,
					Location = "Canada",
					Scale = "GREGORIAN",
					CalendarActive = resource.status == 1,
					enabledBooking = resource.AllowToOnline == 1,
					TimeUtilization = resource.TimeUtilization,
					MinDuration = timeInterval
				};

		private static Calendar Calendar(UniversalCPR dbContext, int id, TimeSpan timeInterval)
		{
			Resource res = GetResource(dbContext, id);
			return Calendar(res, timeInterval);
		}

		/// <summary>
		/// Matches resource_id as a string and returns events with a client from DateEventCheck
		/// onward, earliest first.
		/// </summary>
		private static Event[] GetCalendarEvents(UniversalCPR dbContext, string resourceId)
		{
			Business_Center bc = dbContext.Business_Center.First();
			Event[] calendarEvents = dbContext.Schedule_Book.Where(s => s.resource_id == resourceId && s.Client != null
				&& s.app_date >= DateEventCheck).ToList().Select(sb => FillEvent(sb, bc.MinTimeInterval)).Where(v => v != null).OrderBy(v => v.dtStart).ToArray();
			return calendarEvents;
		}
		
		/// <summary>
		/// The database filter is widened to whole days, up to midnight after the end date, and the
		/// exact start-time range is applied in memory. For Monday 14:00 to Tuesday 09:00, Monday
		/// and Tuesday bookings are loaded, and only those starting within that span are kept.
		/// </summary>
		private static Event[] GetCalendarEvents(UniversalCPR dbContext, int[] resourceIds, DateTime fromDateTime, DateTime toDateTime)
		{
			Business_Center bc = dbContext.Business_Center.First();
			DateTime fromDateTimeTmp = fromDateTime.Date;
			DateTime toDateTimeTmp = toDateTime.Date.AddDays(1);
			Event[] calendarEvents = dbContext.Schedule_Book.Where(s => resourceIds.Any(r => r == s.Resource.Id) && s.client_id != null && s.app_date != null && s.app_date >= fromDateTimeTmp && s.app_date <= toDateTimeTmp).ToList()
				.Where(s => s.app_date.HasValue && s.app_start_time.HasValue && s.app_end_time.HasValue 
					&& (s.app_date.Value.Add(s.app_start_time.Value.TimeOfDay) >= fromDateTime && s.app_date.Value.Add(s.app_start_time.Value.TimeOfDay) <= toDateTime))
				.Select(sb => FillEvent(sb, bc.MinTimeInterval)).Where(v => v != null)
				.OrderBy(v => v.dtStart).ToArray();
			return calendarEvents;
		}

		#endregion
	}
}
