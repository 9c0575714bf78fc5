/*
 * Starts the WPF client: on startup it reads command-line arguments (login, password, server name,
 * database name), may show a splash dialog, then runs login on a background task. That task picks
 * a database description and signs the user in through the shared CommonData. It hands every UI
 * step back to the dispatcher, either to start the main window or to show a login dialog. Any
 * dispatcher exception that reaches the handler is logged, shown and ends the application.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Client.Base.ConfigurationModel;
using Client.Base.Dialogs;
using NLog;
using TxTemplateLibrary.Resources;
using TxTemplateLibrary.ViewModels;
using Veldenia.Models;
using Application = System.Windows.Application;

namespace TxTemplateLibrary
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    /// <summary>
    /// Caption for every argument-validation message box shown by LoginAndStart and
    /// StartApplication.
    /// </summary>
    private const string ParameterErrorCaption = "Command parameters Error";
    /// <summary>
    /// Splash dialog, created only when Application_Startup decides to show it; both the
    /// login-dialog branch and StartApplication stop and clear it, and the null-conditional call
    /// makes a second stop a no-op.
    /// </summary>
    private StartDialog _startDialog;
    /// <summary>
    /// Module list passed both to CommonData.SetUser and to LoginDialog, so both sign-in paths
    /// check access against the same module.
    /// </summary>
    private readonly List<Module> _moduleConfigs = new List<Module>
    {
      new Module {Name = "TxTemplateLibrary"}
    };

    /// <summary>Our logger.</summary>
    /// <remarks>For now, just use the preferences files and defaults. If we need to, we can inject.</remarks>
    public static readonly Logger Log = LogManager.GetLogger("App");
    /// <summary>When we use the LoginDialog to get the user, make it visible but we don't use these for further checks.</summary>
    public static string UserLogin;
    /// <summary>When we use the LoginDialog to get the user, make it visible but we don't use these for further checks.</summary>
    public static string UserPassword;

    /// <summary>
    /// Initializes a new instance of the <see cref="App" /> class.
    /// </summary>
    public App()
    {
      // Set in the constructor, before any window or TextBox exists.
      FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false; // Required for .NET Framework 4.6+

      // Registered on the current application so exceptions raised in dispatcher callbacks,
      // including those queued by LoginAndStart, go to OnDispatcherUnhandledException.
      Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
    }

    void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs
                dispatcherUnhandledExceptionEventArgs)
    {
      var ex = dispatcherUnhandledExceptionEventArgs.Exception;
      // A FileNotFoundException reports its own message; any other exception reports its inner
      // exception when there is one, otherwise itself; a null message becomes an empty string.
      string excepMsg = ex is System.IO.FileNotFoundException fnfe
        ? fnfe.ExtendedEfMessage() ?? ""
        : (ex.InnerException ?? ex).ExtendedEfMessage() ?? "";
      Log?.Fatal("UnhandledException '" + ex.GetType().Name + "': " + excepMsg);
      CommonData.ErrorMessage(excepMsg, "Unhandled Exception '" + ex.GetType().Name + "'");
      // After logging and showing the message, the application is shut down instead of continuing.
      Current?.Shutdown();
    }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      List<string> args = Environment.GetCommandLineArgs().ToList();
      // Drops the executable path, so args[0] is the login, args[1] the password and args[2] the
      // server name.
      args.RemoveAt(0);

      // With fewer than three arguments the server name is empty, and it is still passed to the
      // version check.
      string serverName = args.Count >= 3 ? args[2] : string.Empty;
      
      // Stop here if we are running another app version
      if (Client.Base.Resources.CommonData.CheckNewVersion(serverName)) return;

      string showSplashScreen = ConfigurationManager.AppSettings["HideSplashScreen"] ?? string.Empty;

      // Only the exact text "true" in any letter case hides the splash; a missing setting becomes
      // an empty string and keeps it.
      bool useSplashScreen = showSplashScreen.ToLower() != "true";

      // The splash appears only when at least login and password were passed, for example "user
      // pass" but not "user".
      if (args.Count > 1 & useSplashScreen)
      {
        _startDialog = new StartDialog();
        _startDialog.Show();
      }

      // Login runs on a thread-pool task so the UI thread stays free to show the splash; each UI
      // action below is queued with Dispatcher.BeginInvoke.
      Task taskLogin = new Task(LoginAndStart);
      taskLogin.Start();
    }

    private void LoginAndStart()
    {
      List<string> args = Environment.GetCommandLineArgs().ToList();

      // Same removal as in Application_Startup, so the indexes below match: 0 login, 1 password, 2
      // server, 3 database.
      args.RemoveAt(0);

      // check if the connection data specified in the arguments are valid
      if (args.Count == 3)
      {
        // With exactly three arguments only the server name is matched, ignoring case, and the
        // first match wins.
        CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName.ToLower() == args[2].ToLower());

        if (CommonData.SelectedDbDescription == null)
        {
          Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
          {
            // error message and shutdown
            CommonData.ErrorMessage("The ServerName specified as args[2] is not valid", ParameterErrorCaption);
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Current.Shutdown();
          }));

          return;
        }
      }

      if (args.Count >= 4)
      {
        // With four or more arguments the server name must match exactly while the database name
        // is compared ignoring case.
        CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName == args[2] && item.DatabaseName.ToLower() == args[3].ToLower());

        if (CommonData.SelectedDbDescription == null)
        {
          Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
          {
            // error message and shutdown
            CommonData.ErrorMessage("The ServerName or DatabaseName specified as args[2] or args[3] is not valid", ParameterErrorCaption);
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Current.Shutdown();
          }));

          return;
        }
      }

      // With only login and password supplied, the database description from the checks above
      // stays as it was before.
      if (args.Count >= 2)
      {
        UserLogin = args[0];
        UserPassword = args[1];

        // On failure SetUser returns an exception; when it returns none but leaves CommonData.User
        // null, badUserPassword chooses between the wrong-credentials text and the no-permission
        // text.
        Exception error = Client.Base.Resources.CommonData.SetUser(UserLogin, UserPassword, _moduleConfigs, out bool badUserPassword);

        if (error != null)
          Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => CommonData.ErrorMessage(error, 5)));
        else if (CommonData.User == null)
          Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => CommonData.ErrorMessage(
            badUserPassword ? "Invalid user name or password!" : $"You don't have permission to access {CommonData.AppId}.", "Access denied")));
      }

      // After a failed sign-in CommonData.User is still null, so the error message queued above
      // runs first and the login dialog follows.
      if (CommonData.User != null)
      {
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(StartApplication));
      }
      else
      {
        // popup Login dialog
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
        {
          _startDialog?.Stop(Current);
          _startDialog = null;

          // Switched to explicit shutdown before the splash and login dialog close, so closing
          // them does not end the application.
          Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

          LoginDialog loginDialog = new LoginDialog(CommonData.AppId, _moduleConfigs);

          loginDialog.ShowDialog();

          // Cancelling or failing the dialog leaves CommonData.User null and ends the application.
          if (CommonData.User == null)
            Current.Shutdown();
          else
          {
            // This assumes the login dialog has set SelectedDbDescription.
            string serverName = CommonData.SelectedDbDescription.ServerName;
            if (!string.IsNullOrEmpty(serverName))
              if (Client.Base.Resources.CommonData.CheckNewVersion(serverName)) return;

            StartApplication();
          }
        }));
      }
    }

    private void StartApplication()
    {
      _startDialog?.Stop(Current);
      _startDialog = null;

      // The executable path is kept here, so the count is one higher than in the other methods.
      List<string> args = Environment.GetCommandLineArgs().ToList();

      // Allows up to four user arguments: "exe login pass server db" gives five entries and opens
      // the window, while a sixth entry shows the argument-count error.
      if (args.Count <= 5) // Don't run multiple intances of this app when started from extension menu.
      {
        // From here on, closing the main window ends the application.
        Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

        MainWindow mainWindow = new MainWindow
        {
          WindowStartupLocation = WindowStartupLocation.CenterScreen
        };
        mainWindow.ViewModel = new MainViewModel(mainWindow);

        Current.MainWindow = mainWindow;

        Current.MainWindow.Show();
      }
      else
      {
        CommonData.ErrorMessage("Invalid argument count!", ParameterErrorCaption);
        Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        Current.Shutdown();
      }
    }

    private void AppOnExit(object sender, ExitEventArgs e)
    {
    }
  }
}
