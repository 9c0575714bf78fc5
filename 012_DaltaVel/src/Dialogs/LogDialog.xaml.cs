/*
 * Shows the log entries recorded for one notification. The constructor stores the notification id
 * and asks for a refresh. OnRefresh then queries the EM_Notification_Log records with that id on a
 * background task and hands the array to the dispatcher thread, which fills the bound properties.
 * NotificationName and DeliveryType come from the newest entry, and each entry is wrapped in a
 * NotificationLogVm for the list. Discarding closes the dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Client.Base.Dialogs.AbstractLayer;
using Veldenia.Models;
using DaltaVel.Vm;

namespace DaltaVel.Dialogs
{
    /// <summary>
    /// LogDialog.xaml 的交互逻辑
    /// </summary>
    public partial class LogDialog
    {
        public static readonly System.Windows.DependencyProperty NotificationNameProperty =
            System.Windows.DependencyProperty.Register("NotificationName", typeof(string), typeof(LogDialog));

        public static readonly System.Windows.DependencyProperty DeliveryTypeProperty =
            System.Windows.DependencyProperty.Register("DeliveryType", typeof(string), typeof(LogDialog));

        public static readonly System.Windows.DependencyProperty LogItemsProperty =
            System.Windows.DependencyProperty.Register("LogItems", typeof(ObservableCollection<NotificationLogVm>), typeof(LogDialog));

        private int Id { get; }

        public LogDialog(int idNotification)
        {
            InitializeComponent();

            // Id has to be set before Refresh, because the query filters on it.
            Id = idNotification;

            Refresh(null);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            // The database query runs off the UI thread, and the dependency properties are only
            // written inside the dispatcher callback.
            var getDataTask = new Task(() =>
            {
                try
                {
                    // Sorting descending by RecordId puts the newest record first: records 3, 7, 5
                    // come out as 7, 5, 3.
                    var list = DbContext.EM_Notification_Log.Where(item => item.NotificationId == Id)
                        .OrderByDescending(logItem => logItem.RecordId).ToArray();

                    // BeginInvoke only queues the update and does not wait for it, so the awaited
                    // task can finish before the properties change.
                    Dispatcher.BeginInvoke(new Action<EM_Notification_Log[]>(listArg =>
                    {
                        // If there are no entries, firstItem is null, so both header values become
                        // null and LogItems is an empty collection.
                        var firstItem = list.FirstOrDefault();

                        NotificationName = firstItem?.Description;
                        DeliveryType = firstItem?.DeliveryType;
                        
                        // Each refresh replaces the whole collection instead of clearing the old
                        // one.
                        LogItems = new ObservableCollection<NotificationLogVm>();
                        foreach (var logItem in listArg)
                        {
                            LogItems.Add(new NotificationLogVm(logItem));
                        }
                    }), list);
                }
                catch (Exception ex)
                {
                    // The query's exception is returned to the caller instead of being thrown, so
                    // a null result means the query succeeded.
                    exception = ex;
                }
            });
            getDataTask.Start();

            await getDataTask;

            return exception;
        }

        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }

        public string NotificationName
        {
            get => (string)GetValue(NotificationNameProperty);
            set => SetValue(NotificationNameProperty, value);
        }

        public string DeliveryType
        {
            get => (string)GetValue(DeliveryTypeProperty);
            set => SetValue(DeliveryTypeProperty, value);
        }

        public ObservableCollection<NotificationLogVm> LogItems
        {
            get => (ObservableCollection<NotificationLogVm>)GetValue(LogItemsProperty);
            set => SetValue(LogItemsProperty, value);
        }
    }
}
