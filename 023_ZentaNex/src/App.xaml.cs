using Client.Base.ConfigurationModel;
using Client.Base.Dialogs;
using Client.Base.Modules.AbstractLayer;
using Client.Base.Resources;
using NLog;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Veldenia.Models;
using ZentaNex.Resources;
using ZentaNex.ViewModels;
using CommonData = ZentaNex.Resources.CommonData;
using Module = Client.Base.ConfigurationModel.Module;

namespace ZentaNex
{
  public class App : Application
  {
    public static readonly Logger Log = LogManager.GetLogger("App");
    private const string parameterErrorCaption = "Command parameters Error";
    private List<Module> _moduleConfigs;
    private StartDialog _startDialog;

    public GlobalSettings.Module SettingsModule { get; private set; }

    public bool MultiWindowMode { get; } = (ConfigurationManager.AppSettings[nameof (MultiWindowMode)] ?? string.Empty).ToLower() != "false";

    private readonly IEnumerable<AbstractModule> _modules = new List<AbstractModule>();

    public App()
    {
      FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
      Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(OnDispatcherUnhandledException);
    }

    private void OnDispatcherUnhandledException(
      object sender,
      DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
    {
      Exception exception = dispatcherUnhandledExceptionEventArgs.Exception;
      App.Log?.Fatal("UnhandledException '" + exception.GetType().Name + "': " + (exception.InnerException ?? exception).ExtendedEfMessage());
      CommonData.ErrorMessage((exception.InnerException ?? exception).ExtendedEfMessage(), "Unhandled Exception '" + exception.GetType().Name + "'");
      Application.Current?.Shutdown();
    }

    public void StartModule(AbstractModule module)
    {
      Application.Current.ShutdownMode = ShutdownMode.OnLastWindowClose;
      ModuleWindow moduleWindow = Application.Current.Windows.OfType<ModuleWindow>().FirstOrDefault(item => item.ViewModel?.Module == module);
      if (moduleWindow == null)
      {
        moduleWindow = new ModuleWindow();
        moduleWindow.ViewModel = new ModuleViewModel(moduleWindow, module);
        moduleWindow.Show();
      }
      else
        moduleWindow.Activate();
    }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      List<string> arguments = Environment.GetCommandLineArgs().ToList();
      arguments.RemoveAt(0);
      bool showSplashScreen = (ConfigurationManager.AppSettings["HideSplashScreen"] ?? string.Empty).ToLower() != "true";
      if (arguments.Count > 1 & showSplashScreen)
      {
        this._startDialog = new StartDialog();
        this._startDialog.Show();
      }
      Task task = new Task(this.LoginAndStart);
      task.ContinueWith((Action<Task>) (t => this.Dispatcher.BeginInvoke(new Action(() => { throw t.Exception; }))), TaskContinuationOptions.OnlyOnFaulted);
      task.Start();
    }

    private void LoginAndStart()
    {
      ModuleSection configSection = ConfigurationManager.GetSection("ModuleSettings") as ModuleSection;
      if (configSection == null)
        throw new Exception("The <ModuleSettings> section must be assigned in the config file");
      this._moduleConfigs = configSection.Modules.OfType<Module>().ToList();
      List<string> arguments = Environment.GetCommandLineArgs().ToList();
      arguments.RemoveAt(0);
      if (arguments.Count == 3)
      {
        CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName.ToLower() == arguments[2].ToLower());
        if (CommonData.SelectedDbDescription == null)
        {
          this.Dispatcher.BeginInvoke(new Action(() =>
          {
            CommonData.ErrorMessage("The ServerName specified as args[2] is not valid", "Command parameters Error");
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Application.Current.Shutdown();
          }));
          return;
        }
      }
      if (arguments.Count >= 4)
      {
        CommonData.SelectedDbDescription = CommonData.DbDescriptions.FirstOrDefault(item => item.ServerName.ToLower() == arguments[2].ToLower() && item.DatabaseName.ToLower() == arguments[3].ToLower());
        if (CommonData.SelectedDbDescription == null)
        {
          this.Dispatcher.BeginInvoke(new Action(() =>
          {
            CommonData.ErrorMessage("The ServerName or DatabaseName specified as args[2] or args[3] is not valid", "Command parameters Error");
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Application.Current.Shutdown();
          }));
          return;
        }
      }
      if (arguments.Count >= 2)
      {
        Exception exception = Client.Base.Resources.CommonData.SetUser(arguments[0], arguments[1], this._moduleConfigs, out bool badUserPassword);
        if (exception != null)
        {
          this.Dispatcher.BeginInvoke(new Action(() => CommonData.ErrorMessage(exception, 5)));
        }
        else if (CommonData.User == null)
        {
          this.Dispatcher.BeginInvoke(new Action(() => CommonData.ErrorMessage(badUserPassword ? "Invalid user name or password!" : "You don't have permission to access " + CommonData.AppId + ".", "Access denied")));
        }
      }
      if (CommonData.User != null)
        this.Dispatcher.BeginInvoke(new Action(this.StartApplication));
      else
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          this._startDialog?.Stop(Application.Current);
          this._startDialog = null;
          Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
          new LoginDialog(CommonData.AppId, this._moduleConfigs).ShowDialog();
          if (CommonData.User == null)
            Application.Current.Shutdown();
          else
            this.StartApplication();
        }));
    }

    private void StartApplication()
    {
      this.LoadModules();
      List<Module> availableModules = CommonData.AvailableModules.ToList();
      this._startDialog?.Stop(Application.Current);
      this._startDialog = null;
      if (!this._modules.Any())
      {
        this.Shutdown();
      }
      else
      {
        List<string> arguments = Environment.GetCommandLineArgs().ToList();
        if (arguments.Count <= 5)
        {
          Module startModuleInfo = availableModules.FirstOrDefault(module => module.Name == CommonData.User.EdtDefaultModule) ?? availableModules.FirstOrDefault(module => module.Name == "HCAI") ?? availableModules.FirstOrDefault();
          AbstractModule startModule = this._modules.FirstOrDefault(module => module.Name == startModuleInfo?.Name) ?? this._modules.FirstOrDefault();
          if (this.MultiWindowMode)
          {
            this.StartModule(CommonData.IsUserManagementRequired(startModule?.Name) ? this.SettingsModule : startModule);
          }
          else
          {
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow mainWindow = new MainWindow();
            mainWindow.ViewModel = new MainViewModel(mainWindow) { SelectedModule = startModule };
            Application.Current.MainWindow = mainWindow;
            Application.Current.MainWindow.Show();
          }
        }
        else
        {
          arguments.RemoveRange(0, 5);
          string methodName = arguments[0];
          MethodInfo methodInfo = this._modules.FirstOrDefault(m =>
          {
            MemberInfo[] memberInfoArray = m.StartMethodsType.FindMembers(MemberTypes.Method, BindingFlags.Static | BindingFlags.Public, new MemberFilter(App.DelegateToSearchCriteria), methodName);
            return memberInfoArray != null && memberInfoArray.Length != 0;
          })?.StartMethodsType.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public);
          if (methodInfo == null)
          {
            CommonData.ErrorMessage("The method \"" + methodName + "\" specified as args[5] is not implemented", "Command parameters Error");
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Application.Current.Shutdown();
          }
          else
          {
            arguments.RemoveAt(0);
            List<object> methodArguments = new List<object>(arguments);
            methodArguments.Insert(0, typeof (MainWindow));
            try
            {
              methodInfo.Invoke(null, methodArguments.ToArray());
            }
            catch (TargetInvocationException ex)
            {
              CommonData.ErrorMessage(new Exception("The special start method \"" + methodName + "\" throw exception:", ex), "The start application error", 8);
              Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
              Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
              CommonData.ErrorMessage(new Exception("Parameters of method \"" + methodName + "\" specified as args[6]...arg[n] are wrong", ex), "Command parameters Error", 5);
              Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
              Application.Current.Shutdown();
            }
          }
        }
      }
    }

    private void LoadModules()
    {
      this.SettingsModule = new GlobalSettings.Module("Settings");
      this.SettingsModule.SetDescription("Module settings");
      ((List<AbstractModule>) AbstractModule.Instances).Remove(this.SettingsModule);
      List<AbstractModule> modules = (List<AbstractModule>) this._modules;
      foreach (Module availableModule in CommonData.AvailableModules)
      {
        try
        {
          AbstractModule instance = Activator.CreateInstance(Assembly.LoadFrom(availableModule.Assembly).GetType(availableModule.Type), availableModule.Name) as AbstractModule;
          instance?.SetDescription(availableModule.Description);
          modules.Add(instance);
        }
        catch (Exception ex)
        {
          CommonData.ErrorMessage(ex, "Error loading module", 5);
        }
      }
    }

    private static bool DelegateToSearchCriteria(MemberInfo objMemberInfo, object objSearch) => objMemberInfo.Name == objSearch.ToString();

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent() => this.Startup += new StartupEventHandler(this.Application_Startup);

    [STAThread]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public static void Main()
    {
      App app = new App();
      app.InitializeComponent();
      app.Run();
    }
  }
}
