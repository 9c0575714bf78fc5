/*
 * Holds the recipients and sender name for backup emails and the three flags that choose which
 * events send one. Each setter raises NotifyPropertyChanged only on an actual change, and the
 * settings persist as one XML object.
 */
using System;
using BackupInfrastructure;
using BackupInfrastructure.Models.AbstractLayer;

namespace BackupInfrastructure.Models
{
	public class BackupNotification : NotifiedEntity, ICloneable
	{
		private string _toEmail;

		public string ToEmail
		{
			get => _toEmail;
			set
			{
				// The equality guard stops a reassignment of the same value from raising a change
				// event; the other setters follow the same pattern.
				if(_toEmail == value) return;
				_toEmail = value;
				NotifyPropertyChanged(nameof(ToEmail));
			}
		}
		private string _fromName;
		public string FromName
		{
			get => _fromName;
			set
			{
				if(_fromName == value) return;
				_fromName = value;
				NotifyPropertyChanged(nameof(FromName));
			}
		}
		private bool _onFails;
		public bool OnFails
		{
			get => _onFails;
			set
			{
				if (_onFails == value) return;
				_onFails = value;
				NotifyPropertyChanged(nameof(OnFails));
			}
		}
		private bool _onWasNotDone;
		public bool OnWasNotDone
		{
			get => _onWasNotDone;
			set
			{
				if (_onWasNotDone == value) return;
				_onWasNotDone = value;
				NotifyPropertyChanged(nameof(OnWasNotDone));
			}
		}
		private bool _onComplete;
		public bool OnComplete
		{
			get => _onComplete;
			set
			{
				if (_onComplete == value) return;
				_onComplete = value;
				NotifyPropertyChanged(nameof(OnComplete));
			}
		}

		/// <summary>
		/// Returns the save exception rather than throwing it.
		/// </summary>
		public static Exception SaveNotification(BackupNotification notification)
		{
			return CommonConfiguration.SaveObjectToXmlFile(notification, CommonConfiguration.NotificationConfigFilename);
		}

		/// <summary>
		/// Unlike BackupDailyReport.LoadReports, a missing or malformed file throws to the caller.
		/// </summary>
		public static BackupNotification LoadNotification() => CommonConfiguration.LoadObjectFromXmlFile<BackupNotification>(CommonConfiguration.NotificationConfigFilename);

		/// <summary>
		/// Makes a shallow copy. The fields declared here are strings and bools, so changing the
		/// copy's properties leaves the original as it was.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
