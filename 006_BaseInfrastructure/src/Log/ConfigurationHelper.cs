/*
 * Error-log settings, loaded once by the static constructor on first access: the folder path, the
 * file lifetime in days and the maximum file count. When a key is missing, or a number does not
 * parse, the default is used instead: an "ErrorLog" folder under the application base directory,
 * 31 days, or 1000 files. The setters are private, so the values stay fixed for the life of the
 * process.
 */
using BaseInfrastructure.Configuration;
using System;
using System.IO;

namespace BaseInfrastructure.Log
{
    public static class ConfigurationHelper
    {
        public static String ErrorLogPath { get; private set; }
        public static Int32 ErrorLifetime { get; private set; }
        public static Int32 MaxNumErrorFiles { get; private set; }
        static ConfigurationHelper()
        {
            //Ruta para log de errores
            ErrorLogPath = Configuration.ConfigurationHelper.GetString("ErrorLogPath");
            //Tiempo de vida de los archivos de los archivos de log de errores
            ErrorLifetime = 31;
            //Cantidad máxima de archivos en ErrorLogPath
            MaxNumErrorFiles = 1000;
            // An empty path value counts as missing, the same as an absent key.
            if (string.IsNullOrEmpty(ErrorLogPath))
            {
                ErrorLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog");
            }
            Int32? errorLifetime = Configuration.ConfigurationHelper.GetInt("ErrorLifetime");
            if (errorLifetime != null)
            {
                ErrorLifetime = errorLifetime.Value;
            }
            Int32? maxNumErrorFiles = Configuration.ConfigurationHelper.GetInt("MaxNumErrorFiles");
            if (maxNumErrorFiles != null)
            {
                MaxNumErrorFiles = maxNumErrorFiles.Value;
            }
        }
    }
}
