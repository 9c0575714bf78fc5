/*
 * Starts the WPF client by logging in from command-line arguments or a login dialog, then opening
 * the main window. Application_Startup checks the version and may show a start dialog, then runs
 * LoginAndStart on a background task. Because that task is off the UI thread, every message,
 * dialog and window it causes is queued back through the Dispatcher. The start dialog, the module
 * list and the login state in CommonData are shared across these steps. StartApplication always
 * runs last, on the UI thread, and closes the start dialog before showing MainWindow.
 */
#region + Using Directives

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Client.Base.ConfigurationModel;
using Client.Base.Dialogs;
using Exercises.Uo.Resources;
using Exercises.Uo.ViewModels;
using NLog;
using Veldenia.Models;
using Module = Client.Base.ConfigurationModel.Module;

#endregion

namespace Exercises.Uo
{
	public partial class App
	{
		public static readonly Logger Log = LogManager.GetLogger("App");

		private const string ParameterErrorCaption = "Command parameters Error";

		private StartDialog _startDialog;
		/// <summary>
		/// A single module entry named after the application id; SetUser and LoginDialog both
		/// receive it.
		/// </summary>
		private readonly List<Module> _moduleConfigs = new List<Module> {new Module { Name = CommonData.AppId}};

		public App()
		{
			// WPF only accepts this compatibility flag before it is first used, so it is set in
			// the constructor before any window or TextBox exists.
			FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
			Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
		}

		private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
		{
			var e = dispatcherUnhandledExceptionEventArgs.Exception;
			// The inner exception's message is preferred when there is one. The outer exception's
			// type name is still used in the log line and the dialog caption.
			Log?.Fatal("UnhandledException '" + e.GetType().Name + "': " + ((e.InnerException ?? e).ExtendedEfMessage()));
			CommonData.ErrorMessage((e.InnerException ?? e).ExtendedEfMessage(), "Unhandled Exception '" + e.GetType().Name + "'");
			Current?.Shutdown();
		}

		#region - ShowStartWindow For Fast Starting And Command-Line Arguments Processing -

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			// Dropping element zero, the executable path, leaves the user name at index 0 and the
			// password at index 1. The server name sits at index 2 and the database name at index
			// 3.
			var args = Environment.GetCommandLineArgs().ToList(); args.RemoveAt(0);
			// A true result ends startup here, before any dialog or login task is created.
			if (Client.Base.Resources.CommonData.CheckNewVersion(args.Count >= 3 ? args[2] : string.Empty)) return;

			// Any casing of "true" in HideSplashScreen hides the start dialog. A missing setting
			// becomes an empty string and so shows it.
			bool showSplashScreen = (ConfigurationManager.AppSettings["HideSplashScreen"] ?? string.Empty).ToLower() != "true";
			// The start dialog only appears when at least a user name and password were passed.
			if (args.Count > 1 && showSplashScreen)
			{
				_startDialog = new StartDialog();
				_startDialog.Show();
			}

			// Runs the login on a worker thread so the UI thread stays free to show the start
			// dialog.
			var task = new Task(LoginAndStart);
			task.Start();
		}

		private void LoginAndStart()
		{
			var args = Environment.GetCommandLineArgs().ToList(); args.RemoveAt(0);

			if (args.Count == 3)
			{
				// With exactly three arguments, only the server name is matched, ignoring case.
				CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName.ToLower() == args[2].ToLower());
				if (CommonData.SelectedDbDescription == null)
				{
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						CommonData.ErrorMessage("The ServerName specified as args[2] is not valid", ParameterErrorCaption);
						Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
						Current.Shutdown();
					}));
					return;
				}
			}

			if (args.Count >= 4)
			{
				// With four or more arguments, the server name is compared exactly and the
				// database name ignoring case.
				CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName == args[2] && item.DatabaseName.ToLower() == args[3].ToLower());
				if (CommonData.SelectedDbDescription == null)
				{
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						CommonData.ErrorMessage("The ServerName or DatabaseName specified as args[2] or args[3] is not valid", ParameterErrorCaption);
						Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
						Current.Shutdown();
					}));
					return;
				}
			}

			if (args.Count >= 2)
			{
				// A failed or refused login only queues a message. CommonData.User stays null, so
				// the code falls through to the login dialog below.
				var error = Client.Base.Resources.CommonData.SetUser(args[0], args[1], _moduleConfigs, out var badUserPassword);
				if (error != null)
				{
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						CommonData.ErrorMessage(error, 5);
					}));
				}
				else if (CommonData.User == null)
				{
					this.Dispatcher.BeginInvoke(new Action(() => { CommonData.ErrorMessage(badUserPassword ? "Invalid user name or password!" : "You don't have permission to access " + CommonData.AppId + ".", "Access denied"); }));
				}
			}

			// A successful command-line login skips the dialog and goes straight to
			// StartApplication on the UI thread.
			if (CommonData.User != null) { this.Dispatcher.BeginInvoke(new Action(StartApplication)); return; }

			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				_startDialog?.Stop(Current);
				_startDialog = null;
				// The login dialog is briefly the only window. This mode keeps WPF from shutting
				// down when that dialog closes.
				Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

				var loginDialog = new LoginDialog(CommonData.AppId, _moduleConfigs);
				loginDialog.ShowDialog();

				if (CommonData.User == null) { Current.Shutdown(); return; }

				// After a dialog login, the selected server name is passed to CheckNewVersion. A
				// true result stops the startup without showing the main window.
				var latestVersion = CommonData.SelectedDbDescription.ServerName;
				if (!string.IsNullOrEmpty(latestVersion))
				{
					if (Client.Base.Resources.CommonData.CheckNewVersion(latestVersion)) return;
				}

				StartApplication();
			}));
		}

		private void StartApplication()
		{
			_startDialog?.Stop(Current);
			_startDialog = null;
			var args = Environment.GetCommandLineArgs().ToList();
			// The count still includes the executable path. For example, exe, user, password,
			// server and database make five and are accepted, while a sixth argument shows the
			// error.
			if (args.Count <= 5)
			{
				// From here on, closing the main window ends the application.
				Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
				var window = new MainWindow
				{
					WindowStartupLocation = WindowStartupLocation.CenterScreen
				};
				window.ViewModel = new MainViewModel(window);
				Current.MainWindow = window;
				Current.MainWindow.Show();
			}
			else
			{
				CommonData.ErrorMessage("Invalid argument count!", ParameterErrorCaption);
				Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
				Current.Shutdown();
			}
		}
		#endregion

		private void AppOnExit(object sender, ExitEventArgs e)
		{
			CommonData.CloseDocumentLauncher();
		}
	}
}
