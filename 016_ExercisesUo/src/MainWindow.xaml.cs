/*
 * The main application window, which names the validation group its controls belong to and holds
 * the view model that App assigns. It also has static helpers that show or clear the wait cursor
 * from any thread. They go through the UI Dispatcher synchronously, so each call returns only
 * after the cursor has changed.
 */
using System.Windows;
using System.Windows.Input;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Validation.Management;

namespace Exercises.Uo
{
	public partial class MainWindow : IValidationGroupContainer
	{
		public string ValidationGroup
		{
			get { return "MainWindowValidationGroup"; }
		}
		public MainWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Backs the ViewModel property so it can be bound in XAML.
		/// </summary>
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(AbstractViewModel), typeof(MainWindow));
		public static void WaitBegin()
		{
			Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.Wait; });
		}
		public static void WaitEnd()
		{
			Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = null; });
		}

		public AbstractViewModel ViewModel
		{
			get { return (AbstractViewModel)GetValue(ViewModelProperty); }
			set { SetValue(ViewModelProperty, value); }
		}
	}
}
