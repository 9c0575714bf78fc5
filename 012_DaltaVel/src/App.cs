/*
 * Starts the WPF application from command-line arguments: user, password, then an optional server
 * name and database name, then an optional special start method with its arguments.
 * Application_Startup may exit early for a new version, may show a splash dialog, and then runs
 * LoginAndStart on a pool task. LoginAndStart selects the database description and logs the user
 * in, then queues all UI work through Dispatcher.BeginInvoke, either to StartApplication or to a
 * login dialog. StartApplication opens the main window, or calls a named static method on
 * SpecialStart.StartMethods. Unhandled dispatcher exceptions are logged and shown, and then the
 * application shuts down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Client.Base.ConfigurationModel;
using Module = Client.Base.ConfigurationModel.Module;
using Client.Base.Dialogs;
using System.IO;
using NLog;
using System.Reflection;
using System.Configuration;
using Veldenia.Models;
using DaltaVel.Resources;

namespace DaltaVel
{
    public partial class App
    {
        public static readonly Logger Log = LogManager.GetLogger("App");
        private const string ParameterErrorCaption = "Command parameters Error";
        private StartDialog _startDialog;
        /// <summary>
        /// Holds a single module named by CommonData.AppId; the same list is passed to SetUser and
        /// to LoginDialog.
        /// </summary>
        private readonly List<Module> _moduleConfigs = new List<Module> { new Module { Name = CommonData.AppId } };

        public App()
        {
            FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
            // Attach to the unhandled exception event.
            Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            Exception exception = dispatcherUnhandledExceptionEventArgs.Exception;
            // A FileNotFoundException is reported as is; any other exception reports its inner
            // exception if there is one. A null message becomes "" so both the log line and the
            // message box get a string.
            string extendedEfMessage = (exception is FileNotFoundException filterOfException ? filterOfException.ExtendedEfMessage() : (exception.InnerException ?? exception).ExtendedEfMessage()) ?? "";
            Log?.Fatal("UnhandledException '" + exception.GetType().Name + "': " + extendedEfMessage);
            extendedEfMessage.ErrorMessage("Unhandled Exception '" + exception.GetType().Name + "'");
            Current?.Shutdown(); // exit
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var arg = Environment.GetCommandLineArgs().ToList();
            arg.RemoveAt(0); // remove application name
            // args[2] is the server name, or an empty string when fewer than three arguments are
            // given; a true result stops startup before any login.
            if (Client.Base.Resources.CommonData.CheckNewVersion(arg.Count >= 3 ? arg[2] : string.Empty)) return;
            // A missing HideSplashScreen setting counts as not "true", so the splash is shown; the
            // comparison ignores case.
            var showSplashScreen = (ConfigurationManager.AppSettings["HideSplashScreen"] ?? string.Empty).ToLower() != "true";
            // The splash appears only when a user and password are given, because otherwise the
            // login dialog is shown instead.
            if ((arg.Count > 1) & showSplashScreen)
            {
                _startDialog = new StartDialog();
                _startDialog.Show();
            }
            // The login runs off the UI thread, so every UI action inside LoginAndStart is queued
            // through the Dispatcher.
            Task mainTask = new Task(LoginAndStart);
            mainTask.Start();
        }

        private void LoginAndStart()
        {
            var args = Environment.GetCommandLineArgs().ToList();
            args.RemoveAt(0); // remove application name
            // With exactly three arguments, the first description whose server name matches,
            // ignoring case, is chosen; for "u p SRV1" a ServerName of "srv1" matches.
            if (args.Count == 3)
            {
                CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName.ToLower() == args[2].ToLower());
                if (CommonData.SelectedDbDescription == null)
                {
                    // The error is shown and the application shut down on the UI thread; the
                    // return skips the login entirely.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CommonData.ErrorMessage("The ServerName specified as args[2] (" + args[2] + ") is not valid", ParameterErrorCaption);
                        Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                        Current.Shutdown();
                    }));
                    return;
                }
            }
            // With four or more arguments, both the server name and the database name must match
            // the same description.
            if (args.Count >= 4)
            {
                CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName.ToLower() == args[2].ToLower() &&
                                                                                                     item.DatabaseName.ToLower() == args[3].ToLower());
                if (CommonData.SelectedDbDescription == null)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CommonData.ErrorMessage("The ServerName or DatabaseName specified as args[2] (" + args[2] + ") or args[3] (" + args[3] + ") is not valid", ParameterErrorCaption);
                        Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                        Current.Shutdown();
                    }));
                    return;
                }
            }
            if (args.Count >= 2)
            {
                bool badUserPassword;
                // SetUser either returns an error or leaves its result in CommonData.User;
                // badUserPassword only selects the text when no user and no error result.
                var error = Client.Base.Resources.CommonData.SetUser(args[0], args[1], _moduleConfigs, out badUserPassword);
                if (error != null)
                    Dispatcher.BeginInvoke(new Action(() => error.ErrorMessage(5)));
                else if (CommonData.User == null)
                    Dispatcher.BeginInvoke(new Action(() => (badUserPassword ? "Invalid user name or password!" : "You don't have permission to access eBroadcast.").ErrorMessage("Access denied")));
            }
            if (CommonData.User != null)
            {
                Dispatcher.BeginInvoke(new Action(StartApplication));
            }
            else
            {
                // Reached when no login arguments were given or the login failed, so the user can
                // still log in by dialog.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _startDialog?.Stop(Current);
                    _startDialog = null;
                    // Explicit shutdown stops the application from ending when the splash or the
                    // modal dialog, as the last open window, closes.
                    Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    var loginDialog = new LoginDialog(CommonData.AppId, _moduleConfigs);
                    loginDialog.ShowDialog();
                    if (CommonData.User == null)
                    {
                        Current.Shutdown();
                    }
                    else
                    {
                        var serverName = CommonData.SelectedDbDescription.ServerName;
                        // The version is checked against the server chosen in the dialog; if the
                        // check returns true, the main window is not opened.
                        if (!string.IsNullOrEmpty(serverName) && Client.Base.Resources.CommonData.CheckNewVersion(serverName)) return;
                        StartApplication();
                    }
                }));
            }
        }

        private void StartApplication()
        {
            CommonData.SetPrivileges();
            _startDialog?.Stop(Current);
            _startDialog = null;
            var args = Environment.GetCommandLineArgs().ToList();
            // These args still include the application name, so five or fewer means no special
            // start method was given.
            if (args.Count <= 5)
            {
                // Closing the main window now ends the application.
                Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                var main = new MainWindow();
                main.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                main.ViewModel = new ViewModels.MainViewModel(main);
                Current.MainWindow = main;
                Current.MainWindow.Show();
                return;
            }
            args.RemoveRange(0, 5); // remove application name and user parameters
            var methodName = args[0];
            // Only a public static method whose name matches exactly is found.
            var startMethodInfo = typeof(SpecialStart.StartMethods).GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if (startMethodInfo == null)
            {
                CommonData.ErrorMessage("The method \"" + methodName + "\" specified as args[5] is not implemented", ParameterErrorCaption);
                Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Current.Shutdown();
                return;
            }
            args.RemoveAt(0); // remove method name
            var param = new List<object>(args);
            // The method receives typeof(MainWindow) and then the remaining strings; "u p srv db
            // Open 42" calls Open(typeof(MainWindow), "42").
            param.Insert(0, typeof(MainWindow));
            try
            {
                startMethodInfo.Invoke(null, param.ToArray());
            }
            catch (TargetInvocationException tie)
            {
                new Exception("The special start method \"" + methodName + "\" throw exception:", tie).ErrorMessage("The start application error", 8);
                Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Current.Shutdown();
            }
            catch (Exception e)
            {
                new Exception("Parameters of method \"" + methodName + "\" specified as args[6]...arg[n] are wrong", e).ErrorMessage(ParameterErrorCaption, 5);
                Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Current.Shutdown();
            }
        }
    }
}
