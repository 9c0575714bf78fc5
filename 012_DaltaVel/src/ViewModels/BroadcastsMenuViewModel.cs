/*
 * Drives a broadcasts submenu where five named commands each set BroadcastStatus and replace the
 * child view model with one built for that status. Each command's IsEnabled is bound to
 * BroadcastStatus through ValueTypeToBooleanConverter, with a parameter string naming the state
 * that command selects, so enabling follows the current state. The constructor first wires the
 * handlers and bindings, then loads the view template, and last runs one start command chosen by
 * name, so a recognised start name opens the menu with its child already in place.
 */
using System.Windows;
using System.Windows.Data;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using DaltaVel.Converters;
using Client.Base.Converters;
using DaltaVel.Models;
using DaltaVel.Resources;

namespace DaltaVel.ViewModels
{
    public class BroadcastsMenuViewModel : HyperlinkMenuViewModel 
    {
        #region BroadcastStatus

        /// <summary>
        /// Defaults to Dashboard, the same state the constructor selects when no start name is
        /// given; an unrecognised start name leaves this default in place with no child view model
        /// created.
        /// </summary>
        public static readonly DependencyProperty BroadcastStatusProperty = DependencyProperty.Register(
            nameof(BroadcastStatus), typeof(BroadcastViewState), typeof(BroadcastsMenuViewModel),
            new PropertyMetadata(BroadcastViewState.Dashboard));

        public BroadcastViewState BroadcastStatus
        {
            get { return (BroadcastViewState)GetValue(BroadcastStatusProperty); }
            set { SetValue(BroadcastStatusProperty, value); }
        }

        #endregion
        /// <summary>
        /// These Name values are not what the constructor's start switch compares; that switch
        /// matches the property names, such as "DraftsCommand".
        /// </summary>
        public NamedModelCommand DashboardCommand { get; private set; } = new NamedModelCommand() { Name = "Dashboard" };                     
        public NamedModelCommand DraftsCommand { get; private set; } = new NamedModelCommand() { Name = "Drafts" };                      
        public NamedModelCommand ScheduledCommand { get; private set; } = new NamedModelCommand() { Name = "Scheduled" };                      
        public NamedModelCommand CompletedCommand { get; private set; } = new NamedModelCommand() { Name = "Completed" };                      
        /// <summary>
        /// Named "Processing" and selecting BroadcastViewState.Processing, so its Name, converter
        /// parameter and state agree even though the property is called UnCompletedCommand.
        /// </summary>
        public NamedModelCommand UnCompletedCommand { get; private set; } = new NamedModelCommand() { Name = "Processing" };                      


        public BroadcastsMenuViewModel(Window ownerWindow, IHyperlinkMenuViewModelManager hyperlinkMenuViewModelManager, string startCommandName = null)
            : base(ownerWindow, hyperlinkMenuViewModelManager)
        {
            // Handlers are attached before the start switch below so that executing the start
            // command reaches them.
            DashboardCommand.Executed += DashboardCommand_Executed;
            DraftsCommand.Executed += DraftsCommand_Executed;
            ScheduledCommand.Executed +=ScheduledCommand_Executed;
            CompletedCommand.Executed +=CompletedCommand_Executed;
            UnCompletedCommand.Executed += UnCompletedCommand_Executed;


            // The converter receives the current BroadcastStatus and the string "Dashboard", and
            // its result drives IsEnabled; the binding re-evaluates whenever BroadcastStatus
            // changes. The other four bindings repeat this with their own state name.
            BindingOperations.SetBinding(DashboardCommand, ModelCommand.IsEnabledProperty, new Binding(nameof(BroadcastStatus))
            {
                Source = this,
                Converter = new ValueTypeToBooleanConverter(),
                ConverterParameter = "Dashboard"
            });

            // The parameter is "Draft", the enum member name, not the command's Name "Drafts".
            BindingOperations.SetBinding(DraftsCommand, ModelCommand.IsEnabledProperty, new Binding(nameof(BroadcastStatus))
            {
                Source = this,
                Converter = new ValueTypeToBooleanConverter(),
                ConverterParameter = "Draft"
            });

            BindingOperations.SetBinding(ScheduledCommand, ModelCommand.IsEnabledProperty, new Binding(nameof(BroadcastStatus))
            {
                Source = this,
                Converter = new ValueTypeToBooleanConverter(),
                ConverterParameter = "Scheduled"
            });

            BindingOperations.SetBinding(CompletedCommand, ModelCommand.IsEnabledProperty, new Binding(nameof(BroadcastStatus))
            {
                Source = this,
                Converter = new ValueTypeToBooleanConverter(),
                ConverterParameter = "Completed"
            });

            BindingOperations.SetBinding(UnCompletedCommand, ModelCommand.IsEnabledProperty, new Binding(nameof(BroadcastStatus))
            {
                Source = this,
                Converter = new ValueTypeToBooleanConverter(),
                ConverterParameter = "Processing"
            });


            ModelTemplate = ResourceHelper.GetViewModelTemplate("Broadcasts/BroadcastsMenuView.xaml", "BroadcastsMenuViewTemplate");

            // A null start name falls back to the dashboard. For example, "ScheduledCommand" runs
            // ScheduledCommand, while a name with no case, such as "Scheduled", runs nothing.
            switch (startCommandName ?? nameof(DashboardCommand))
            {
                case nameof(DashboardCommand):
                    DashboardCommand.Execute(null);
                    break;
                case nameof(DraftsCommand):
                    DraftsCommand.Execute(null);
                    break;
                case nameof(ScheduledCommand):
                    ScheduledCommand.Execute(null);
                    break;
                case nameof(CompletedCommand):
                    CompletedCommand.Execute(null);
                    break;
                case nameof(UnCompletedCommand):
                    UnCompletedCommand.Execute(null);
                    break;
            }
        }

        /// <summary>
        /// The dashboard gets its own view model type with no status argument, while the other four
        /// handlers share BroadcastsViewModel.
        /// </summary>
        private void DashboardCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BroadcastStatus = BroadcastViewState.Dashboard;
            CurrentViewModel = new BroadcastsDashboardViewModel(OwnerWindow, this);
        }

        private void DraftsCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Status is set before construction because the new BroadcastsViewModel receives
            // BroadcastStatus as an argument; swapping the two lines would pass the previous
            // state.
            BroadcastStatus = BroadcastViewState.Draft;
            CurrentViewModel = new BroadcastsViewModel(OwnerWindow, BroadcastStatus, this);
        }
        private void ScheduledCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BroadcastStatus = BroadcastViewState.Scheduled;
            CurrentViewModel = new BroadcastsViewModel(OwnerWindow, BroadcastStatus, this);
        }
        private void CompletedCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BroadcastStatus = BroadcastViewState.Completed;
            CurrentViewModel = new BroadcastsViewModel(OwnerWindow, BroadcastStatus, this);
        }
        private void UnCompletedCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BroadcastStatus = BroadcastViewState.Processing;
            CurrentViewModel = new BroadcastsViewModel(OwnerWindow, BroadcastStatus, this);
        }
    }
}
