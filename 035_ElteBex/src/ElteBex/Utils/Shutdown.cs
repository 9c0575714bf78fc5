using System.Diagnostics;

namespace ElteBex.Utils
{
    public static class Shutdown
    {
        /// <summary>
        /// Restarts Windows after the given delay.
        /// </summary>
        public static void Restart(int seconds)
        {
            Process.Start(new ProcessStartInfo("shutdown.exe", $"/r /t {seconds}") { CreateNoWindow = true, UseShellExecute = false });
        }
    }
}
