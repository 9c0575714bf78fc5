/*
 * Settings menu that hosts one child view model at a time in CurrentViewModel and shows the
 * settings menu template. The constructor subscribes UsersCommand, binds its IsEnabled to
 * CurrentViewModel through a type converter, and then runs the start command, which creates a
 * UsersViewModel. Replacing CurrentViewModel disposes the previous child through the property
 * callback, and Dispose disposes the child still shown.
 */
using Client.Base.Converters;
using CustomElements.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using UO_Recycle_Bin.Models;
using UO_Recycle_Bin.Resources;
using UO_Recycle_Bin.ViewModels.AbstractLayer;

namespace UO_Recycle_Bin.ViewModels
{
    public class SettingsMenuViewModel : AbstractAssociatedViewModel
    {
        public Window OwnerWindow { get; }

        public NamedModelCommand UsersCommand { get; private set; } = new NamedModelCommand()
        { 
            Name = "Users"
        };

        public SettingsMenuViewModel(IViewModelManager viewModelManager, String startCommandName = null) : base(viewModelManager)
        {
            OwnerWindow = viewModelManager.OwnerWindow;
            CurrentTemplate = ResourceHelper.GetViewModelTemplate("Settings/SettingsMenuView.xaml", "SettingsMenuViewTemplate");
            UsersCommand.Executed += UsersCommand_Executed;
            // The converter receives the current child and the type name UsersViewModel, so the
            // command's enabled state follows which view model is shown.
            BindingOperations.SetBinding(UsersCommand, ModelCommand.IsEnabledProperty, new Binding($"{nameof(CurrentViewModel)}")
            { 
                Source = this,
                Converter = new ObjectTypeToBooleanConverter(),
                ConverterParameter = nameof(UsersViewModel),
            });

            // A null start name defaults to UsersCommand; any other name runs no command and
            // leaves CurrentViewModel null.
            if(startCommandName == null) startCommandName = $"{nameof(UsersCommand)}";
            if(startCommandName == $"{nameof(UsersCommand)}") UsersCommand.Execute(null);
        }

        public override void Dispose()
        {
            base.Dispose();
            CurrentViewModel?.Dispose();
        }

        #region Commands Handling
        private void UsersCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new UsersViewModel(ViewModelManager);
            SettingsType = RecycleBinCommandsModel.SettingsType.Users;
        }
        #endregion

        #region Custom Dependency Properties
        /// <summary>
        /// Disposes the replaced child so that its validation subscription ends; the new value is
        /// left alone, and assigning the same instance again raises no callback.
        /// </summary>
        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register(nameof(CurrentViewModel), typeof(AbstractAssociatedViewModel), typeof(SettingsMenuViewModel), new PropertyMetadata((dObj, e) =>
        {
            AbstractAssociatedViewModel oldOne = e.OldValue as AbstractAssociatedViewModel;
            oldOne?.Dispose();
        }));

        public AbstractAssociatedViewModel CurrentViewModel
        {
            get => (AbstractAssociatedViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        public static readonly DependencyProperty SettingsTypeProperty = DependencyProperty.Register(nameof(SettingsType), typeof(RecycleBinCommandsModel.SettingsType), typeof(SettingsMenuViewModel), new PropertyMetadata(RecycleBinCommandsModel.SettingsType.Users));
        public RecycleBinCommandsModel.SettingsType SettingsType
        {
            get => (RecycleBinCommandsModel.SettingsType)GetValue(SettingsTypeProperty);
            set => SetValue(SettingsTypeProperty, value);
        }
        #endregion
    }
}
