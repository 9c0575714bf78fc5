/*
 * Adapts an NLog Logger to the AbstractLog base so the communication hosts can log through it.
 * Exceptions go to Error, and Info picks the NLog method from a level string. A null logger turns
 * every call into a no-op.
 */
using System;
using BaseCommunications.Log.AbstractLayer;
using NLog;

namespace UniversalService
{
    public class NLogWrapper : AbstractLog
    {
        private readonly Logger _logger;

        public NLogWrapper(Logger log)
        {
            _logger = log;
        }

        public override void WriteToLog(Exception ex, string prefix = "")
        {
            _logger?.Error(prefix, ex);
        }

        public override void Info(string message, string level = "Info")
        {
            // The match is exact and case-sensitive, so any other level, such as "Warn" or "info",
            // is dropped without logging.
            switch (level)
            {
                case "Info":
                    _logger?.Info(message);
                    break;
                case "Debug":
                    _logger?.Debug(message);
                    break;
                case "Trace":
                    _logger?.Trace(message);
                    break;
            }
        }

        /// <summary>
        /// Nothing is released here, and the wrapped Logger is left open.
        /// </summary>
        public override void Dispose()
        {
            
        }
    }
}
