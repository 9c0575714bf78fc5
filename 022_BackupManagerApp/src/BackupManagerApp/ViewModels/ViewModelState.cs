/*
 * Defines a two-state flag; iddle is 0, so it is the default for an unassigned field.
 */
namespace BackupManagerApp.ViewModels
{
    public enum ViewModelState
    {
        iddle,
        busy
    }
}
