/*
 * Tracks named services and their processes for health monitoring. ProcessInfo listens to its
 * Checkpoint and, when that reports DetectedException changing to a non-null value, copies the
 * exception into LastBadCheckpoint with the current time. Reset clears that copy, the exception
 * and the missed-interval count. ServiceInfo keeps a list of ProcessInfo entries that is unique by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniversalInfrastructure.Communication
{
	[Serializable]
	public class ProcessInfo
	{
		public string Name { get; }
		public Checkpoint Checkpoint { get; protected set; }
		public Checkpoint LastBadCheckpoint { get; protected set; }
		public int MissedIntervals { get; private set; }
		public int RestartDelay { get; private set; }
		public States State { get; protected set; }

		public ProcessInfo(string name, Checkpoint checkpoint)
		{
			Name = name;
			Checkpoint = checkpoint;
			// The handler is attached once here, and a null checkpoint throws
			// NullReferenceException. A null DetectedException is ignored, so clearing it in Reset
			// creates no new LastBadCheckpoint.
			Checkpoint.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(Checkpoint.DetectedException) && Checkpoint.DetectedException != null)
				{
					LastBadCheckpoint = new Checkpoint()
					{
						CheckTime = DateTime.Now,
						DetectedException = Checkpoint.DetectedException
					};
				}
			};
		}

		public void Reset()
		{
			LastBadCheckpoint = null;
			Checkpoint.DetectedException = null;
			Checkpoint.CheckTime = DateTime.Now;
			ResetMissedIntervals();
		}

		public virtual void SetState(States state)
		{
			State = state;
		}

		public virtual void SetRestartDelay(int delay)
		{
			RestartDelay = delay;
		}

		public void IncreaseMissedInterval()
		{
			MissedIntervals ++;
		}

		public void ResetMissedIntervals()
		{
			MissedIntervals = 0;
		}

		[Serializable]
		public enum States { None = 0, Running, ToBeRestarted, Stoped, Waiting, Unknown }
	}

	[Serializable]
    public class ServiceInfo
    {
        public string Name { get; }
        public Checkpoint Checkpoint { get; }
        public IEnumerable<ProcessInfo> Processes { get; } = new List<ProcessInfo>();

        public ServiceInfo(string name, Checkpoint checkpoint)
        {
            Name = name;
            Checkpoint = checkpoint;
        }

		public void AddProcessInfo(ProcessInfo processInfo)
		{
			// Names are compared exactly; a second entry with an existing name is dropped without
			// notice, and the first entry stays in place.
			if (Processes.All(item => item.Name != processInfo.Name))
			{
				((List<ProcessInfo>) Processes).Add(processInfo);
			}
		}
	}
}
