/*
 * Hosts the Hcai workspace. It wires handlers to the create, value and system commands of one
 * HcaiCommandsModel, and swaps CurrentViewModel when a value or system command runs. A value
 * command opens an invoice view for the queue passed as its argument. A system command opens the
 * settings, bulk synchronize or audit trail view. Before a view whose inner view model is not idle
 * is replaced, the user is asked to discard changes, and on refusal the previous selection is put
 * back through the dispatcher.
 */
using Pelterel.HcaiPms.Client.Models.Uo;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using Hcai.Models;
using Hcai.Resources;
using Hcai.SpecialStart;
using Hcai.ViewModels.AuditTrail;
using Hcai.ViewModels.HcaiInvoices;
using Hcai.ViewModels.HcaiSettings;
using Hcai.ViewModels.SynchronizeStatus;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Client.Base.Models.AbstractLayer;
using Client.Base.Modules.AbstractLayer;
using Client.Base.ViewModels;
using Pelterel.HcaiPms.Client.Enums;
using System.Windows.Controls;

namespace Hcai
{
	/// <summary>
	/// Contains main workspace of Hcai, displays when Hcai Section selected
	/// </summary>
	public class Module : AbstractModule
	{
		#region Properties

		/// <summary>
		/// Returns an instance of this module
		/// </summary>
		public static AbstractModule Instance
		{
			// Returns the first entry in the shared AbstractModule.Instances list whose runtime
			// type is exactly Module, so a subclass instance is not matched. Returns null when
			// none is registered.
			get
			{
				return (from item in AbstractModule.Instances
						where item.GetType() == typeof(Module)
						select item).FirstOrDefault();
			}
		}

		public override AbstractViewModel CurrentViewModel
		{
			get
			{
				return _currentViewModel;
			}
			protected set
			{
				// Assigning the same reference does nothing, so PropertyChanged is raised only
				// when the view model actually changes.
				if (_currentViewModel == value)
					return;

				_currentViewModel = value;
				RaisePropertyChanged("CurrentViewModel");
			}
		}

		public override AbstractServiceModel ServiceCommandModel
		{
			get
			{
				return _serviceCommandModel;
			}
		}

		public override Type StartMethodsType
		{
			get
			{
				return typeof(StartMethods);
			}
		}

		public override string ViewTemplateAddress
		{
			get { return ResourceHelper.ViewTemplateAddress; }
		}
		#endregion

		#region Fields

		private AbstractViewModel _currentViewModel = null;
		private readonly HcaiCommandsModel _serviceCommandModel = new HcaiCommandsModel();
		/// <summary>
		/// Holds the last accepted value command. ValueCommand_Executed compares against it to skip
		/// repeats, and RestoreOldCommand puts it back. It is cleared by system commands and by
		/// Deinitialize.
		/// </summary>
		private LabeledModelCommand _oldServiceCommand = null;
		#endregion

		#region Methods

		public Module(string name)
			: base(name)
		{
			WindowIcon = new BitmapImage(new Uri("pack://application:,,,/Hcai;component/Resources/Images/Icons/hcai-icon.png", UriKind.RelativeOrAbsolute));
			TitleImage = new BitmapImage(new Uri("/Hcai;component/Resources/Images/Icons/hcai-icon-white.png", UriKind.Relative));
			ToolbarImage = new BitmapImage(new Uri("/Hcai;component/Resources/Images/Icons/hcai-gray.png", UriKind.Relative));
			ToolbarSelectedImage = new BitmapImage(new Uri("/Hcai;component/Resources/Images/Icons/hcai-icon.png", UriKind.Relative));
			// The handlers are attached once per command. The command model is readonly, so these
			// subscriptions stay with the only command set this module uses.
			foreach (LabeledModelCommand createCommand in _serviceCommandModel.CreateCommands)
			{
				createCommand.Executed += CreateCommand_Executed;
			}
			foreach (LabeledModelCommand command in _serviceCommandModel.Commands)
			{
				command.Executed += ValueCommand_Executed;
			}
			foreach (IconModelCommand command in _serviceCommandModel.SystemCommands)
			{
				command.Executed += SystemCommand_Executed;
			}
		}

		public override void Initialize(ITableOfContentViewModelManager tableOfContentViewModelManager)
		{
			base.Initialize(tableOfContentViewModelManager);

			// Settings is selected only when CommonData.ShowSettingsOnStart is set and a Settings
			// system command exists. Otherwise the value command labeled HcaiQueue.Rp is selected,
			// or null if no label matches.
			var systemCommand = ServiceCommandModel.SystemCommands.FirstOrDefault(item => (HcaiCommandsModel.SystemOperations)item.Label == HcaiCommandsModel.SystemOperations.Settings);
			if (CommonData.ShowSettingsOnStart && systemCommand != null)
			{
				ServiceCommandModel.CurrentSystemCommand = systemCommand;
			}
			else
			{
				ServiceCommandModel.CurrentCommand = ServiceCommandModel.Commands.FirstOrDefault(item => item.Label.Equals(Pelterel.HcaiPms.Client.Enums.HcaiQueue.Rp));
			}
			// After the Settings branch, this records whatever CurrentCommand already held.
			_oldServiceCommand = ServiceCommandModel.CurrentCommand;
		}

		public override void Deinitialize()
		{
			base.Deinitialize();
			_oldServiceCommand = null;
			ResetSelectedCommand(true);
		}

		public void ResetSelectedCommand(bool full)
		{
			// When full is false, only the two selections are cleared and the current view stays
			// alive.
			if (full)
			{
				CurrentViewModel?.Dispose();
				CurrentViewModel = null;
			}

			ServiceCommandModel.CurrentCommand = null;
			ServiceCommandModel.CurrentSystemCommand = null;
		}

		public void RestoreSelectedCommand()
		{
			ServiceCommandModel.CurrentCommand = _oldServiceCommand;
		}

		private bool IsProceedFurtherProcess()
		{
			// The manager supplies the prompt text, so without an AbstractViewModel manager the
			// switch proceeds without asking.
			var moduleManager = ViewModelManager as AbstractViewModel;

			if (moduleManager == null)
			{
				return true;
			}

			// Only a HyperlinkMenuViewModel whose inner view model is not idle counts as pending
			// work. Every other case returns true without a prompt.
			var currentViewModel = CurrentViewModel as HyperlinkMenuViewModel;

			if (currentViewModel?.CurrentViewModel == null)
			{
				return true;
			}

			if (currentViewModel.CurrentViewModel.State == TableOfContentsViewModel.ViewModelState.idle)
			{
				return true;
			}

			var action = MessageBox.Show(moduleManager.DiscardChangesMessage, moduleManager.DiscardChangesHeader, MessageBoxButton.YesNo, MessageBoxImage.Question);
			// Yes means discard and continue. No keeps the current view.
			return (action == MessageBoxResult.Yes);
		}

		private void CreateCommand_Executed(object sender, DoWorkEventArgs e)
		{
		}

		private void ValueCommand_Executed(object sender, DoWorkEventArgs e)
		{
			// Reselecting the remembered command changes nothing.
			if (ServiceCommandModel.CurrentCommand == _oldServiceCommand)
			{
				return;
			}

			// If the user keeps the changes, the previous value command is queued on the
			// dispatcher, so it is restored after this handler returns.
			if (!IsProceedFurtherProcess())
			{
				((IHyperlinkMenuViewModelManager)ViewModelManager).Dispatcher.BeginInvoke(new Action(RestoreOldCommand));
				return;
			}

			(CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel?.Locker?.Unlock();
			(CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel?.ModificationListener?.StopListening();
			// Teardown runs in this order: the inner view releases its lock, stops listening, then
			// the view is disposed.
			CurrentViewModel?.Dispose();
			CurrentViewModel = null;
			ServiceCommandModel.CurrentSystemCommand = null;
			if (ServiceCommandModel.CurrentCommand != null)
			{
				// The queue arrives as e.Argument and is cast directly.
				var invoice = (HcaiQueue)e.Argument;
				CurrentViewModel = new HcaiInvoicesViewModel(this, ((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager, invoice);
			}
			// This is stored even when null, which resets the repeat check.
			_oldServiceCommand = ServiceCommandModel.CurrentCommand;
		}

		private void SystemCommand_Executed(object sender, DoWorkEventArgs e)
		{
			// Selecting Settings while the inner view is not idle is ignored without a prompt, and
			// the current view is kept. Other system operations reach the prompt below.
			if ((HcaiCommandsModel.SystemOperations)ServiceCommandModel.CurrentSystemCommand.Label == HcaiCommandsModel.SystemOperations.Settings)
			{
				if ((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel != null)
				{
					if (((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.State != TableOfContentsViewModel.ViewModelState.idle)
					{
						return;
					}
				}
			}

			if (!IsProceedFurtherProcess())
			{
				((IHyperlinkMenuViewModelManager)ViewModelManager).Dispatcher.BeginInvoke(new Action(SelectSettingsCommand));
				return;
			}
			// After the user agrees, a non-idle inner view runs its DiscardCommand with a null
			// parameter before disposal.
			if ((CurrentViewModel as HyperlinkMenuViewModel)?.CurrentViewModel != null)
			{
				if (((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.State != TableOfContentsViewModel.ViewModelState.idle)
				{
					((HyperlinkMenuViewModel)CurrentViewModel).CurrentViewModel.DiscardCommand.Execute(null);
				}
			}

			CurrentViewModel?.Dispose();
			CurrentViewModel = null;
			ServiceCommandModel.CurrentCommand = null;
			_oldServiceCommand = null;
			// For example, SynchronizeBulk builds a SynchronizeBulkViewModel. An unlisted value
			// returns with CurrentViewModel left null.
			switch ((HcaiCommandsModel.SystemOperations)e.Argument)
			{
				case HcaiCommandsModel.SystemOperations.Settings:
					CurrentViewModel = new HcaiHyperlinkMenuViewModel(((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager, null);
					break;
				case HcaiCommandsModel.SystemOperations.SynchronizeBulk:
					CurrentViewModel = new SynchronizeBulkViewModel(((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager);
					break;
				case HcaiCommandsModel.SystemOperations.AuditTrail:
					CurrentViewModel = new AuditTrailViewModel(((IHyperlinkMenuViewModelManager)ViewModelManager)?.OwnerWindow, ViewModelManager);
					break;
				default: return;
			}
		}
		#endregion

		private void RestoreOldCommand()
		{
			ServiceCommandModel.CurrentCommand = _oldServiceCommand;
		}
		/// <summary>
		/// Queued on refusal in SystemCommand_Executed. It selects the Settings system command, or
		/// null if the model has none.
		/// </summary>
		private void SelectSettingsCommand()
		{
			ServiceCommandModel.CurrentSystemCommand = ServiceCommandModel.SystemCommands.FirstOrDefault(item => (HcaiCommandsModel.SystemOperations)item.Label == HcaiCommandsModel.SystemOperations.Settings);
		}
	}
}
