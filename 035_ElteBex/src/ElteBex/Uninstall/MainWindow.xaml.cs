/*
 * Runs the uninstall wizard window. On the first Next click it reads the setup script and builds a
 * file worker. It then lists the other installed applications and either shows a tab asking the
 * user to close the running ones or starts the uninstall. The uninstall runs on a thread-pool
 * thread. UpdateStepInfo and Add2Log carry progress back to the UI thread and append it to the
 * view model's Log and DetailLog. When the work ends the window switches to the Finish or error
 * tab, and selecting either tab writes the detail log to a file. The view model's InProcess flag
 * blocks closing until CloseWizard clears it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using CustomElements.Extensions;
using ElteBex.Api;
using ElteBex.Api.Files;
using ElteBex.Api.Install;
using ElteBex.Api.Utils;
using static ElteBex.Api.Visual.Delegates;
using ElteBex.ThreadWork;
using ElteBex.Uninstall.Vm;
using ElteBex.Utils;

namespace ElteBex.Uninstall
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window {
	#region private vars
		/// <summary>
		/// Перегрузка в конструкторе запрещена
		/// </summary>
		private bool _inited;
		/// <summary>
		/// View model taken from the DataContext at load and shared by every handler; the
		/// background uninstall also writes its reboot flags directly.
		/// </summary>
		private MainVm VmMain {get;set;}
		/// <summary>
		/// Read on the first Next click; RunUpdate passes it to the runner and takes the
		/// application name from it for the registry removal.
		/// </summary>
		private MainScript _mainScript;
		private FileWorker _fileWorker;
		/// <summary>
		/// Paths of the installed applications, excluding this executable's own path.
		/// </summary>
		private string[] _allApps;
		/// <summary>
		/// Processes running from _allApps; refreshed before and after each attempt to kill them.
		/// </summary>
		private Process[] _allRunning;
	#endregion

	#region constructor
		public MainWindow()
		{
			IconHelper.HideIconTrue(this);
			InitializeComponent();
		}
	#endregion

	#region main window

	/// <summary>
	/// начальная инициализация после загрузки окна
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
		private void MainWindowOnLoaded(object sender, RoutedEventArgs e)
		{
			// Loaded can be raised more than once for a window, so the flag keeps this setup to
			// the first time.
			if (_inited) return;
			_inited = true;

			Title = "Universal Office CPR Enterprise Uninstall";

			// Setting InProcess here makes the title-bar close button do nothing until CloseWizard
			// runs; if the DataContext is not a MainVm, VmMain stays null.
			VmMain = DataContext as MainVm;
			if (VmMain != null)
				VmMain.InProcess = true;
		}

		private void MainWindowOnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is cancelled while InProcess is true, so every exit must go through
			// CloseWizard, which clears it first.
			e.Cancel = VmMain.InProcess;
		}

		/// <summary>
		/// Установка вкладки по тегу
		/// </summary>
		/// <param name="tag"></param>
		private void SetTabByTag(TabTagEnum tag)
		{
			// Selection is marshalled to the UI thread because RunUpdate calls this from the
			// worker. Tags go through Convert.ToInt32, so a string tag "3" matches enum value 3;
			// if no tab matches, the current tab stays.
			ThreadManager.ExecuteInDispatcherThread(() =>
			{
				try
				{
					var tab = MainTabControl.Items.OfType<TabItem>().FirstOrDefault(t => Convert.ToInt32(t.Tag) == (int)tag);
					if (tab == null) return;
					tab.IsSelected = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			});
		}

		/// <summary>
		/// вызов нотификации "Please wait"
		/// </summary>
		private void ProgressShow()
		{
			WaitingBox.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// скрыть нотификацию "Please wait"
		/// </summary>
		private void ProgressHide()
		{
			WaitingBox.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// при включении-выключении нотификации "Please wait" - старт/стоп анимации
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainWaitCanvasOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var isVisible = (bool)e.NewValue;
			var storyboard = Resources["WaitStoryboard"] as Storyboard;
			if (storyboard == null) return;
			// Remove stops and detaches the storyboard so the animation does not keep running
			// while the overlay is hidden; Begin starts it again from the beginning.
			if (isVisible)
				storyboard.Begin();
			else
				storyboard.Remove();
		}
	#endregion

	#region utils

		/// <summary>
		/// закрыть диалог
		/// </summary>
		private void CloseWizard(bool success = false)
		{
			// Cleared before Close so the Closing handler does not cancel the close.
			VmMain.InProcess = false;
			if (success)
			{
				// The cleaner and the optional restart run only on the success path, which is the
				// Finish button; RestartNow comes from the runner's reboot flag.
				Service.RunCleaner(Constants.UniversalCprPath);
				if (VmMain.RestartNow)
					Shutdown.Restart(5);
			}
			Close();
		}

		/// <summary>
		/// запись детальной информации включая ошибки в файл
		/// </summary>
		private void SaveDetailLog()
		{
			// Errors are appended after three line breaks and an "Error report:" header, and only
			// when there are any. A write failure is shown to the user but not rethrown.
			var text = VmMain.DetailLog;
			if (!string.IsNullOrEmpty(VmMain.Errors))
				text += Environment.NewLine + Environment.NewLine + Environment.NewLine + "Error report:" + Environment.NewLine + VmMain.Errors;
			try
			{
				if (!Directory.Exists("C:\\Temp\\"))
					Directory.CreateDirectory("C:\\Temp\\");
				File.WriteAllText(Constants.UoUnInstallLogFilePath, text, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				Service.ErrorMessage(ex.Message, "Update Wizard");
			}
		}

		/// <summary>
		/// обновить прогрессбар
		/// </summary>
		/// <param name="stepName"></param>
		/// <param name="maxProgress"></param>
		private void UpdateStepInfo(string stepName, int maxProgress)
		{
			// Starts a new step. Log is cleared, and the progress bar shows only when maxProgress
			// > 0, so ("Ending", 0) hides it. DetailLog "a" becomes "a", a line break, then "*****
			// Ending *****" and a line break, which leaves a blank line between steps.
			ThreadManager.ExecuteInDispatcherThread(() =>
			{
				VmMain.CurrStep = stepName + "...";
				VmMain.Log = string.Empty;
				VmMain.StepWithProgress = maxProgress > 0;
				VmMain.ProgressCount = 0;
				VmMain.ProgressMax = maxProgress;
				if(!string.IsNullOrEmpty(VmMain.DetailLog))
					VmMain.DetailLog += Environment.NewLine;
				else
					VmMain.DetailLog = string.Empty;
				VmMain.DetailLog += "***** " + stepName + " *****" + Environment.NewLine;
			}
			);
		}

		/// <summary>
		/// обновить прогрессбар
		/// </summary>
		/// <param name="posProgress"></param>
		private void UpdateProgress(int posProgress)
		{
			ThreadManager.ExecuteInDispatcherThread(() => VmMain.ProgressCount = posProgress);
		}

		/// <summary>
		/// увеличить значение прогрессбара
		/// </summary>
		/// <param name="count"></param>
		private void IncreaseProgress(int count = 1)
		{
			// Adds to the current count instead of setting it, so the runner can report progress
			// one item at a time.
			ThreadManager.ExecuteInDispatcherThread(() => VmMain.ProgressCount += count);
		}

		/// <summary>
		/// добавить сообщение в лог
		/// </summary>
		/// <param name="message"></param>
		/// <param name="alsoDetail"></param>
		private void Add2Log(string message, bool alsoDetail = false)
		{
			ThreadManager.ExecuteInDispatcherThread(() =>
			{
				// The "s" format stamps each line as yyyy-MM-ddTHH:mm:ss; the same stamped text
				// goes to both logs.
				var stampedMessage = $"{DateTime.Now:s}: {message}";
				if (!string.IsNullOrEmpty(VmMain.Log))
					VmMain.Log += Environment.NewLine;
				else
					VmMain.Log = string.Empty;
				VmMain.Log += stampedMessage;
				// The per-step Log always gets the message; DetailLog gets it only when alsoDetail
				// is true.
				if (!alsoDetail) return;
				if (!string.IsNullOrEmpty(VmMain.DetailLog))
					VmMain.DetailLog += Environment.NewLine;
				else
					VmMain.DetailLog = string.Empty;
				VmMain.DetailLog += stampedMessage;
			});
		}
	#endregion

	#region tabControl handlers
		private void Tab1NextButtonOnClick(object sender, RoutedEventArgs e)
		{
			// Answering no closes the whole wizard rather than staying on the first tab.
			if (!Service.Confirm("Are you sure you want to remove Universal Office CPR Enterprise from your computer?", ""))
			{
				CloseWizard(false);
				return;
			}

			VmMain.IsServer = MainVm.MyApp.IsServer;
			_mainScript = MainScript.Read(Constants.UoInstallXmlSetupFileFilePath, true);
			VmMain.Copyright = $"Copyright (C) 2001-{DateTime.Today.Year} Pelterel Software Inc.";
			_fileWorker = new FileWorker(VmMain.IsServer, _mainScript, Constants.UnzipInstallPath);
			// The uninstaller's own executable is left out by a case-insensitive path compare, so
			// it is never listed as an application the user must close.
			_allApps = FileWorker.GetApplications().Where(app => !string.Equals(app, Assembly.GetExecutingAssembly().Location, StringComparison.InvariantCultureIgnoreCase)).ToArray();
			_allRunning = FileWorker.GetAppRunning(_allApps);
			// если есть запущенные приложения - переходим на вкладку закрытия приложений
			// иначе - на вкладку работы по деинсталяции
			if (_allRunning.Any())
			{
				// Process names are shown one per line on the close-applications tab.
				VmMain.RunnedApps = string.Join(Environment.NewLine, _allRunning.Select(p => Path.GetFileName(p.ProcessName)));
				SetTabByTag(TabTagEnum.CheckApps);
				return;
			}
			RunUpdate();
		}

		private void Tab1CancelButtonOnClick(object sender, RoutedEventArgs e)
		{
			if (Service.Confirm("Are you sure you want to terminate the Uninstall Wizard ?", ""))
			{
				CloseWizard(false);
			}
		}

		private void TabChErrCancelButtonOnClick(object sender, RoutedEventArgs e)
		{
			CloseWizard(false);
		}

		private void Tab4NextButtonOnClick(object sender, RoutedEventArgs e)
		{
			// The list is read again because the user may have closed some applications since the
			// tab was shown. Each remaining process is killed with a one-second pause after it.
			_allRunning = FileWorker.GetAppRunning(_allApps);
			try
			{
				foreach (var process in _allRunning)
				{
					process.Kill();
					Thread.Sleep(1000);
				}
			}
			catch (Exception ex)
			{
				// The first failed kill stops the loop; the user sees the message and stays on
				// this tab with the list refreshed, so pressing Next retries.
				MessageBox.Show(UpdateUtils.InnerMessage(ex));
				_allRunning = FileWorker.GetAppRunning(_allApps);
				if (_allRunning.Any())
				{
					VmMain.RunnedApps = string.Join(Environment.NewLine, _allRunning.Select(p => Path.GetFileName(p.ProcessName)));
				}
				// еще не закрылись?
				return;
			}
			_allRunning = FileWorker.GetAppRunning(_allApps);
			// Any process still running keeps the wizard on this tab; the uninstall starts only
			// when none are left.
			if (_allRunning.Any())
			{
				VmMain.RunnedApps = string.Join(Environment.NewLine, _allRunning.Select(p => Path.GetFileName(p.ProcessName)));
				// еще не закрылись?
				return;
			}
			RunUpdate();
		}

		private void TabErrCancelButtonOnClick(object sender, RoutedEventArgs e)
		{
			CloseWizard(false);
		}


		private void TabFinishButtonOnClick(object sender, RoutedEventArgs e)
		{
			CloseWizard(true);
		}

		/// <summary>
		/// при смене вкладки переводим курсор в контрол - чтобы по ендеру можно было выполнить дефолт
		/// фокус назначается соответственно для вкладок с ошибками, всегда показанными и финишной страницы
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainTabControlOnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Ignores selection changes raised before the window is loaded or with no new item;
			// Handled stops the routed event from bubbling further.
			if (!IsLoaded || e.AddedItems == null || e.AddedItems.Count == 0) return;
			if (!(e.AddedItems[0] is TabItem tab)) return;
			e.Handled = true;

			try
			{
				// The tag must be a numeric string here; any other tag throws and is swallowed, so
				// no log is saved and focus is not moved.
				var tag = int.Parse((string)tab.Tag);
				switch (tag)
				{
					case (int)TabTagEnum.UpdateError:
						// Both end tabs save the log, so the file is written whether the uninstall
						// succeeded or failed.
						SaveDetailLog();
						TabErrCancelButton.Focus();
						break;
					case (int)TabTagEnum.Finish:
						SaveDetailLog();
						TabFinishButton.Focus();
						break;
				}
			}
			catch
			{
			}
		}
	#endregion

	#region Update
		/// <summary>
		/// Запуск
		/// </summary>
		private void RunUpdate()
		{
			// The working tab and the wait overlay are shown on the UI thread before the work is
			// queued to the thread pool.
			SetTabByTag(TabTagEnum.WorkUpdating);
			ProgressShow();
			ThreadPool.QueueUserWorkItem((obj) =>
			{
				var errors = new System.Collections.Generic.List<string>();
				try
				{
					var runner = new UninstallRunner();
					// The runner reports steps and messages through the two callbacks, collects
					// non-fatal errors in the list, and returns through nr whether a reboot is
					// needed.
					var res = runner.RunUninstall(_mainScript, VmMain.IsServer, UpdateStepInfo, Add2Log, errors,out var nr);
					if (res)
					{
						// The registry uninstall entry is removed only after a successful run,
						// under a fixed name when the script or its AppName is null. A failure
						// here only adds to errors and still leads to the Finish tab.
						if (!RegisterHelper.DelUninstall(_mainScript?.AppName ?? "Universal Office CPR Enterprise", out var error))
						{
							errors.Add(error);
						}
						// A needed reboot is also scheduled by default; CloseWizard acts on
						// RestartNow.
						VmMain.NeedReboot = nr;
						VmMain.RestartNow = nr;
					}
					UpdateStepInfo("Ending", 0);
					ThreadManager.ExecuteInDispatcherThread(() =>
					{
						// Errors is overwritten only when the list is non-empty, so earlier text
						// is kept otherwise.
						if(errors.Any())
							VmMain.Errors = string.Join(Environment.NewLine, errors);
						ProgressHide();
						SetTabByTag(res ? TabTagEnum.Finish : TabTagEnum.UpdateError);
					});
				}
				catch (Exception ex)
				{
					ThreadManager.ExecuteInDispatcherThread(() =>
					{
						if (errors.Any())
							VmMain.Errors = string.Join(Environment.NewLine, errors);
						// The exception's message is added to both Errors and DetailLog, and the
						// wizard always goes to the error tab.
						VmMain.Errors += Environment.NewLine + UpdateUtils.InnerMessage(ex);
						VmMain.DetailLog += Environment.NewLine + UpdateUtils.InnerMessage(ex);
						SetTabByTag(TabTagEnum.UpdateError);
						ProgressHide();
					});
				}
			});
		}
	#endregion
	}
}
