/*
 * Shows the sign-in dialog when the application starts. If the dialog is cancelled or no server is
 * chosen, the app shuts down. Otherwise a MainViewModel built from the chosen server, login and
 * password becomes the main window's DataContext.
 */
using System.Windows;
using BackupManagerApp.Dialogs;
using BackupManagerApp.Resources;
using BackupManagerApp.ViewModels;

namespace BackupManagerApp
{
    public partial class App : Application
    {
        /// <summary>
        /// Sign-in first; the main window opens on the server chosen there.
        /// </summary>
        private async void AppOnStartup(object sender, StartupEventArgs e)
        {
            var login = new LoginDialog();
            if (login.ShowDialog() != true || login.SelectedServer == null)
            {
                Shutdown();
                return;
            }

            var mainViewModel = new MainViewModel(login.SelectedServer, login.LoginTextBox.Text, login.PwdBox.Password);
            MainWindow = new MainWindow { DataContext = mainViewModel };
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();

            // Runs only after the window is shown, and a returned error is reported through
            // CommonData rather than thrown.
            var error = await mainViewModel.CurrentViewModel.LoadNewDbName();
            if (error != null)
                CommonData.ErrorMessage(error.Message);
        }
    }
}
