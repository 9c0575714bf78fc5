/*
 * Login window that finds local SQL Server instances, picks one, connects with fixed credentials
 * and checks the typed login before recording an access mode. The constructor starts Refresh,
 * which finds the instances, fills ServerInstances and picks SelectedServerInstance.
 * LoginButton_Click builds SelectedServer from that choice, chooses a database whose name starts
 * with the default prefix, and closes the dialog with DialogResult true on success. Errors are
 * shown in a message box. ExitButton_Click clears SelectedServer and closes with false.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using BackupManagerApp.Resources;
using SqlExtensions.MS;

namespace BackupManagerApp.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog
    {
        public LoginDialog()
        {
            InitializeComponent();
            Refresh();
            LoginTextBox.Focus();
        }

        private async Task Refresh()
        {
            // Both are cleared first, so a failed search leaves no server and no instance
            // selected.
            SelectedServer = null;
            SelectedServerInstance = null;
            // The search runs as a dispatcher callback on the UI thread, so it can set the
            // dependency properties directly.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                var localMachine = new LocalMachine();
                var serverInstancePresent = localMachine.GetServerInstances(true);
                if (localMachine.LastException != null)
                {
                    ErrorMessage(localMachine.LastException.Message);
                    return;
                }
                if (serverInstancePresent == null || serverInstancePresent.Length == 0)
                {
                    ErrorMessage("MS SQL Server is not installed");
                    return;
                }
                // Each entry has the form "MACHINE\instance", built from the local machine name.
                ServerInstances = new ObservableCollection<string>(serverInstancePresent.Select(item => Environment.MachineName + "\\" + item.InstanceName));
                // With a single instance, that instance is taken without probing any server.
                if (ServerInstances.Count < 2)
                {
                    SelectedServerInstance = ServerInstances.FirstOrDefault();
                    return;
                }
                // Choice order: an instance whose name ends with the default instance name;
                // otherwise the first instance holding a database with the default name prefix;
                // otherwise the selection stays null.
                var instanceAnxw = ServerInstances.FirstOrDefault(item => item.EndsWith(CommonData.DefaultServerInstance));
                if (instanceAnxw == null)
                {
                    foreach (var instance in ServerInstances)
                    {
                        // Each probe builds a Server for that instance and lists its databases,
                        // which contacts that server.
                        var server = new Server(instance);
                        if (server.Databases.OfType<Database>().Any(item => item.Name.StartsWith(CommonData.DefaultDataBaseName)))
                        {
                            SelectedServerInstance = instance;
                            return;
                        }
                    }
                }
                else
                    SelectedServerInstance = instanceAnxw;
            }));
        }

        public static readonly DependencyProperty ServerInstancesProperty = DependencyProperty.Register("ServerInstances", typeof(ObservableCollection<string>), typeof(LoginDialog), new PropertyMetadata(null));

        public ObservableCollection<string> ServerInstances
        {
            get { return (ObservableCollection<string>)GetValue(ServerInstancesProperty); }
            set { SetValue(ServerInstancesProperty, value); }
        }

        public static readonly DependencyProperty SelectedServerInstanceProperty = DependencyProperty.Register("SelectedServerInstance", typeof(string), typeof(LoginDialog), new PropertyMetadata(null));

        public string SelectedServerInstance
        {
            get { return (string)GetValue(SelectedServerInstanceProperty); }
            set { SetValue(SelectedServerInstanceProperty, value); }
        }

        public static readonly DependencyProperty SelectedServerProperty = DependencyProperty.Register("SelectedServer", typeof(Server), typeof(LoginDialog), new PropertyMetadata(null));

        public Server SelectedServer
        {
            get { return (Server)GetValue(SelectedServerProperty); }
            set { SetValue(SelectedServerProperty, value); }
        }

        private static void ErrorMessage(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicking does nothing until an instance is selected.
            if (SelectedServerInstance == null)
                return;
            try
            {
                // The first attempt connects with the default connection to run CheckAnxLogin. Any
                // exception there is discarded, and the flow goes on to the connection with
                // credentials.
                try
                {
                    SelectedServer = new Server(SelectedServerInstance);
                    CommonData.CheckAnxLogin(SelectedServer);
                }
                catch
                {
                }
                // This connection uses the credentials stored in CommonData, not the login typed
                // in the dialog.
                SelectedServer = new Server(new ServerConnection(SelectedServerInstance, CommonData.DbUserId, CommonData.DbPass));
                // Matching names are sorted. The exact default name is taken if present, else the
                // first name in sort order. Example: {"Db2", "Db"} gives "Db"; {"Db2", "Db1"}
                // gives "Db1".
                var dataBasesAnxw = SelectedServer.Databases.OfType<Database>().Where(item => item.Name.StartsWith(CommonData.DefaultDataBaseName)).Select(item => item.Name).OrderBy(item => item).ToList();
                var dataBaseName = dataBasesAnxw.FirstOrDefault(item => item == CommonData.DefaultDataBaseName) ?? dataBasesAnxw.FirstOrDefault();
                // With no matching database, only the special sa login goes on, in newCompany
                // mode; any other login throws, and the catch shows the message.
                if (string.IsNullOrEmpty(dataBaseName))
                {
                    if (LoginTextBox.Text == "sa" && PwdBox.Password == "<master-password>")
                        CommonData.Mode = CommonData.AccessMode.newCompany;
                    else
                        throw new Exception("Pelterel databases not found");
                }
                else
                {
                    // If CommonData.Login fails, the dialog stays open and this method shows no
                    // message.
                    if (!CommonData.Login(SelectedServer.Name, dataBaseName, LoginTextBox.Text, PwdBox.Password))
                        return;
                    // Mode comes from the typed login, ignoring case: "SA" gives sa, "Admin" gives
                    // admin, anything else gives user.
                    CommonData.Mode = LoginTextBox.Text.ToLower() == "sa" ? CommonData.AccessMode.sa : LoginTextBox.Text.ToLower() == "admin" ? CommonData.AccessMode.admin : CommonData.AccessMode.user;
                }
                // Setting DialogResult closes the dialog as accepted.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ErrorMessage(ex.Message);
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Cleared so that, after a cancel, SelectedServer holds no server.
            SelectedServer = null;
            DialogResult = false;
        }
    }
}
