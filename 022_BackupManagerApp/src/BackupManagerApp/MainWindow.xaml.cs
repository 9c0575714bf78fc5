/*
 * Code-behind of the main window, which only loads its XAML content.
 */
namespace BackupManagerApp
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
