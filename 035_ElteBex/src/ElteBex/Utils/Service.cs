using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace ElteBex.Utils
{
    public static class Service
    {
        public static bool Confirm(string message, string caption)
        {
            return MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public static void ErrorMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The running program cannot delete its own folder: a detached command waits a few
        /// seconds for it to end, then removes the folder.
        /// </summary>
        public static void RunCleaner(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo("cmd.exe", $"/c ping -n 6 localhost > nul & rd /s /q \"{path}\"")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetTempPath()
                });
            }
            catch (Exception ex)
            {
                ErrorMessage(ex.Message, "Uninstall");
            }
        }
    }
}
