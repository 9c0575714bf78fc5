/*
 * Entry point and startup logic of a single-instance WPF uninstaller. Main hooks assembly
 * resolution, lets only the first instance run, and releases the single-instance state after Run
 * returns. The startup handler first needs admin rights, offering an elevated relaunch and closing
 * this process either way. It then checks that the product is installed, records its own folder
 * and whether a service is installed, and only then shows MainWindow. Exit codes separate the
 * outcomes: 0 when not elevated, 1 when the product is missing, 2 when a check throws and 13 after
 * an unhandled worker-thread exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Shell;
using System.Reflection;
using System.Windows;
using ElteBex.Api.Utils;
using ElteBex.ThreadWork;

namespace ElteBex.Uninstall
{
    /// <summary>
    /// Interaction logic for the App.
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// True when either of the two service names is installed; only the startup handler sets
        /// it.
        /// </summary>
        public bool IsServer { get; private set; }

        /// <summary>
        /// Folder of the executing assembly; stays null until startup has passed the install check.
        /// </summary>
        public string MyPath { get; set; } = null;

        #region --  events  --

        /// <summary>
        /// The main application window is created by this event handler.
        /// </summary>
        /// <param name="sender">the creator of this event.</param>
        /// <param name="e">the event details.</param>
        private void AppOnStartup(object sender, StartupEventArgs e)
        {
            // Subscribed before anything else so exceptions from ThreadManager threads during the
            // rest of startup reach the handler.
            ThreadWork.ThreadManager.UnhandledThreadException += OnUnhandledThreadException;

            // AdminRelaunch returns false even when an elevated copy was started, so this
            // unelevated process always exits here with code 0.
            if (!AdminRelaunch())
            {
                Shutdown(0);
                return;
            }

            try
            {
                if (!UpdateUtils.UniversalOfficeInstalled())
                {
                    MessageBox.Show("Universal Office CPR Enterprise is not installed.", "Uninstall wizard");
                    Shutdown(1);
                    return;
                }

                MyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                IsServer = ServiceHelper.ServiceIsInstalled("Universal Office Service") ||
                           ServiceHelper.ServiceIsInstalled("UOServer");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                Shutdown(2);
                return;
            }

            var mainWindow = new MainWindow();
            MainWindow = mainWindow;
            mainWindow.Show();
        }

        /// <summary>
        /// Releases the single-instance state, shows the message and exits with code 13.
        /// </summary>
        private void OnUnhandledThreadException(object sender, UnhandledThreadExceptionEventArgs e)
        {
            SingleInstance<App>.Cleanup();
            MessageBox.Show(e.Exception.Message, "Unhandled Exception");
            Shutdown(13);
        }

        #endregion  --  events  --

        #region  --  initialization  --

        [STAThread]
        public static void Main()
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // Attached before the App type is created so assemblies loaded during startup can go
            // through the resolver.
            AppDomain.CurrentDomain.AssemblyResolve += ElteBex.Install.AssemblyResolver.CurrentDomainOnAssemblyResolve;
#pragma warning restore CS0618 // Type or member is obsolete

            // A later launch returns here at once without creating an App.
            if (!SingleInstance<App>.InitializeAsFirstInstance(typeof(App).Namespace)) return;

            var app = new App();
            app.InitializeComponent();
            app.Run();

            // Allow single instance code to perform cleanup operations
            SingleInstance<App>.Cleanup();
        }

        /// <summary>
        /// Returns true only when already elevated. Otherwise it asks the user, with No as the
        /// default. On Yes it starts the same executable with the runas verb and still returns
        /// false, so this copy shuts down. A start failure, such as a cancelled elevation prompt,
        /// is only shown as a message.
        /// </summary>
        private static bool AdminRelaunch()
        {
            if (UpdateUtils.IsRunAsAdmin())
            {
                return true;
            }

            var result = MessageBox.Show(
                "The application requires administrative rights to work." + Environment.NewLine +
                "Restart the program as a different user?",
                "Uninstall of the Universal Office CPR Enterprise",
                MessageBoxButton.YesNo, MessageBoxImage.Question
                , MessageBoxResult.No);

            if (result != MessageBoxResult.Yes)
            {
                return false;
            }

            var exeName = Assembly.GetExecutingAssembly().Location;

            var proc = new Process
            {
                StartInfo =
                {
                    FileName = exeName,
                    WorkingDirectory = Path.GetDirectoryName(exeName),
                    UseShellExecute = true,
                    Verb = "runas"
                },
                EnableRaisingEvents = true
            };
            try
            {
                proc.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return false;
        }

        #endregion  --  initialization  --

        /// <summary>
        /// Accepts arguments from later launches, ignores them and reports success.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            return true;
        }
    }
}
