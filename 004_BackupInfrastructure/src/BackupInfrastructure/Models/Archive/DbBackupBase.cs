using NLog;

namespace BackupInfrastructure.Models.Archive
{
    /// <summary>
    /// Резервное копирование по расписанию
    /// </summary>
    public abstract class DbBackupBase
    {
        protected readonly Logger BackupLogger;
        /// <summary>
        /// флаг отмены
        /// </summary>
        protected bool CancelFlag;

        /// <summary>
        /// Cancel only raises the flag. Derived classes decide when to check it.
        /// </summary>
        protected DbBackupBase(Logger backupLogger)
        {
            BackupLogger = backupLogger;
        }

        public virtual void Cancel()
        {
            CancelFlag = true;
        }
    }
}
