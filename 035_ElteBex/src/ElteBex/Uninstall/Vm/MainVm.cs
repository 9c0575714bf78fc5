/*
 * Holds the uninstall wizard's bindable state. Each settable property stores its backing field and
 * raises a change notification by name through the base class, so the XAML bindings refresh. The
 * window changes these values from its handlers and from the background uninstall.
 */
using System.Windows;
using ElteBex.Vm;

namespace ElteBex.Uninstall.Vm
{
	public class MainVm: VMBase{

		#region common
			/// <summary>
			/// The running application cast to App, or null if it is another type; new hides a
			/// member of the same name in VMBase.
			/// </summary>
			public new static App MyApp => Application.Current as App;
		#endregion

		#region properties
			private string _log;
			private bool _inProcess;
			private string _checkErrors;

			private string _runnedApps;
			private string _currStep;
			private string _errors;

			private bool _isServer;
			private bool _stepWithProgress;
			private int _progressMax;
			private int _progressCount;
			private string _detailLog;
			private bool _needReboot;
			private bool _restartNow;

			private string _copyright;
		#endregion
		#region common properties
			/// <summary>
			/// While true the window cancels every close request; it is set at load and cleared
			/// only when the wizard closes.
			/// </summary>
			public bool InProcess
			{
				get => _inProcess;
				set
				{
					_inProcess = value;
					NotifyPropertyChanged("InProcess"); 
				}
			}

			public string CheckErrors {
				get => _checkErrors;
				set
				{
					_checkErrors = value;
					NotifyPropertyChanged("CheckErrors");
				}
			}

			/// <summary>
			/// Newline-joined error messages from the uninstall; they are saved after the detail
			/// log under a header.
			/// </summary>
			public string Errors {
				get => _errors;
				set
				{
					_errors = value;
					NotifyPropertyChanged("Errors");
				}
			}

			/// <summary>
			/// запущенные приложения
			/// </summary>
			public string RunnedApps
			{
				get => _runnedApps;
				set
				{
					_runnedApps = value;
					NotifyPropertyChanged("RunnedApps");
				}
			}

			/// <summary>
			/// текущий шаг
			/// </summary>
			public string CurrStep {
				get => _currStep;
				set
				{
					_currStep = value;
					NotifyPropertyChanged("CurrStep");
				}
			}

			/// <summary>
			/// нужен прогресс-бар для шага
			/// </summary>
			public bool StepWithProgress {
				get => _stepWithProgress;
				set
				{
					_stepWithProgress = value;
					NotifyPropertyChanged("StepWithProgress");
				}
			}

			/// <summary>
			/// максимальное значение прогрессбара
			/// </summary>
			public int ProgressMax {
				get => _progressMax;
				set
				{
					_progressMax = value;
					NotifyPropertyChanged("ProgressMax");
				}
			}

			/// <summary>
			/// текущее значение прогрессбара
			/// </summary>
			public int ProgressCount {
				get => _progressCount;
				set
				{
					_progressCount = value;
					NotifyPropertyChanged("ProgressCount");
				}
			}

			/// <summary>
			/// лог
			/// </summary>
			public string Log {
				get => _log;
				set
				{
					_log = value;
					NotifyPropertyChanged("Log");
				}
			}

			/// <summary>
			/// Accumulates step headers and selected messages across the whole run, then is written
			/// to the log file.
			/// </summary>
			public string DetailLog {
				get => _detailLog;
				set
				{
					_detailLog = value;
					NotifyPropertyChanged("DetailLog");
				}
			}

		#endregion

		#region set properties
			/// <summary>
			/// is server or station
			/// </summary>
			public bool IsServer {
				get => _isServer;
				set
				{
					_isServer = value;
					NotifyPropertyChanged("IsServer");
				}
			}

			/// <summary>
			/// Нужна перезагрузка
			/// </summary>
			public bool NeedReboot
			{
				get => _needReboot;
				set
				{
					_needReboot = value;
					NotifyPropertyChanged("NeedReboot");
				}
			}

			/// <summary>
			/// Выполнить перезагрузку
			/// </summary>
			public bool RestartNow
			{
				get => _restartNow;
				set
				{
					_restartNow = value;
					NotifyPropertyChanged("RestartNow");
				}
			}

			/// <summary>
			/// копирайт
			/// </summary>
			public string Copyright
			{
				get => _copyright;
				set
				{
					_copyright = value;
					NotifyPropertyChanged("Copyright");
				}
			}

		#endregion
	}
}
