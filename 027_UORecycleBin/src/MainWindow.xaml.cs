using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using CustomElements.Validation.Management;
using UO_Recycle_Bin.Resources;
using UO_Recycle_Bin.ViewModels;

namespace UO_Recycle_Bin
{
	public class MainWindow : global::System.Windows.Window, CustomElements.Validation.Management.IValidationGroupContainer, global::System.Windows.Markup.IComponentConnector
	{
		private bool _contentLoaded;

		public string ValidationGroup
		{
			get
			{
				return UO_Recycle_Bin.Resources.CommonData.AppId;
			}
		}

		public IViewModelManager ViewModelManager { get; private set; }

		public MainWindow()
		{
			InitializeComponent();
			ViewModelManager = new MainViewModel(this);
			DataContext = ViewModelManager;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!this._contentLoaded)
			{
				this._contentLoaded = true;
				global::System.Uri resourceLocator = new global::System.Uri("/UO Recycle Bin;component/mainwindow.xaml", global::System.UriKind.Relative);
				global::System.Windows.Application.LoadComponent(this, resourceLocator);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			this._contentLoaded = true;
		}
	}
}
