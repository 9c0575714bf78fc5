/*
 * Callback delegates for logging and progress, plus a List<string> extension that records an error
 * and sends it to the log with alsoDetail set.
 */
using System.Collections.Generic;

namespace ElteBex.Api.Visual
{
    public static class Delegates
    {
        public static void Add(this List<string> errors, string message, Add2Log add2Log)
        {
             errors.Add(message);
             add2Log?.Invoke(message, true);
        }
        public delegate void Add2Log(string message, bool alsoDetail = false);
        public delegate void IncreaseProgress(int count);

        public delegate void UpdateProgress(int posProgress);

        public delegate void UpdateStepInfo(string stepName, int maxProgress);
    }
}
