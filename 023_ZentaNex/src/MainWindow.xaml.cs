using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Validation.Management;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace ZentaNex
{
  public class MainWindow : Window, IMainViewModelContainer, IValidationGroupContainer, IComponentConnector
  {
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof (AbstractMainViewModel), typeof (MainWindow), null);
    private bool _contentLoaded;

    public string ValidationGroup => "MainWindowValidationGroup";

    public MainWindow() => this.InitializeComponent();

    public static void WaitBegin() => Application.Current.Dispatcher.Invoke((Action) (() => Mouse.OverrideCursor = Cursors.Wait));

    public static void WaitEnd() => Application.Current.Dispatcher.Invoke((Action) (() => Mouse.OverrideCursor = null));

    public AbstractMainViewModel ViewModel
    {
      get => (AbstractMainViewModel) this.GetValue(MainWindow.ViewModelProperty);
      set => this.SetValue(MainWindow.ViewModelProperty, value);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Application.LoadComponent(this, new Uri("/Universal eClaims;component/mainwindow.xaml", UriKind.Relative));
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target) => this._contentLoaded = true;
  }
}
