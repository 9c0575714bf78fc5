/*
 * Names eight server actions; enum values run 0 through 7 in declaration order.
 */
namespace BackupManagerApp.Models
{
    public enum ActionOnServer
    {
        backup,
        restore,
        schedule,
        detach,
        attach,
        newCompany,
        notificationSettings,
        onlineBackup
    }
}
