/*
 * A per-database backup schedule: an enabled flag, a destination folder, an SQL-only flag, and for
 * each weekday an enabled flag plus a DateTime whose time of day is the start time.
 * EnabledOnDayOfWeek and TimeSpanOnDayOfWeek map a DayOfWeek onto those pairs. The list of
 * schedules is saved to and loaded from the schedule XML file. The description and the weekly-mode
 * members are XmlIgnore, so after each load they hold their initial values: false, Friday, 20:00
 * and 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BackupInfrastructure;
using BackupInfrastructure.Models.AbstractLayer;

namespace BackupInfrastructure.Models
{
	public class BackupSchedule : NotifiedEntity, ICloneable
	{
		/// <summary>
		/// These are bounds and the default for WeeklyCount; this class does not clamp WeeklyCount
		/// to them.
		/// </summary>
		public const int MinWeeks = 3;
		public const int DefaultWeeks = 4;
		public const int MaxWeeks = 10;

		/// <summary>
		/// The date part is DateTime's earliest day; only the 20:00 time of day is read.
		/// </summary>
		public static readonly DateTime DefaultBackupTime = new DateTime(1, 1, 1, 20, 0, 0);

		public string InstanceName { get; set; }
		public string DbName { get; set; }
		[XmlIgnore]
		public string DbDescription { get; set; }

		private string _destinationFolder;
		public string DestinationFolder
		{
			get => _destinationFolder;

			set
			{
				if (_destinationFolder == value) return;
				_destinationFolder = value;
				NotifyPropertyChanged(nameof(DestinationFolder));
			}
		}

		private bool _isEnabled;
		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				if (_isEnabled == value) return;
				_isEnabled = value;
				NotifyPropertyChanged(nameof(IsEnabled));
			}
		}

		private bool _sqlOnly;
		public bool SqlOnly
		{
			get => _sqlOnly;

			set
			{
				if (_sqlOnly == value) return;
				_sqlOnly = value;
				NotifyPropertyChanged(nameof(SqlOnly));
			}
		}

		private bool _weeklyMode;
		[XmlIgnore]
		public bool WeeklyMode
		{
			get => _weeklyMode;
			set
			{
				if (_weeklyMode == value) return;
				_weeklyMode = value;
				NotifyPropertyChanged(nameof(WeeklyMode));
			}
		}

		[XmlIgnore]
		public DayOfWeek WeeklyDay { get; set; } = DayOfWeek.Friday;
		[XmlIgnore]
		public DateTime WeeklyTime { get; set; } = DefaultBackupTime;
		[XmlIgnore]
		public int WeeklyCount { get; set; } = DefaultWeeks;

		/// <summary>
		/// Only TimeOfDay is read from these. An unset value is DateTime.MinValue, which gives
		/// midnight.
		/// </summary>
		public DateTime Monday { get; set; }
		public DateTime Tuesday { get; set; }
		public DateTime Wednesday { get; set; }
		public DateTime Thursday { get; set; }
		public DateTime Friday { get; set; }
		public DateTime Saturday { get; set; }
		public DateTime Sunday { get; set; }

		public bool IsMondayEnabled { get; set; }
		public bool IsTuesdayEnabled { get; set; }
		public bool IsWednesdayEnabled { get; set; }
		public bool IsThursdayEnabled { get; set; }
		public bool IsFridayEnabled { get; set; }
		public bool IsSaturdayEnabled { get; set; }
		public bool IsSundayEnabled { get; set; }

		/// <summary>
		/// The default branch covers values outside the seven named days, such as a cast integer,
		/// and reports them as disabled.
		/// </summary>
		public bool EnabledOnDayOfWeek(DayOfWeek day)
		{
			switch (day)
			{
				case DayOfWeek.Monday:
					return IsMondayEnabled;
				case DayOfWeek.Tuesday:
					return IsTuesdayEnabled;
				case DayOfWeek.Wednesday:
					return IsWednesdayEnabled;
				case DayOfWeek.Thursday:
					return IsThursdayEnabled;
				case DayOfWeek.Friday:
					return IsFridayEnabled;
				case DayOfWeek.Saturday:
					return IsSaturdayEnabled;
				case DayOfWeek.Sunday:
					return IsSundayEnabled;
				default:
					return false;
			}
		}

		/// <summary>
		/// Monday set to any date at 20:30 gives 20:30. Days outside the seven named ones give
		/// TimeSpan.Zero.
		/// </summary>
		public TimeSpan TimeSpanOnDayOfWeek(DayOfWeek day)
		{
			switch (day)
			{
				case DayOfWeek.Monday:
					return Monday.TimeOfDay;
				case DayOfWeek.Tuesday:
					return Tuesday.TimeOfDay;
				case DayOfWeek.Wednesday:
					return Wednesday.TimeOfDay;
				case DayOfWeek.Thursday:
					return Thursday.TimeOfDay;
				case DayOfWeek.Friday:
					return Friday.TimeOfDay;
				case DayOfWeek.Saturday:
					return Saturday.TimeOfDay;
				case DayOfWeek.Sunday:
					return Sunday.TimeOfDay;
				default:
					return default(TimeSpan);
			}
		}

		/// <summary>
		/// Replaces the schedule file with the array and returns any failure as the result.
		/// </summary>
		public static Exception SaveSchedules(BackupSchedule[] schedules)
		{
			return CommonConfiguration.SaveObjectToXmlFile(schedules, CommonConfiguration.ScheduleConfigFilename);
		}

		/// <summary>
		/// Errors from a missing or malformed file propagate. A null deserialization result gives
		/// null, not an empty list.
		/// </summary>
		public static List<BackupSchedule> LoadSchedules()
		{
			var loaded = CommonConfiguration.LoadObjectFromXmlFile<BackupSchedule[]>(CommonConfiguration.ScheduleConfigFilename);

			return loaded?.ToList();
		}

		/// <summary>
		/// Makes a shallow copy. The fields declared here are strings, bools, DateTimes and enums,
		/// so edits to the clone leave the original unchanged.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
