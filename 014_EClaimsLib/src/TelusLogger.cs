using System.Text;
using System.Xml;
using NLog;

namespace EClaimsLib
{
    /// <summary>
    /// Adapter that sends the claims service's logging calls and XML dumps to NLog instead of
    /// files. Level filtering is left to NLog configuration.
    /// </summary>
    public class TelusLogger : eClaimsAPI.ILogging
    {
        /// <summary>
        /// Constants used for logging levels.
        /// </summary>
        private const int nLEVEL_ERROR = 1;
        private const int nLEVEL_WARNING = 2;
        private const int nLEVEL_INFO = 3;
        private const int nLEVEL_DEBUG = 4;
        private const int nLEVEL_NONE = 0;

        private const string sERROR = "ERROR";
        private const string sWARNING = "WARNING";
        private const string sINFO = "INFO";
        private const string sDEBUG = "DEBUG";
        private const string sNONE = "NONE";

        /// <summary>
        /// Stored by the setters but not read; getLevel and getStrLevel always report debug.
        /// </summary>
        private int m_level = nLEVEL_ERROR;
        private string m_strLevel = sERROR;

        // Defines the maximum length of an ACSII (8 bit) character log file (max. size: 500K).
        private const int m_maxFileLen = 500000;

        // The folders or files where we store various logs.
        private const string m_strHL7OutFolder = null;
        private const string m_strSoapOutFolder = null;
        private const string m_strSoapInFolder = null;

        public static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();
        public int LEVEL_ERROR() { return nLEVEL_ERROR; }
        public int LEVEL_WARNING() { return nLEVEL_WARNING; }
        public int LEVEL_INFO() { return nLEVEL_INFO; }
        public int LEVEL_DEBUG() { return nLEVEL_DEBUG; }

        public string STRING_ERROR() { return sERROR; }
        public string STRING_WARNING() { return sWARNING; }
        public string STRING_INFO() { return sINFO; }
        public string STRING_DEBUG() { return sDEBUG; }

        /// <summary>
        /// No configuration is read; returning 0 reports success to the caller.
        /// </summary>
        public long init(ref eClaimsAPI.Api api, string strConfigFile)
        {
            return 0;
        }
        /// <summary>
        /// Returns the reported logging level, which is always debug so that all messages are passed on to NLog.
        /// </summary>
        /// <returns>Constant indicating the logging level.</returns>
        public int getLevel()
        {
            return nLEVEL_DEBUG;
        }

        /// <summary>
        /// Returns the reported logging level in string format, which is always debug.
        /// Use this to properly initialize the telus object so that it logs correct information.
        /// </summary>
        /// <returns>String indicating the logging level.</returns>
        public string getStrLevel()
        {
            return sDEBUG;
        }

        /// <summary>
        /// Sets the logging level.
        /// </summary>
        /// <param name="newLevel">Constant indicating the new logging level.</param>
        /// <returns>Always 0.</returns>
        public int setLevel(int newLevel)
        {
            m_level = newLevel;
            return 0;
        }

        /// <summary>
        /// Sets the logging level using a string.
        /// </summary>
        /// <param name="newLevel">String indicating the new logging level.</param>
        /// <returns>The stored logging level as a string.</returns>
        public string setStrLevel(string newLevel)
        {
            m_strLevel = newLevel;

            return m_strLevel;
        }

        /// <summary>
        /// The flag is ignored and logging always stays on.
        /// </summary>
        public bool enable(bool enableFlag)
        {
            return true;
        }

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="s">The string to be logged.</param>
        /// <returns>Returns RET_OK always.</returns>
        public long logDebug(string s)
        {
            Log.Debug(s);
            return 0;
        }

        /// <summary>
        /// Logs an info message.
        /// </summary>
        /// <param name="s">The string to be logged.</param>
        /// <returns>Returns RET_OK always.</returns>
        public long logInfo(string s)
        {
            Log.Info(s);
            return 0;
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="s">The string to be logged.</param>
        /// <returns>Returns RET_OK always.</returns>
        public long logWarning(string s)
        {
            Log.Warn(s);
            return 0;
        }


        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="s">The string to be logged.</param>
        /// <returns>Returns RET_OK always.</returns>
        public long logError(string s)
        {
            Log.Error(s);
            return 0;
        }

        /// <summary>
        /// The document is serialized into the debug message, so large messages produce large log
        /// entries when debug is enabled.
        /// </summary>
        public long saveHL7Out(XmlDocument xmlDoc,
            string interactionId = "")
        {
            Log.Debug("saveHL7Out, Interaction ID=[{0}]\n{1}", interactionId, XmlDocToStringBuilder(xmlDoc));

            return 0;
        }

        // Very slow but only used for logging purposes...
        private static StringBuilder XmlDocToStringBuilder(XmlDocument xmlDoc)
        {
            if (xmlDoc != null)
            {
                using (var stringWriter = new System.IO.StringWriter())
                {
                    using (var xmlTextWriter = XmlWriter.Create(stringWriter))
                    {
                        xmlDoc.WriteTo(xmlTextWriter);
                        // Flushing before reading the builder ensures buffered output from the XML
                        // writer is included in the returned text.
                        xmlTextWriter.Flush();
                        return stringWriter.GetStringBuilder();
                    }
                }
            }

            return new StringBuilder();
        }

        /// <summary>
        /// The location and interaction id are ignored; only the document is logged.
        /// </summary>
        public long saveSoapOut(XmlDocument xmlDoc,
            string location = "", string interactionId = "")
        {
            Log.Debug("SOAP OUT request \n{0}", XmlDocToStringBuilder(xmlDoc));

            return 0;
        }

        public long saveSoapIn(XmlDocument xmlDoc)
        {
            Log.Debug("SOAP IN response \n{0}", XmlDocToStringBuilder(xmlDoc));

            return 0;
        }
    }
}
