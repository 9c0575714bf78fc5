/*
 * Lets code on any thread run an action on the WPF dispatcher thread. Exceptions from the action
 * are turned into the static UnhandledThreadException event instead of propagating to the caller.
 */
using System;
using System.Windows;

namespace ElteBex.ThreadWork
{
    public class UnhandledThreadExceptionEventArgs : EventArgs
    {
        public UnhandledThreadExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    /// <summary>
    /// Runs work on the application's dispatcher (UI) thread; an exception the work does not
    /// handle is raised as UnhandledThreadException.
    /// </summary>
    public static class ThreadManager
    {
        public static event EventHandler<UnhandledThreadExceptionEventArgs> UnhandledThreadException;

        public static void ExecuteInDispatcherThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no application, and so no dispatcher, or when already on the dispatcher thread,
            // the action runs directly. Otherwise Invoke blocks the caller until the action
            // finishes.
            if (dispatcher == null || dispatcher.CheckAccess())
                Execute(action);
            else
                dispatcher.Invoke(() => Execute(action));
        }

        private static void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // The sender is null because the class is static. With no subscriber, the
                // exception is dropped.
                UnhandledThreadException?.Invoke(null, new UnhandledThreadExceptionEventArgs(e));
            }
        }
    }
}
