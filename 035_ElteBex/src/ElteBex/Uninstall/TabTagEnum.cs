namespace ElteBex.Uninstall
{
    /// <summary>
    /// Tags of the wizard's tabs; the numbers are the tab numbers that MainWindow.xaml also writes
    /// as plain tags ("8", "9").
    /// </summary>
    public enum TabTagEnum
    {
        CheckApps = 4,
        WorkUpdating = 5,
        UpdateError = 8,
        Finish = 9
    }
}
