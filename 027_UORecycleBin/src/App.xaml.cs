/*
 * WPF startup for the recycle bin client. Application_Startup strips the executable path from the
 * command-line arguments, may stop early after a version check, optionally shows a StartDialog
 * splash, then runs LoginAndStart on a background task. LoginAndStart picks a database description
 * from arguments three and four and signs the user in with the first two. Every UI action it takes
 * is posted back to the dispatcher. Either the main window opens directly or a LoginDialog is
 * shown first. Unhandled dispatcher exceptions are logged, shown and end the application.
 */
using Client.Base.Dialogs;
using NLog;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Veldenia.Models;
using UO_Recycle_Bin.Dialogs;
using UO_Recycle_Bin.Resources;

namespace UO_Recycle_Bin
{
    public partial class App : Application
    {
        private const string ParameterErrorCaption = "Command parameters Error";
        private static readonly Logger Log = LogManager.GetLogger("App");
        private StartDialog _startDialog;

        public App()
        {
            // Set in the constructor so it takes effect before any window or TextBox exists; WPF
            // rejects changes to this preference once it has been read.
            FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
            Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            var exception = dispatcherUnhandledExceptionEventArgs.Exception;
            // A FileNotFoundException is reported as itself. Any other exception reports its inner
            // exception when there is one, otherwise itself. A null message becomes an empty
            // string.
            var message = (exception is System.IO.FileNotFoundException ? exception : exception.InnerException ?? exception).ExtendedEfMessage() ?? "";

            Log?.Fatal($"UnhandledException '{exception.GetType().Name}': {message}");
            CommonData.ErrorMessage(message, $"Unhandled Exception '{exception.GetType().Name}'");
            Current?.Shutdown();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var args = Environment.GetCommandLineArgs().ToList();
            // Drops the executable path so that args[0] is the first user-supplied argument.
            args.RemoveAt(0);

            // With fewer than three arguments an empty server name is checked. A true result ends
            // startup without a splash or a login.
            if (Client.Base.Resources.CommonData.CheckNewVersion(args.Count >= 3 ? args[2] : string.Empty))
                return;

            // A missing setting reads as false, so the splash is shown by default.
            var hideSplashScreen = BaseInfrastructure.Configuration.ConfigurationHelper.GetBoolean("HideSplashScreen")
                                                                                       .GetValueOrDefault() == true;

            if (args.Count > 1 && !hideSplashScreen)
            {
                _startDialog = new StartDialog();
                _startDialog.Show();
            }

            // Runs on a background task so the splash stays responsive. Code inside it must reach
            // the UI only through Dispatcher.BeginInvoke.
            var loginStart = new System.Threading.Tasks.Task(LoginAndStart);
            loginStart.Start();
        }

        private void LoginAndStart()
        {
            var args = Environment.GetCommandLineArgs().ToList();
            args.RemoveAt(0);

            // With exactly three arguments only the server is matched, ignoring case. For example,
            // "SRV" selects the first description whose ServerName is "srv".
            if (args.Count == 3)
            {
                CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName.ToLower() == args[2].ToLower());
                if (CommonData.SelectedDbDescription == null)
                {
                    Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                CommonData.ErrorMessage("The ServerName specified as args[2] is not valid", ParameterErrorCaption);
                                // Switching to explicit shutdown before calling Shutdown keeps
                                // closing the message box from ending the application on its own.
                                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                                Application.Current.Shutdown();
                            }));
                    return;
                }
            }

            // With four or more arguments, both the server and the database name must match.
            if (args.Count >= 4)
            {
                CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName.ToLower() == args[2].ToLower() &&
                                                                                                    item.DatabaseName.ToLower() == args[3].ToLower());
                if (CommonData.SelectedDbDescription == null)
                {
                    Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                CommonData.ErrorMessage("The ServerName or DatabaseName specified as args[2] or args[3] is not valid", ParameterErrorCaption);
                                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                                Application.Current.Shutdown();
                            }));
                    return;
                }
            }

            // After a failed sign-in, or one that gives no user, only a message is posted. The
            // final block below still runs and offers the LoginDialog.
            if (args.Count >= 2)
            {
                var error = CommonData.SetUser(args[0], args[1]);

                if (error != null)
                    Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                CommonData.ErrorMessage(error, 5);
                            }));
                else if (CommonData.User == null)
                    Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                CommonData.ErrorMessage("You don't have permission to access VELDENIA Recycle Bin.", "Access denied");
                            }));
            }

            Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        // Closes the splash, if one was shown, before any other window opens.
                        _startDialog?.Stop(Application.Current);
                        _startDialog = null;

                        if (CommonData.User != null)
                        {
                            StartApplication();
                            return;
                        }

                        // Without this, closing the LoginDialog, the only window, would end the
                        // application before the main window could open.
                        Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                        new Dialogs.LoginDialog().ShowDialog();
                        if (CommonData.User == null)
                        {
                            Application.Current.Shutdown();
                            return;
                        }

                        // After an interactive login the version check uses the selected server. A
                        // true result returns without opening the main window.
                        var serverName = CommonData.SelectedDbDescription.ServerName;
                        if (!string.IsNullOrEmpty(serverName) && Client.Base.Resources.CommonData.CheckNewVersion(serverName))
                            return;

                        StartApplication();
                        return;
                    }));
        }

        private void StartApplication()
        {
            // From here on, closing the main window ends the application.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            var mainWindow = new MainWindow();
            Application.Current.MainWindow = mainWindow;
            Application.Current.MainWindow.Show();
        }
    }
}
