using System.Windows;
using System.Windows.Input;
using Client.Base.Windows;

namespace DaltaVel
{
    /// <summary>
    /// The eBroadcast window: shows the template of its ViewModel (MainViewModel, or a broadcast
    /// window's view model for the special starts) and has its own validation group.
    /// </summary>
    public class MainWindow : SeparateWindow
    {
        public MainWindow()
        {
            Title = "eBroadcast";
            Width = 1100;
            Height = 750;
        }

        /// <summary>Shows the wait cursor; callable from any thread.</summary>
        public static void WaitBegin() => Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);

        /// <summary>Restores the cursor; callable from any thread.</summary>
        public static void WaitEnd() => Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
    }
}
