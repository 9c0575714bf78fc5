using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication
{
	/// <summary>
	/// Last sign of life of a service process and the exception it reported, read by the service's watchdog.
	/// </summary>
	[Serializable]
	public class Checkpoint : NotifyingEntity
	{
		private DateTime? _checkTime;
		private ProcessException _detectedException;

		public DateTime? CheckTime
		{
			get { return _checkTime; }
			set
			{
				_checkTime = value;
				NotifyPropertyChanged();
			}
		}

		public ProcessException DetectedException
		{
			get { return _detectedException; }
			set
			{
				_detectedException = value;
				NotifyPropertyChanged();
			}
		}
	}
}
