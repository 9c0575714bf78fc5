/*
 * Keeps one running instance per unique name and Windows user, and InitializeAsFirstInstance must
 * be called at start-up. The first caller takes ownership of a named mutex and starts a background
 * thread that serves a named pipe. A later caller writes its command-line arguments to that pipe,
 * one per line, and gets false so it can exit. The first instance receives each set of arguments
 * on the dispatcher thread through the application's SignalExternalCommandLineArgs, and calls
 * Cleanup on exit to release the mutex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    internal enum WM
    {
        NULL = 0x0000
    }

    /// <summary>
    /// One instance per user and name: a named mutex marks the first instance; a later instance
    /// hands its command line to the first one over a named pipe and ends.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex _singleInstanceMutex;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            // The user name is part of both names, so "App" for user1 gives the mutex App_user1
            // and the pipe App_user1_pipe. Each user therefore gets a first instance of their own.
            var applicationIdentifier = uniqueName + "_" + Environment.UserName;
            var pipeName = applicationIdentifier + "_pipe";
            // The static field keeps a reference to the owned mutex for the life of the process,
            // until Cleanup closes it.
            _singleInstanceMutex = new Mutex(true, applicationIdentifier, out var firstInstance);
            if (firstInstance)
            {
                new Thread(() => Listen(pipeName)) { IsBackground = true }.Start();
            }
            else
            {
                SignalFirstInstance(pipeName, GetCommandLineArgs());
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            _singleInstanceMutex?.Close();
            _singleInstanceMutex = null;
        }

        private static IList<string> GetCommandLineArgs()
        {
            try
            {
                // On any failure this falls back to Environment.GetCommandLineArgs, whose first
                // item is the program path.
                return NativeMethods.CommandLineToArgvW(Environment.CommandLine);
            }
            catch (Exception)
            {
                return Environment.GetCommandLineArgs();
            }
        }

        private static void SignalFirstInstance(string pipeName, IList<string> args)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    // Waits up to three seconds for the first instance's pipe; a timeout ends in
                    // the catch.
                    pipe.Connect(3000);
                    using (var writer = new StreamWriter(pipe))
                    {
                        // Disposing the writer flushes the lines and closes the pipe, and that
                        // ends the ReadLine loop in Listen.
                        foreach (var arg in args) writer.WriteLine(arg);
                    }
                }
            }
            catch (Exception)
            {
                // the first instance is closing or does not listen: nothing to hand over
            }
        }

        private static void Listen(string pipeName)
        {
            while (true)
            {
                try
                {
                    // A new server stream is created for each client, so clients are served one at
                    // a time. Any exception ends the loop and with it the listener thread.
                    using (var pipe = new NamedPipeServerStream(pipeName, PipeDirection.In))
                    {
                        pipe.WaitForConnection();
                        var args = new List<string>();
                        using (var reader = new StreamReader(pipe))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null) args.Add(line);
                        }
                        // BeginInvoke hands the arguments to the UI thread without waiting, so the
                        // pipe is freed for the next client. The handler receives a copy of the
                        // list.
                        Application.Current?.Dispatcher.BeginInvoke((Action)(() =>
                            (Application.Current as TApplication)?.SignalExternalCommandLineArgs(args.ToList())));
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
    }
}
