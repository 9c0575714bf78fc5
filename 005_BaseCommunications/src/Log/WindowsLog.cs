/*
 * Writes log entries to the Windows event log under a given source, registering that source with
 * the named log when it is not yet known. Errors become Error entries with the prefix placed
 * before the exception text; Info writes Information entries.
 */
using BaseCommunications.Log.AbstractLayer;
using System.Diagnostics;

namespace BaseCommunications.Log
{
    public class WindowsLog : AbstractLog
    {
        EventLog WinLog { get; } = new EventLog();

        public WindowsLog(string source, string logName)
        {
            // Only registers a missing source, so repeated construction with the same source does
            // not register it again.
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, logName);

            WinLog.Source = source;
        }

        public override void WriteToLog(System.Exception ex, string prefix = "")
        {
            WinLog.WriteEntry($"{prefix}{ex}", EventLogEntryType.Error);
        }
        public override void Info(string message, string level = "Info")
        {
            WinLog.WriteEntry(message, EventLogEntryType.Information);
        }
        public override void Dispose()
        {
            WinLog.Dispose();            
        }

    }
}
