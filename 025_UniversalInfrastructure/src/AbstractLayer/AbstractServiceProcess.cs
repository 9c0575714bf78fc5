/*
 * Base for long-running service processes that show they are alive by stamping the current time
 * into a shared Checkpoint object. Start stores the checkpoint and starts a timer that refreshes
 * CheckTime every CheckpointInterval; Stop halts and disposes that timer. Long waits go through
 * SleepWithTimestamp, which cuts the wait into slices so the stamp keeps moving. Checkpoint stays
 * null until Start, so Start has to run before RegisterException or SetTimestamp. Each constructed
 * instance is added to a static bag that GetInstance searches by name.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using UniversalInfrastructure.Communication;

namespace UniversalInfrastructure.AbstractLayer
{
    public abstract class AbstractServiceProcess : IServiceProcess
    {
        /// <summary>
        /// Nothing here removes an instance. ConcurrentBag enumeration order is unspecified, so if
        /// two instances share a name, which one GetInstance returns is not defined.
        /// </summary>
        private static readonly ConcurrentBag<AbstractServiceProcess> Instances = new ConcurrentBag<AbstractServiceProcess>();

        public string Name { get; }
        public ServiceManager ServiceManager { get; }
        private Checkpoint Checkpoint { get; set; }
        private System.Timers.Timer CheckpointTimer { get; set; }
        public int CheckpointInterval { get; private set; }
        public bool IsActive { get; private set; }

        protected AbstractServiceProcess(string name, ServiceManager serviceManager)
        {
            Name = name;
            ServiceManager = serviceManager;
            Instances.Add(this);
        }

        #region IServiceProcess

        public virtual void Start(Checkpoint checkpoint, int checkpointInterval)
        {
            // A second Start is a no-op, and the new checkpoint and interval it was given are
            // ignored.
            if (IsActive) return;

            IsActive = true;
            Checkpoint = checkpoint;
            Checkpoint.CheckTime = DateTime.Now;
            CheckpointInterval = checkpointInterval;
            // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool thread.
            CheckpointTimer = new System.Timers.Timer(CheckpointInterval);
            CheckpointTimer.Elapsed += OnCheckpointElapsed;
            CheckpointTimer.Start();
        }

        public virtual void Stop()
        {
            // Stop does not clear Checkpoint, so SetTimestamp and RegisterException still write to
            // it after Stop.
            if (!IsActive) return;

            IsActive = false;
            CheckpointTimer.Stop();
            CheckpointTimer.Elapsed -= OnCheckpointElapsed;
            CheckpointTimer.Dispose();
        }

        protected virtual void OnCheckpointElapsed(object sender, ElapsedEventArgs e)
        {
            Checkpoint.CheckTime = DateTime.Now;
        }

        public virtual void RegisterException(Exception exception, ServiceCommand.Actions? command = null)
        {
            // Only the latest exception is kept; each call replaces the previous one on the
            // checkpoint.
            Checkpoint.DetectedException = new ProcessException(exception, command);

            // If Log is null nothing is logged, but the checkpoint has already been updated.
            ServiceManager.Log?.WinLog($"Detected Exception into Process \"{Name}\":{Environment.NewLine}{exception}", EventLogEntryType.Error);
            ServiceManager.Log?.RegisterError(Name, exception);
        }

        public virtual void SetTimestamp(DateTime checkTime)
        {
            Checkpoint.CheckTime = checkTime;
        }

        public void SleepWithTimestamp(int millisecondsTimeout, int checkpointInterval = 0)
        {
            // The interval falls back from the argument to CheckpointInterval and then to 1000 ms.
            if (checkpointInterval == 0)
            {
                checkpointInterval = CheckpointInterval;
            }
            if (checkpointInterval == 0)
            {
                checkpointInterval = 1000;
            }

            try
            {
                Checkpoint.CheckTime = DateTime.Now;

                // A short wait sleeps once and does not look at IsActive.
                if (millisecondsTimeout <= checkpointInterval)
                {
                    Thread.Sleep(millisecondsTimeout);
                    Checkpoint.CheckTime = DateTime.Now;

                    return;
                }
                
                // For 2500 ms with a 1000 ms interval, this gives 2 full slices and a remainder of
                // 500. IsActive is checked before each slice, so Stop ends the wait at the next
                // slice boundary.
                int checks = millisecondsTimeout / checkpointInterval;
                int rest = millisecondsTimeout % checkpointInterval;

                for (int i = 0; i < checks; i++)
                {
                    if (!IsActive)
                        break;
                    
                    Thread.Sleep(checkpointInterval);
                    Checkpoint.CheckTime = DateTime.Now;
                }

                if (rest > 0 && IsActive)
                {
                    Thread.Sleep(rest);
                    Checkpoint.CheckTime = DateTime.Now;
                }
            }
            catch {}
        }
        #endregion


        public static IServiceProcess GetInstance(string processName)
        {
            return Instances.FirstOrDefault(item => item.Name == processName);
        }
    }
}
