/*
 * Hosts the settings pages for connection, users and trial request, and puts a newly created page
 * view model into CurrentViewModel whenever one of the three commands runs. Each command's
 * IsEnabled is bound to CurrentViewModel through ObjectTypeToBooleanConverter, with the name of
 * the view model that command opens as the parameter. The constructor picks a start page: Users
 * when no name is given, otherwise the named command. That command runs only if its CommonData
 * permission flag is set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Client.Base.Converters;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using Exercises.Uo.Models;
using Exercises.Uo.Resources;

namespace Exercises.Uo.ViewModels
{
    public class SettingsMenuViewModel : HyperlinkMenuViewModel
    {
        /// <summary>
        /// True only when the caller named a start command. It is passed to TrialRequestViewModel
        /// as forceEditing, so that page can open straight into editing.
        /// </summary>
        private readonly bool _forceCommand;
         public NamedModelCommand ConnectionCommand { get; private set; } = new NamedModelCommand() { Name = "Connection" };
        public NamedModelCommand UsersCommand { get; private set; } = new NamedModelCommand() { Name = "Users" };

        public NamedModelCommand TrialRequestCommand { get; private set; } = new NamedModelCommand() { Name = "Physiotec Free Trial Request" };

        #region Constructors
        public SettingsMenuViewModel(Window ownerWindow, IHyperlinkMenuViewModelManager hyperlinkMenuViewModelManager, bool existsUsers, string startCommandName = null) : base(ownerWindow, hyperlinkMenuViewModelManager)
        {
            ModelTemplate = ResourceHelper.GetViewModelTemplate("Settings/SettingsMenuView.xaml", "SettingsMenuViewTemplate");

            ConnectionCommand.Executed += ConnectionCommandOnExecuted;
            UsersCommand.Executed += UsersCommandOnExecuted;
            TrialRequestCommand.Executed += TrialRequestCommandOnExecuted;

            BindingOperations.SetBinding(UsersCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel")
            {
                Source = this,
                Converter = new ObjectTypeToBooleanConverter(),
                ConverterParameter = "ExerciseUsersViewModel"
            });


            BindingOperations.SetBinding(ConnectionCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel")
            {
                Source = this,
                Converter = new ObjectTypeToBooleanConverter(),
                ConverterParameter = "ConnectionViewModel"
            });

            BindingOperations.SetBinding(TrialRequestCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel")
            {
                Source = this,
                Converter = new ObjectTypeToBooleanConverter(),
                ConverterParameter = "TrialRequestViewModel"
            });

            // A plain property with no change notification, so it is meant to be set once, here.
            ConnectionVisibility = CommonData.IsSa ? Visibility.Visible : Visibility.Collapsed;

            if (startCommandName == null)
            {
                // The trial link starts visible only when existsUsers is false and
                // CommonData.PhysioTecUsers is null. This check happens only on the default path;
                // a named start command skips it.
                TrialVisibility = (!existsUsers && CommonData.PhysioTecUsers == null) ? Visibility.Visible : Visibility.Collapsed;
                startCommandName = nameof(UsersCommand);

            }
            else
            {
                _forceCommand = true;
            }

            // A name that matches no case, or a permission flag that is off, leaves
            // CurrentViewModel unset.
            switch (startCommandName)
            {
                case nameof(ConnectionCommand):

                    if (!CommonData.ConfigureConnectionSettingsEnabled)
                        break;

                    ConnectionCommand.Execute(null);
                    break;

                case nameof(UsersCommand):

                    if (!CommonData.ManageModuleUsersEnabled)
                        break;

                    UsersCommand.Execute(null);
                    break;

                case nameof(TrialRequestCommand):

                    // The trial page is gated by the user-management flag and forces
                    // TrialVisibility to Visible whatever existsUsers says.
                    if (!CommonData.ManageModuleUsersEnabled)
                        break;

                    TrialVisibility = Visibility.Visible;
                    TrialRequestCommand.Execute(null);
                    break;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// SettingsType defaults to API and TrialVisibility defaults to Collapsed until the
        /// constructor sets them.
        /// </summary>
        public static readonly DependencyProperty SettingsTypeProperty = DependencyProperty.Register("SettingsType", typeof(SettingsType), typeof(SettingsMenuViewModel), new PropertyMetadata(SettingsType.API));
        public static readonly DependencyProperty TrialVisibilityProperty = DependencyProperty.Register("TrialVisibility", typeof(Visibility), typeof(SettingsMenuViewModel), new PropertyMetadata(Visibility.Collapsed));

        public SettingsType SettingsType
        {
            get => (SettingsType)GetValue(SettingsTypeProperty);
            set => SetValue(SettingsTypeProperty, value);
        }

        public Visibility ConnectionVisibility { get; set; }
        public Visibility TrialVisibility
        {
            get => (Visibility)GetValue(TrialVisibilityProperty);
            set => SetValue(TrialVisibilityProperty, value);

        }
        #endregion

        #region Methods
        /// <summary>
        /// Every handler builds a fresh page view model each time it runs and passes this menu as
        /// its manager.
        /// </summary>
        private void ConnectionCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new ConnectionViewModel(OwnerWindow, this);
            SettingsType = SettingsType.API;
        }

        private void UsersCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new ExerciseUsersViewModel(OwnerWindow, this);
            SettingsType = SettingsType.Users;
        }

        private void TrialRequestCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Here SettingsType is set before the page is created, while the other two handlers
            // set it after.
            SettingsType = SettingsType.Trial;
            CurrentViewModel = new TrialRequestViewModel(OwnerWindow, this, _forceCommand);
        }
        #endregion

    }
}
