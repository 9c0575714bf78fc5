using System.Windows;
using System.Windows.Controls;

namespace Client.Base.Dialogs
{
    /// <summary>
    /// Modeless notice that the licence period of the database has ended; it stays open beside the
    /// program windows until the last of them closes.
    /// </summary>
    public class ExpiryDialog : Window
    {
        private static ExpiryDialog _instance;

        private ExpiryDialog()
        {
            Title = "Licence expired";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBlock
            {
                Margin = new Thickness(24),
                Text = "The licence period has expired. Viewing is still possible; changes are disabled.\nPlease contact your provider to renew the licence."
            };
            Closed += (s, e) => _instance = null;
        }

        public static void ShowExpiry()
        {
            if (_instance != null)
                return;
            _instance = new ExpiryDialog();
            _instance.Show();
        }

        public static void CloseExpiry() => _instance?.Close();
    }
}
