/*
 * Writes any XML-serializable object to a file in a log folder and deletes files there older than
 * a day limit. Each write starts a cleanup task and a serialization task; only the serialization
 * task is awaited. Errors in either task are caught and passed to AppLog when one is set, so the
 * caller does not get them as exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace BaseCommunications.Log
{
    public class DebugLog
    {
        string LogPath { get; }
        /// <summary>
        /// Age limit in days used by CleanLogsAsync; the default is 30.
        /// </summary>
        readonly int maxLifeTime;

        BaseCommunications.Log.AbstractLayer.AbstractLog AppLog { get; set; }

        public DebugLog(string logPath, int MaxLifeTime = 30)
        {
            LogPath = logPath;
            maxLifeTime = MaxLifeTime;
        }

        public async Task WriteToLogAsync(object serializableObject, string fileName, string timePattern = null)
        {
            var cleanTask = CleanLogsAsync();

            var serializeTask = new Task(() =>
            {
                try
                {
                    // A null object throws here, inside the try, so it ends up in the catch below.
                    XmlSerializer xmlSerializer = new XmlSerializer(serializableObject.GetType());

                    if (!Directory.Exists(LogPath))
                        Directory.CreateDirectory(LogPath);

                    // Without a pattern the name is used as is; otherwise the current time,
                    // formatted with the pattern, and ".xml" are appended, e.g. name "state" with
                    // pattern "HHmm" at 09:30 gives "state 0930.xml".
                    var finalFileName = string.IsNullOrEmpty(timePattern)
                        ? fileName
                        : string.Format("{0} {1:" + timePattern + "}.xml", fileName, DateTime.Now);

                    // FileMode.Create overwrites an existing file with the same name.
                    using (FileStream stream = new FileStream(Path.Combine(LogPath, finalFileName), FileMode.Create, FileAccess.ReadWrite))
                    {
                        xmlSerializer.Serialize(stream, serializableObject);
                    }
                }
                catch (Exception ex)
                {
                    AppLog?.WriteToLog(ex, "DebugLog Write Exception");
                }
            });
            serializeTask.Start();

            await serializeTask;
        }

        private async Task CleanLogsAsync()
        {
            var cleanTask = new Task(() =>
            {
                try
                {
                    // If the log folder does not exist yet, GetFiles throws; the catch below logs
                    // it and nothing is deleted.
                    var directory = new DirectoryInfo(LogPath);
                    var fileItems = directory.GetFiles();
                    // TotalDays is fractional, so with a limit of 30 a file last written 30.5 days
                    // ago is deleted, and one written exactly 30 days ago is kept.
                    var fileItemsToDelete = fileItems.Where(item => (DateTime.Now - item.LastWriteTime).TotalDays > maxLifeTime);

                    foreach (var fileItem in fileItemsToDelete)
                        fileItem.Delete();
                }
                catch (Exception ex)
                {
                    AppLog?.WriteToLog(ex, "DebugLog Clean Exception");
                }
            });
            cleanTask.Start();

            await cleanTask;
        }

    }
}
