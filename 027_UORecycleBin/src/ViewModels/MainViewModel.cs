/*
 * Drives the main window by swapping the child view model shown in it in response to command
 * executions from a commands model. Setting ServiceCommand moves the Executed subscriptions from
 * the old commands model to the new one, then selects a starting command: settings or deleted
 * files, depending on CommonData.ShowSettingsOnStart. Each Executed handler clears the other
 * group's selection and creates the matching child view model. Replacing CurrentViewModel disposes
 * the previous one, and the owner window's Closing event disposes the last one.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CustomElements.Commands;
using UO_Recycle_Bin.Models;
using UO_Recycle_Bin.Resources;
using UO_Recycle_Bin.ViewModels.AbstractLayer;

namespace UO_Recycle_Bin.ViewModels
{
	public class MainViewModel : AbstractViewModel, IViewModelManager
	{
		/// <summary>
		/// The change callback disposes the replaced child, so each new assignment releases the
		/// previous view model.
		/// </summary>
		public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register("CurrentViewModel", typeof(AbstractAssociatedViewModel), typeof(MainViewModel), new PropertyMetadata(delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(e.OldValue as AbstractAssociatedViewModel)?.Dispose();
		}));

		public static readonly DependencyProperty ServiceCommandProperty = DependencyProperty.Register("ServiceCommand", typeof(RecycleBinCommandsModel), typeof(MainViewModel), new PropertyMetadata(delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MainViewModel mainViewModel = d as MainViewModel;
			if (mainViewModel == null)
			{
				return;
			}
			RecycleBinCommandsModel oldCommandsModel = e.OldValue as RecycleBinCommandsModel;
			// Detaching the old model's commands first keeps a replaced commands model from still
			// calling into this view model.
			if (oldCommandsModel != null)
			{
				foreach (LabeledModelCommand command in oldCommandsModel.Commands)
				{
					command.Executed -= mainViewModel.ValueCommand_Executed;
				}
				foreach (IconModelCommand systemCommand in oldCommandsModel.SystemCommands)
				{
					systemCommand.Executed -= mainViewModel.SystemCommand_Executed;
				}
			}
			RecycleBinCommandsModel newCommandsModel = e.NewValue as RecycleBinCommandsModel;
			if (newCommandsModel == null)
			{
				return;
			}
			foreach (LabeledModelCommand command in newCommandsModel.Commands)
			{
				command.Executed += mainViewModel.ValueCommand_Executed;
			}
			foreach (IconModelCommand systemCommand in newCommandsModel.SystemCommands)
			{
				systemCommand.Executed += mainViewModel.SystemCommand_Executed;
			}
			// When no label matches, the ?? fallback takes the first command, or null if the list
			// is empty.
			if (CommonData.ShowSettingsOnStart)
			{
				newCommandsModel.CurrentSystemCommand = newCommandsModel.SystemCommands.FirstOrDefault((IconModelCommand item) => item.Label.Equals(RecycleBinCommandsModel.SystemOparations.Settings)) ?? newCommandsModel.SystemCommands.FirstOrDefault();
			}
			else
			{
				newCommandsModel.CurrentCommand = newCommandsModel.Commands.FirstOrDefault((LabeledModelCommand item) => item.Label.Equals(RecycleBinCommandsModel.RecycleBinStatus.DeletedFiles)) ?? newCommandsModel.Commands.FirstOrDefault();
			}
		}));

		public Window OwnerWindow { get; }

		public AbstractAssociatedViewModel CurrentViewModel
		{
			get
			{
				return (AbstractAssociatedViewModel)GetValue(CurrentViewModelProperty);
			}
			set
			{
				SetValue(CurrentViewModelProperty, value);
			}
		}

		public RecycleBinCommandsModel ServiceCommand
		{
			get
			{
				return (RecycleBinCommandsModel)GetValue(ServiceCommandProperty);
			}
			set
			{
				SetValue(ServiceCommandProperty, value);
			}
		}

		public MainViewModel(Window ownerWindow)
		{
			OwnerWindow = ownerWindow;
			// Disposes the active child view model when the window starts closing.
			OwnerWindow.Closing += delegate
			{
				base.Dispatcher.Invoke(delegate
				{
					CurrentViewModel?.Dispose();
				});
			};
			// This assignment runs the ServiceCommandProperty callback, which wires the handlers
			// and picks the initial command during construction.
			ServiceCommand = new RecycleBinCommandsModel();
			base.CurrentTemplate = ResourceHelper.GetViewModelTemplate("MainView.xaml", "MainViewTemplate");
		}

		private bool IsProceedFurtherProcess()
		{
			return true;
		}

		private void ValueCommand_Executed(object sender, DoWorkEventArgs e)
		{
			if (!IsProceedFurtherProcess())
			{
				base.Dispatcher.BeginInvoke((Action)delegate
				{
					ServiceCommand.CurrentCommand = null;
				});
				return;
			}
			// Clearing the system selection keeps only one of the two command groups selected.
			ServiceCommand.CurrentSystemCommand = null;
			// Only DeletedFiles creates a view model; any other status leaves CurrentViewModel
			// unchanged.
			switch ((RecycleBinCommandsModel.RecycleBinStatus)e.Argument)
			{
			case RecycleBinCommandsModel.RecycleBinStatus.DeletedFiles:
				CurrentViewModel = new DeletedFilesViewModel(this);
				break;
			}
		}

		private void SystemCommand_Executed(object sender, DoWorkEventArgs e)
		{
			// Choosing Settings again while the current child is not idle returns early, so its
			// running work is not disposed.
			if ((RecycleBinCommandsModel.SystemOparations)ServiceCommand.CurrentSystemCommand.Label == RecycleBinCommandsModel.SystemOparations.Settings && CurrentViewModel != null && CurrentViewModel.State != ViewModelState.idle)
			{
				return;
			}
			if (!IsProceedFurtherProcess())
			{
				base.Dispatcher.BeginInvoke((Action)delegate
				{
					ServiceCommand.CurrentSystemCommand = ServiceCommand.SystemCommands.FirstOrDefault((IconModelCommand item) => (RecycleBinCommandsModel.SystemOparations)item.Label == RecycleBinCommandsModel.SystemOparations.Settings);
				});
				return;
			}
			// Clears the value-command selection, the same way value commands clear the system
			// selection.
			ServiceCommand.CurrentCommand = null;
			if ((RecycleBinCommandsModel.SystemOparations)e.Argument == RecycleBinCommandsModel.SystemOparations.Settings)
			{
				CurrentViewModel = new SettingsMenuViewModel(this, null);
			}
		}
	}
}
