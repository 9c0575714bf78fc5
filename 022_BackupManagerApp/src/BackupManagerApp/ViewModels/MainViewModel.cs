/*
 * Holds the sign-in data passed in at startup and exposes NewCompanyViewModel as the only wizard
 * page. Setting FlippingTemplateKey resolves the key as an application resource into
 * FlippingTemplate, which the window binds to. The constructor seeds the key from the page, so the
 * first template is resolved before the window is shown.
 */
using System.Windows;
using CustomElements.Commands;
using Microsoft.SqlServer.Management.Smo;
using NLog;

namespace BackupManagerApp.ViewModels
{
    /// <summary>
    /// The main window's model: the signed-in server, and the wizard page shown in the template
    /// that FlippingTemplateKey names (a resource of App.xaml). Finish closes the window.
    /// </summary>
    public class MainViewModel : DependencyObject, IDataMultiplexer
    {
        public static Logger Log { get; } = LogManager.GetLogger("Universal Backup");

        /// <summary>
        /// TryFindResource returns null for an unknown key, and the as-cast yields null for a
        /// resource that is not a template. In both cases FlippingTemplate is cleared and no
        /// exception is thrown.
        /// </summary>
        public static readonly DependencyProperty FlippingTemplateKeyProperty = DependencyProperty.Register("FlippingTemplateKey", typeof(object), typeof(MainViewModel),
            new PropertyMetadata((d, e) => ((MainViewModel)d).FlippingTemplate = Application.Current.TryFindResource(e.NewValue) as DataTemplate));
        public static readonly DependencyProperty FlippingTemplateProperty = DependencyProperty.Register("FlippingTemplate", typeof(DataTemplate), typeof(MainViewModel));

        public MainViewModel(Server server, string login, string password)
        {
            SelectedServer = server;
            Login = login;
            Password = password;
            FinishCommand = new ModelCommand();
            // Closing the main window ends the app, given the shutdown mode App sets at startup.
            FinishCommand.Executed += (sender, e) => Application.Current.MainWindow?.Close();
            CurrentViewModel = new NewCompanyViewModel(this);
            FlippingTemplateKey = CurrentViewModel.FlippingTemplateKey;
        }

        public string Login { get; set; }
        public string Password { get; set; }
        public Server SelectedServer { get; set; }
        public ModelCommand FinishCommand { get; }

        public NewCompanyViewModel CurrentViewModel { get; }

        public object FlippingTemplateKey
        {
            get => GetValue(FlippingTemplateKeyProperty);
            set => SetValue(FlippingTemplateKeyProperty, value);
        }

        public DataTemplate FlippingTemplate
        {
            get => (DataTemplate)GetValue(FlippingTemplateProperty);
            private set => SetValue(FlippingTemplateProperty, value);
        }
    }
}
