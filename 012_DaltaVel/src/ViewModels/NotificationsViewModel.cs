/*
 * Lists every stored notification and drives adding, editing, parameter editing, enabling and
 * removing them. OnRefresh loads the rows off the UI thread and hands them to the dispatcher,
 * which replaces the Notifications collection and restores the selection by ID. Adding offers only
 * the type and delivery combinations still allowed. Editing and parameter editing both reload the
 * row and take a document lock before opening a separate window. Each write saves through the
 * shared DbContext and then calls Notify, and the constructor starts a modification listener keyed
 * by the two static IDs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BroadcastServiceLib.POCO.Notifications;
using Client.Base.Extensions;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using UniversalCommunications;
using UniversalCommunications.Locking;
using Veldenia.Models;
using DaltaVel.Dialogs;
using DaltaVel.Models;
using DaltaVel.Resources;
using DaltaVel.ViewModels.AbstractLayer;
using BroadcastServiceLib.POCO;

namespace DaltaVel.ViewModels
{
    public class NotificationsViewModel : AbstractTableOfContentsViewModel,
        ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// These dependency properties back the bound list, the selection and EnableConfig. Because
        /// they are set through SetValue, which belongs to the UI thread's object, OnRefresh
        /// updates them through the dispatcher.
        /// </summary>
        public static readonly DependencyProperty NotificationsProperty = DependencyProperty.Register(
            nameof(Notifications), typeof(ObservableCollection<EM_Notification>), typeof(NotificationsViewModel), null);

        public static readonly DependencyProperty SelectedNotificationProperty = DependencyProperty.Register(
            nameof(SelectedNotification), typeof(EM_Notification), typeof(NotificationsViewModel), null);

        public static readonly DependencyProperty EnableConfigProperty = DependencyProperty.Register(
            nameof(EnableConfig), typeof(bool), typeof(NotificationsViewModel), null);

        public ModelCommand CheckChangedCommand { get; } = new ModelCommand();
        /// <summary>
        /// Named Edit, its handler opens the parameter editor rather than the general editor used
        /// by OnEdit.
        /// </summary>
        public ModelCommand EditParamsCommand { get; } = new NamedModelCommand { Name = "Edit" };
        public ModelCommand LogCommand { get; } = new ModelCommand();

        public NotificationsViewModel(Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager) :
            base(ownerWindow, tableOfContentViewModelViewManager)
        {
            ConfirmationItemName = "notification";
            TemplatesResourceDictionary = "Notifications/NotificationsView.xaml";
            ViewTemplate = "NotificationsViewTemplate";
            AddTemplate = "NotificationsViewTemplate";
            EditTemplate = "NotificationsViewTemplate";

            AddCommand.Name += " notification";
            CheckChangedCommand.Executed += CheckChangedCommandHandler;
            EditParamsCommand.Executed += EditParamsCommandOnExecuted;
            LogCommand.Executed += LogCommandOnExecuted;

            // The loading template is shown first, then the current search is refreshed, and
            // finally the listener is started with ModifierId and NotificationObjectId.
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            Refresh(SearchObject);
            InvolveModificationListener();
            StartModificationListener(ModifierId, NotificationObjectId);
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            // The selected ID is read here on the UI thread, before the background work, so the
            // selection can be restored once the list is replaced.
            var idSelected = SelectedNotification?.ID;
            Exception result = null;
            // The query runs on a thread-pool task. Any exception is captured into result and
            // returned rather than thrown, which leaves reporting to the caller.
            var task = new Task(() =>
            {
                try
                {
                    // Rows are sorted by Description and then DeliveryType, the same order the add
                    // dialog uses for its choices.
                    var notificationsList = DbContext.EM_Notification
                        .OrderBy(item => item.Description)
                        .ThenBy(item => item.DeliveryType)
                        .ToList();

                    // BeginInvoke queues the update without waiting, so the returned task can
                    // finish before the collection is actually replaced. If the previously
                    // selected ID is gone, the selection becomes null.
                    Dispatcher.BeginInvoke((Action<IEnumerable<EM_Notification>>)(notifications =>
                    {
                        Notifications = new ObservableCollection<EM_Notification>(notifications);
                        SelectedNotification = Notifications.FirstOrDefault(n => n.ID == idSelected);
                        ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }), notificationsList);
                }
                catch (Exception ex)
                {
                    result = ex;
                }
            });
            task.Start();
            await task;
            return result;
        }

        protected override void OnAdd(object commandParameter)
        {
            // Collapses the existing rows into their distinct pairs of Type and delivery type,
            // grouped by a "Type-DeliveryType" string.
            var notificationTypeInfos = Notifications.GroupBy(n => $"{n.Type}-{n.DeliveryType}")
                .Select(g =>
                {
                    var notification = g.First();
                    return new NotificationTypeInfo
                    {
                        Type = notification.Type,
                        DeliveryType = notification.EnumDeliveryType
                    };
                })
                .ToList();
            var allNotifications = new List<NotificationInfo>();

            // Each known type offers an email entry, plus an SMS entry when BothDeliveryType is
            // set. A single-instance type drops any delivery kind that already exists. For
            // example, a single-instance type that allows both deliveries and already has an email
            // row offers only SMS.
            foreach (var notification in NotificationHelper.NotificationTypes)
            {
                if (!notification.IsSingleInstance || !notificationTypeInfos.Any(x => x.Type == notification.Type && x.DeliveryType == DeliveryType.EmailParticipant))
                {
                    allNotifications.Add(new NotificationInfo { Notification = notification, DeliveryType = DeliveryType.EmailParticipant });
                }

                if (notification.BothDeliveryType)
                {
                    if (!notification.IsSingleInstance || !notificationTypeInfos.Any(x => x.Type == notification.Type && x.DeliveryType == DeliveryType.SmsParticipant))
                    {
                        allNotifications.Add(new NotificationInfo { Notification = notification, DeliveryType = DeliveryType.SmsParticipant });
                    }
                }
            }

            allNotifications = allNotifications
                .OrderBy(t => t.Description)
                .ThenBy(t => t.DeliveryType)
                .ToList();

            var dialog = new SelectNotificationTypeDialog(allNotifications) { Owner = OwnerWindow };
            // Any dialog result other than true leaves everything unchanged.
            if (dialog.ShowDialog() != true) return;

            // CreateSeparateWindow may return null, and in that case no window is shown.
            OwnerWindow
                .CreateSeparateWindow(window => new NotificationCreateEditViewModel(window, this, 
                    new NotificationTypeInfo { Type = dialog.Result.Notification.Type, DeliveryType = dialog.Result.DeliveryType }))?
                .Show();
        }
        protected override void OnEdit(object commandParameter)
        {
            var selectedItem = commandParameter as EM_Notification;
            // The row is reloaded from DbContext by ID. If it no longer exists, the list is
            // refreshed instead of opening an editor.
            selectedItem = selectedItem == null ? null : DbContext.EM_Notification.FirstOrDefault(item => item.ID == selectedItem.ID);
            if (selectedItem == null)
            {
                Refresh(null);
                return;
            }
            // Notifications of these two types do not open the general editor from here.
            if (selectedItem.Type == "ProviderDailyAgenda" || selectedItem.Type == "TelemedicineInvitation")
                return;

            // A document lock keyed by the notification ID is taken before any window opens. A
            // non-null result from Lock abandons the edit; otherwise the locker is passed to the
            // view model.
            var locker = CreateLocker();
            var lockException = Lock(locker, CommonData.CreateDocumentId("Notification", selectedItem.ID.ToString()), true);
            if (lockException != null)
                return;

            // The general editor is shown modeless with Show, unlike the parameter editor, which
            // opens with ShowDialog.
            OwnerWindow
                .CreateSeparateWindow(window =>
                {
                    var viewModel = new NotificationCreateEditViewModel(window, this,
                        new NotificationTypeInfo { Type = selectedItem.Type, DeliveryType = selectedItem.EnumDeliveryType },
                        selectedItem) { Locker = locker };
                    ((NamedModelCommand)viewModel.DiscardCommand).Name = "Discard changes";
                    return viewModel;
                })?.Show();
        }

        protected override void OnRemove(object commandParameter)
        {
            var notification = commandParameter as EM_Notification;
            if (notification == null) return;
            // Removes the entity passed in directly, without reloading it, then saves and calls
            // Notify(true).
            DbContext.EM_Notification.Remove(notification);
            DbContext.SaveChanges();
            Notify(true);
        }

        public void RefreshLists()
        {
            Refresh(null);
        }

        /// <summary>
        /// Both command handlers catch every exception and report it through
        /// CommonData.ErrorMessage, so a failing action does not propagate out of the command.
        /// </summary>
        protected virtual void CheckChangedCommandHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                OnCheckChangedCommand(e.Argument);
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
            }
        }

        private void EditParamsCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            try
            {
                EditOptionsCommandHandler(e.Argument);
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex);
            }
        }

        private void LogCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            // Anything other than an EM_Notification is ignored; otherwise a modal log dialog
            // opens for that notification's ID.
            var target = e.Argument as EM_Notification;
            if (target == null)
                return;

            var dialog = new LogDialog(target.ID) { Owner = OwnerWindow };
            dialog.ShowDialog();
        }

        private void OnCheckChangedCommand(object commandParameter)
        {
            var target = commandParameter as EM_Notification;
            if (target == null) return;
            // Stamps LastEnabledDate on every state change, in either direction, along with the
            // STATE CHANGED audit fields. It then saves whatever pending changes the tracked
            // entity holds.
            target.LastEnabledDate = System.DateTime.Now;
            target.UserName = Resources.CommonData.User.UserName;
            target.ComputerName = System.Environment.MachineName;
            target.EventType = "STATE CHANGED";
            DbContext.SaveChanges();
            Notify(true);
        }
        /// <summary>
        /// Follows the same reload and lock steps as OnEdit but has no type exclusions, and it
        /// opens NotificationParamsEditViewModel modally.
        /// </summary>
        private void EditOptionsCommandHandler(object commandParameter)
        {
            var selectedItem = commandParameter as EM_Notification;
            selectedItem = selectedItem == null ? null : DbContext.EM_Notification.FirstOrDefault(item => item.ID == selectedItem.ID);
            if (selectedItem == null)
            {
                Refresh(null);
                return;
            }

            var locker = CreateLocker();
            var lockException = Lock(locker, CommonData.CreateDocumentId("Notification", selectedItem.ID.ToString()), true);
            if (lockException != null)
                return;

            OwnerWindow
                .CreateSeparateWindow(window =>
                {
                    var viewModel = new NotificationParamsEditViewModel(window, this, selectedItem.Type, selectedItem)
                        { Locker = locker };
                    ((NamedModelCommand)viewModel.DiscardCommand).Name = "Discard changes";
                    return viewModel;
                })?.ShowDialog();
        }

        public ObservableCollection<EM_Notification> Notifications
        {
            get { return (ObservableCollection<EM_Notification>)GetValue(NotificationsProperty); }
            set { SetValue(NotificationsProperty, value); }
        }

        public EM_Notification SelectedNotification
        {
            get { return (EM_Notification)GetValue(SelectedNotificationProperty); }
            set { SetValue(SelectedNotificationProperty, value); }
        }

        public bool EnableConfig
        {
            get { return (bool)GetValue(EnableConfigProperty); }
            set { SetValue(EnableConfigProperty, value); }
        }

        public string ViewTemplateAddress => Resources.ResourceHelper.ViewTemplateAddress;

        public void RefreshDocumentCounter()
        {
        }

        /// <summary>
        /// ModifierId is a new GUID generated once per process, while NotificationObjectId depends
        /// only on AppId.
        /// </summary>
        public static string ModifierId { get; } = Guid.NewGuid().ToString();
        public static string NotificationObjectId { get; } = $"{CommonData.AppId}-Notifications";
    }
}
