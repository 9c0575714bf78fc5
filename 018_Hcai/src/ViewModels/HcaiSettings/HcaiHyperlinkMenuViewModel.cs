/*
 * Hosts the HCAI account settings screen as a hyperlink menu with three named commands, each of
 * which replaces CurrentViewModel with a fresh page view model. The constructor loads the view
 * template, subscribes the handlers, binds each command's enabled state to the current page, and
 * then runs one start command chosen by name. The handlers must be attached before that start
 * command runs, because a command changes the page only through its Executed handler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Hcai.Resources;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels.Settings;
using Client.Base.Converters;
using CustomElements.Commands;

namespace Hcai.ViewModels.HcaiSettings
{
	/// <summary>
	/// Represents HCAI Account Settings Hyper link view model .
	/// </summary>
	public class HcaiHyperlinkMenuViewModel : HyperlinkMenuViewModel
	{
		#region Construction

		/// <summary>
		/// HcaiHyperlinkMenuViewModel view model constructor.
		/// </summary>
		/// <param name="ownerWindow">Hcai Account Settings window.</param>
		/// <param name="hyperlinkMenuViewModelManager">Hyper link menu view model manager.</param>
		/// <param name="startCommandName">If not null this parameter specifies what command should be executed on startup.</param>
		public HcaiHyperlinkMenuViewModel(Window ownerWindow, IHyperlinkMenuViewModelManager hyperlinkMenuViewModelManager, string startCommandName = null) : base(ownerWindow, hyperlinkMenuViewModelManager)
		{

			ModelTemplate = ResourceHelper.GetViewModelTemplate(@"HcaiSettings/HcaiHyperLinkMenuView.xaml", "HcaiHyperLinkMenuViewTemplate");

			ConfigureHcaiCommand.Executed += ConnectCommand_Executed;
			UsersCommand.Executed += UsersCommand_Executed;
			DefaultModuleCommand.Executed += DefaultModuleCommand_Executed;
			// Each command's IsEnabled is bound to CurrentViewModel through
			// ObjectTypeToBooleanConverter, with a page type name as the parameter, so the state
			// is re-evaluated whenever the page changes; the bindings exist before the start
			// command runs.
			BindingOperations.SetBinding(ConfigureHcaiCommand, ModelCommand.IsEnabledProperty,
							 new Binding("CurrentViewModel")
							 {
								 Source = this,
								 Converter = new ObjectTypeToBooleanConverter(),
								 ConverterParameter = "ConnectionViewModel"
							 });
			BindingOperations.SetBinding(UsersCommand, ModelCommand.IsEnabledProperty,
							 new Binding("CurrentViewModel")
							 {
								 Source = this,
								 Converter = new ObjectTypeToBooleanConverter(),
								 ConverterParameter = "UsersViewModel"
							 });
			BindingOperations.SetBinding(DefaultModuleCommand, ModelCommand.IsEnabledProperty,
							 new Binding("CurrentViewModel")
							 {
								 Source = this,
								 Converter = new ObjectTypeToBooleanConverter(),
								 ConverterParameter = "DefaultModuleViewModel"
							 });

			// A null name falls back to the account details page.
			if (startCommandName == null)
				startCommandName = "ConfigureHcaiCommand";

			switch (startCommandName)
			{
				// The account details and users pages open only when their CommonData flag is set;
				// otherwise, or for an unrecognised name, nothing runs and CurrentViewModel keeps
				// what the base constructor left.
				case "ConfigureHcaiCommand":
					if (CommonData.ConfigureHcaiAccountEnabled)
						ConfigureHcaiCommand.Execute(null);
					break;

				case "UsersCommand":
					if (CommonData.ManageUsersEnabled)
						UsersCommand.Execute(null);
					break;

				// This case has no flag check, unlike the other two.
				case "DefaultModuleCommand":
					DefaultModuleCommand.Execute(null);
					break;
			}
		}
		#endregion //Construction

		#region Command
		/// <summary>
		/// HCAI Users administration command
		/// </summary>
		public NamedModelCommand UsersCommand { get; private set; } = new NamedModelCommand
		{
			Name = "Users"
		};

		/// <summary>
		/// Default module selection command
		/// </summary>
		public NamedModelCommand DefaultModuleCommand { get; private set; } = new NamedModelCommand
		{
			Name = "Default module"
		};

		/// <summary>
		/// Opens the account details (connection) page through ConnectCommand_Executed.
		/// </summary>
		public NamedModelCommand ConfigureHcaiCommand { get; private set; } = new NamedModelCommand
		{
			Name = "HCAI account details"
		};
		#endregion //Command

		#region Event handlers
		/// <summary>
		/// Each handler builds a new page with this menu as its owner, so running a command again
		/// discards the previous page instance instead of reusing it.
		/// </summary>
		private void ConnectCommand_Executed(object sender, DoWorkEventArgs e)
		{
			CurrentViewModel = new ConnectionViewModel(OwnerWindow, this);
		}
		private void UsersCommand_Executed(object sender, DoWorkEventArgs e)
		{
			CurrentViewModel = new UsersViewModel(OwnerWindow, this);
		}

		private void DefaultModuleCommand_Executed(object sender, DoWorkEventArgs e)
		{
			CurrentViewModel = new DefaultModuleViewModel(OwnerWindow, this);
		}
		#endregion //Event handlers
	}
}
