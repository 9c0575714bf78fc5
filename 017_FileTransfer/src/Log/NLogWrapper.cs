/*
 * Adapts the AbstractLog contract to one NLog logger named "FileTransfer", writing exceptions at
 * Error level and routing messages by a level string.
 */
using System;
using BaseCommunications.Log.AbstractLayer;
using NLog;

namespace FileTransfer.Log
{
    public class NLogWrapper : AbstractLog
    {
        public readonly Logger Logger = LogManager.GetLogger("FileTransfer");

        public override void WriteToLog(Exception ex, string prefix = "")
        {
            Logger.Error(prefix,ex);
        }

        public override void Info(string message, string level = "Info")
        {
            // Matching is exact and case-sensitive, so any other value, such as "Warn" or "info",
            // writes nothing.
            switch (level)
            {
                case "Info":
                    Logger?.Info(message);
                    break;
                case "Debug":
                    Logger?.Debug(message);
                    break;
                case "Trace":
                    Logger?.Trace(message);
                    break;
            }
        }

        public override void Dispose()
        {
            
        }
    }
}
