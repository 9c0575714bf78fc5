using System.Windows;
using System.Windows.Controls;
using Client.Base.Controls;

namespace Client.Base.Dialogs
{
    /// <summary>
    /// Splash window shown while the program logs in and loads its modules.
    /// </summary>
    public class StartDialog : Window
    {
        public StartDialog()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            Content = new StackPanel
            {
                Margin = new Thickness(24),
                Children = { new TextBlock { Text = "Starting...", Margin = new Thickness(0, 0, 0, 8) }, new WaitUserControl() }
            };
        }

        /// <summary>
        /// Closes the splash on the application's UI thread.
        /// </summary>
        public void Stop(Application application) => application?.Dispatcher.Invoke(Close);
    }
}
