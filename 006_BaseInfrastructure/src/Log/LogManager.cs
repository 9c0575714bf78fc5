/*
 * Writes errors as XML files into the configured folder and writes messages to the Windows event
 * log. Each Register method builds one item subclass from an exception, serializes it to a new
 * timestamped .log file, then starts an unawaited task that prunes the folder. If any of these
 * steps fails, the failure text goes to the event log instead, so the Register methods do not
 * throw. The GetErrors methods read the files back and skip any that do not deserialize as the
 * requested type. The folder path, lifetime and file cap come from Log.ConfigurationHelper.
 */
using BaseInfrastructure.Errors.AbstractLayer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace BaseInfrastructure.Log
{
    public class LogManager
    {
        #region Propiedades
        /// <summary>
        /// Event source name. If the source is missing, it is also used as the log name when the
        /// source is created.
        /// </summary>
        private string Source { get; set; }
        /// <summary>
        /// A single EventLog reused for all writes; its Source is set again before every write.
        /// </summary>
        private readonly EventLog _eventLog;
        /// <summary>
        /// Set while a cleanup pass runs so that CleanErrors returns at once instead of starting a
        /// second pass; the finally block clears it.
        /// </summary>
        private bool _isCleaning;
        #endregion

        #region Constructor
        public LogManager(string source)
        {
            Source = source;
            _eventLog = new EventLog();
        }
        #endregion

        #region Métodos Públicos
        public void WinLog(String message)
        {
            WinLog(message, EventLogEntryType.Information);
        }
        public void WinLog(String message, EventLogEntryType type)
        {
            try
            {
                // Every failure here, including creating the source, is swallowed, so logging
                // never throws to the caller.
                if (!EventLog.SourceExists(Source))
                {
                    // Because the source name is passed as the log name too, the entries go to a
                    // custom log with that name.
                    EventLog.CreateEventSource(Source, Source);
                }
                _eventLog.Source = Source;
                _eventLog.WriteEntry(message, type);
            }
            catch
            {
            }
        }


        public void RegisterError(String processName, Exception exception)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ProcessErrorLogItem));
                ProcessErrorLogItem item = new ProcessErrorLogItem()
                {
                    ProcessName = processName,
                    TimeStamp = DateTime.Now,
                    Message = exception.Message,
                    FullContent = exception.ToString()
                };
                DirectoryInfo directorio = new DirectoryInfo(ConfigurationHelper.ErrorLogPath);
                if (!directorio.Exists)
                {
                    directorio.Create();
                }
                // The name is the process name, then day, month abbreviation and time to the
                // millisecond, e.g. "Import 05-Mar 14-02-07-123.log"; FileMode.Create overwrites a
                // file that already has that name.
                String fileName = String.Format("{0} {1:dd-MMM HH-mm-ss-fff}.log", processName, DateTime.Now);
                // The cleanup task starts only after this stream is closed, so the new file is
                // counted; the task is not awaited.
                using (FileStream fileStream = new FileStream(Path.Combine(ConfigurationHelper.ErrorLogPath, fileName), FileMode.Create, FileAccess.ReadWrite))
                {
                    serializer.Serialize(fileStream, item);
                }
                // ReSharper disable ObjectCreationAsStatement
                Task task = new Task(CleanErrors);
                // ReSharper restore ObjectCreationAsStatement
                task.Start();
            }
            catch (Exception e)
            {
                // A failure anywhere above, including the cleanup task failing to start, is sent
                // to the event log.
                WinLog(e.ToString(), EventLogEntryType.Error);
            }
        }
        // ReSharper disable UnusedMember.Global
        public void RegisterApplicationError(String appName, String appComponentName, String errorType, Exception exception)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ApplicationErrorLogItem));
                ApplicationErrorLogItem item = new ApplicationErrorLogItem()
                {
                    ApplicationName = appName,
                    ApplicationComponentName = appComponentName,
                    ErrorType = errorType,
                    TimeStamp = DateTime.Now,
                    Message = exception.Message,
                    FullContent = exception.ToString()
                };
                DirectoryInfo directorio = new DirectoryInfo(ConfigurationHelper.ErrorLogPath);
                if (!directorio.Exists)
                {
                    directorio.Create();
                }
                // A year-month-day prefix makes these names sort by time, followed by component
                // and application.
                String fileName = String.Format("{0:yyyy-MM-dd HH-mm-ss-fff} {1} of {2}.log", DateTime.Now, appComponentName, appName);
                using (FileStream fileStream = new FileStream(Path.Combine(ConfigurationHelper.ErrorLogPath, fileName), FileMode.Create, FileAccess.ReadWrite))
                {
                    serializer.Serialize(fileStream, item);
                }
                // ReSharper disable ObjectCreationAsStatement
                Task task = new Task(CleanErrors);
                // ReSharper restore ObjectCreationAsStatement
                task.Start();
            }
            catch (Exception e)
            {
                // The write failure is wrapped with the original exception as its inner exception,
                // so one event log entry shows both.
                Exception logException = new Exception(e.ToString(), exception);
                WinLog(logException.ToString(), EventLogEntryType.Error);
            }
        }

        public void RegisterInternetworkError(String component, String member, Int32 port, Exception exception)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(InternetworkErrorLogItem));
                InternetworkErrorLogItem item = new InternetworkErrorLogItem()
                {
                    Component = component,
                    Member = member,
                    Port = port,
                    TimeStamp = DateTime.Now,
                    Message = exception.Message,
                    FullContent = exception.ToString()
                };
                DirectoryInfo directorio = new DirectoryInfo(ConfigurationHelper.ErrorLogPath);
                if (!directorio.Exists)
                {
                    directorio.Create();
                }
                // Same naming pattern as RegisterError, with the component name in front.
                String fileName = String.Format("{0} {1:dd-MMM HH-mm-ss-fff}.log", component, DateTime.Now);
                using (FileStream fileStream = new FileStream(Path.Combine(ConfigurationHelper.ErrorLogPath, fileName), FileMode.Create, FileAccess.ReadWrite))
                {
                    serializer.Serialize(fileStream, item);
                }
                // ReSharper disable ObjectCreationAsStatement
                Task task = new Task(CleanErrors);
                // ReSharper restore ObjectCreationAsStatement
                task.Start();
            }
            catch (Exception e)
            {
                WinLog(e.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Reads every .log file as T. Files written for another item type fail to deserialize,
        /// their XML root does not match, and the catch skips them. The folder is created first so
        /// GetFiles does not throw, and the result is a fully built list.
        /// </summary>
        public IEnumerable<T> GetErrors<T>() where T : AbstractErrorItem
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            DirectoryInfo directorio = new DirectoryInfo(ConfigurationHelper.ErrorLogPath);
            if (!directorio.Exists)
            {
                directorio.Create();
            }
            FileInfo[] errorFiles = directorio.GetFiles("*.log");
            List<T> errors = new List<T>();
            foreach (FileInfo fileInfo in errorFiles)
            {
                try
                {
                    T item;
                    using (FileStream fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                    {
                        item = serializer.Deserialize(fileStream) as T;
                    }
                    if (item != null)
                    {
                        errors.Add(item);
                    }
                }
                catch
                {
                    // ignored
                }
            }
            return errors;
        }

        /// <summary>
        /// For each file, the types are tried in order, and a fresh XmlReader is opened per attempt
        /// so that each CanDeserialize check starts at the document root. The first type whose root
        /// matches decides the file: the item is kept if it falls in [from, to) and dropped
        /// otherwise. A null bound leaves that side open, and an empty type array returns nothing.
        /// </summary>
        public IEnumerable<AbstractErrorItem> GetErrors(DateTime? from, DateTime? to, Type[] errorItemTypes)
        {
            var abstractErrorItems = new List<AbstractErrorItem>();

            if (!Directory.Exists(ConfigurationHelper.ErrorLogPath))
                Directory.CreateDirectory(ConfigurationHelper.ErrorLogPath);

            var logFileNames = Directory.GetFiles(ConfigurationHelper.ErrorLogPath, "*.log");

            foreach (var filename in logFileNames)
            {
                try
                {
                    foreach (var type in errorItemTypes)
                    {
                        XmlSerializer serializer = new XmlSerializer(type);
                        using (XmlReader xmlReader = XmlReader.Create(filename))
                        {
                            if (!serializer.CanDeserialize(xmlReader))
                                continue;
                            var item = serializer.Deserialize(xmlReader) as AbstractErrorItem;
                            if (item == null)
                                continue;
                            // With from at 10:00 and to at 11:00, an item stamped 10:00 is kept
                            // and one stamped 11:00 is dropped.
                            if ((from.HasValue && item.TimeStamp < from.Value)
                                || (to.HasValue && item.TimeStamp >= to.Value))
                            {
                                // Break rather than continue: once a type has matched, the file is
                                // settled and no later type is tried.
                                break;
                            }
                            abstractErrorItems.Add(item);
                            break;
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }
            return abstractErrorItems;
        }
        #endregion

        #region Métodos Privados

        /// <summary>
        /// Deletes two kinds of files. Sorted newest first by last write time, every file past the
        /// newest MaxNumErrorFiles is deleted. Among the files that are kept, any more than
        /// ErrorLifetime days old is deleted too. Example: a cap of 1000 with 1005 files removes
        /// the 5 oldest, then any of the remaining 1000 older than 31 days.
        /// </summary>
        private void CleanErrors()
        {
            if (_isCleaning)
                return;
            _isCleaning = true;
            try
            {
                DirectoryInfo directorio = new DirectoryInfo(ConfigurationHelper.ErrorLogPath);
                if (!directorio.Exists)
                {
                    directorio.Create();
                }
                // This ordered query is lazy, so Take and Skip below each sort the same GetFiles
                // array again.
                var archivos = directorio.GetFiles("*.log").OrderByDescending(item => item.LastWriteTime);

                IEnumerable<FileInfo> archivosValidosCantidad = archivos.Take(ConfigurationHelper.MaxNumErrorFiles);
                List<FileInfo> filesToClear = archivos.Skip(ConfigurationHelper.MaxNumErrorFiles).ToList();

                // TotalDays must be strictly greater than the lifetime: with 31 days, a file 31.5
                // days old is deleted and one exactly 31 days old is kept.
                filesToClear.AddRange(archivosValidosCantidad.Where(item => (DateTime.Now - item.LastWriteTime).TotalDays > ConfigurationHelper.ErrorLifetime));
                foreach (FileInfo fileInfo in filesToClear)
                {
                    fileInfo.Delete();
                }
            }
            catch (Exception e)
            {
                // The first failed Delete ends the pass; the files left over are handled by a
                // later cleanup.
                WinLog(e.ToString(), EventLogEntryType.Error);
            }
            finally
            {
                // Cleared in finally so that the next Register call can start a new pass even
                // after a failure.
                _isCleaning = false;
            }
        }
        #endregion
    }
}
