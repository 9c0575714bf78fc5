/*
 * Runs EntryLauncher.EntryLaunch with the command-line arguments on an STA thread.
 */
using System;
using System.Windows;

namespace RenveBex
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var launch = new EntryLauncher();
            launch.EntryLaunch(args);
        }
    }
}
