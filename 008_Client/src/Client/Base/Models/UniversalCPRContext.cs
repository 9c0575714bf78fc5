using System;
using System.Data;
using System.Threading.Tasks;
using Client.Base.Resources;
using UniversalCommunications.Notifications;
using Veldenia.Models;

namespace Client.Base.Models
{
    /// <summary>
    /// The database context of the selected server, with deferred disposal and save-then-notify.
    /// </summary>
    public class UniversalCPRContext : UniversalCPR
    {
        public bool Disposing { get; private set; }

        public UniversalCPRContext()
            : base(CommonData.SelectedDbDescription?.ConnectionString)
        {
        }

        /// <summary>
        /// Disposes once the connection is no longer open; errors are ignored.
        /// </summary>
        public void DisposeAfterOperation()
        {
            Disposing = true;
            Task.Run(() =>
            {
                try
                {
                    if (Database.Connection.State == ConnectionState.Open)
                        DisposeAfterOperation();
                    else
                        Dispose();
                }
                catch
                {
                    // ignored
                }
            });
        }

        public Task ExecuteAfterOperation(Action action)
        {
            Disposing = true;
            return Task.Run(() =>
            {
                while (Database.Connection.State == ConnectionState.Open)
                {
                }
                action.Invoke();
            });
        }

        /// <summary>
        /// Saves, then tells the other clients listening on the same object through the listener's
        /// own notification command.
        /// </summary>
        public int SaveChanges(ModificationListener modificationListener)
        {
            var result = SaveChanges();
            modificationListener?.NotifyByInternalNotificationCommand();
            return result;
        }

        /// <summary>
        /// Saves, then tells the other clients through the given notification command.
        /// </summary>
        public int SaveChanges(ModificationListener modificationListener, NotificationCommand notificationCommand)
        {
            var result = SaveChanges();
            modificationListener?.Notify(notificationCommand);
            return result;
        }
    }
}
