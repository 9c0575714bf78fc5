/*
 * Logging contract of error and info entries plus disposal; AbstractCommunicator's Log setter
 * disposes a replaced instance.
 */
using System;

namespace BaseCommunications.Log.AbstractLayer
{
    public abstract class AbstractLog : IDisposable
    {
        public abstract void WriteToLog(Exception ex, string prefix = "");
        public abstract void Info(string message, string level = "Info");

        public abstract void Dispose();
    }
}
