/*
 * Provides the shared base for the notification editor windows: it resolves the notification type,
 * sets up the header commands and titles, and exposes bindable state that derived editors fill in
 * and save. The constructor picks the notification type from NotificationHelper.NotificationTypes
 * and takes the delivery type from the stored notification when one is given. For provider agenda,
 * new online booking and reminder-to-book types, the user cannot edit the header title;
 * CallBackUpdated rebuilds it from the edit parameters on each refresh instead. OnRefresh queues
 * that title update and the subject merge-tag merge onto the UI dispatcher, and OnDiscard marks
 * the editor as finished and closes its window.
 */
using BroadcastServiceLib.POCO;
using BroadcastServiceLib.POCO.Notifications;
using Client.Base.ViewModels;
using CustomElements.Commands;
using HTMLConverter;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using UniversalCommunications;
using DaltaVel.Models;
using DaltaVel.Resources;
using DaltaVel.Utils;
using DaltaVel.ViewModels.AbstractLayer;
using Veldenia.Models;
using UniversalCommunications.Notifications;

namespace DaltaVel.ViewModels
{
    public abstract class AbstractNotificationEditViewModel : AbstractTemplateViewModel
    {
        /// <summary>
        /// Bindable notification type that the view and the derived editors read; the constructor
        /// sets it from the plugin list before anything else uses it.
        /// </summary>
        public static readonly DependencyProperty NotificationTypeProperty = DependencyProperty.Register("NotificationType", typeof(Notification), typeof(AbstractNotificationEditViewModel));

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(AbstractNotificationEditViewModel));

        public static readonly DependencyProperty DeliveryTypeStringProperty = DependencyProperty.Register("DeliveryTypeString", typeof(string), typeof(AbstractNotificationEditViewModel));

        /// <summary>
        /// Defaults to false, so attachments stay unsupported unless a derived editor turns them
        /// on.
        /// </summary>
        public static readonly DependencyProperty IsSupportAttachingProperty = DependencyProperty.Register("IsSupportAttaching", typeof(bool), typeof(AbstractNotificationEditViewModel), new PropertyMetadata(false));

        protected readonly NotificationCommand ModifyCommand;

        protected EM_Notification CurrentNotification;

        /// <summary>
        /// True for the three notification types whose title is computed rather than typed; it
        /// decides both whether the title command is disabled and whether CallBackUpdated does any
        /// work.
        /// </summary>
        private readonly bool _isHeaderNotEdit;

        /// <summary>
        /// A stored notification's own EnumDeliveryType wins over the deliveryType argument, which
        /// only applies when creating a new notification.
        /// </summary>
        protected AbstractNotificationEditViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, string notificationType, EM_Notification notification = null, DeliveryType deliveryType = DeliveryType.Email)
            : base(ownerWindow, tableOfContentViewModelViewManager, notification?.EnumDeliveryType ?? deliveryType)
        {
            // First throws if no registered plugin has a matching Type string, so notificationType
            // must name a known plugin.
            NotificationType = NotificationHelper.NotificationTypes.First(plugin => plugin.Type == notificationType);
            CurrentNotification = notification;
            _isHeaderNotEdit = NotificationType is ProviderDailyAgendaNotification || NotificationType is NewOnlineBookingEventNotification || NotificationType is ReminderToBookNotification;

            if (_isHeaderNotEdit)
            {
                EditHeaderTitleCommand.IsEnabled = false;
            }

            // Reminder-to-book notifications get no apply-template command; every other type gets
            // it before Discard and Save, which fixes the order of the header buttons.
            if (!(NotificationType is ReminderToBookNotification))
            {
                HeaderPanelCommands.Add(ApplyTemplateCommand);
            }

            HeaderPanelCommands.Add(DiscardCommand);
            HeaderPanelCommands.Add(SaveCommand);

            // An existing notification keeps its saved description as the title; a new one starts
            // with the type's default description.
            HeaderTitle = CurrentNotification?.Description ?? NotificationType.Description;
            WindowTitle = HeaderTitle;
            // Uses the enum member's name, so an SMS editor shows "SMS notification".
            DeliveryTypeString = $"{CurrentDeliveryType} notification";
        }

        /// <summary>
        /// Recomputes HeaderTitle from the current edit parameters, only for the types whose title
        /// is locked; other types return at once and keep whatever title they have.
        /// </summary>
        private void CallBackUpdated()
        {
            if (!_isHeaderNotEdit)
            {
                return;
            }

            switch (NotificationType)
            {
                case ProviderDailyAgendaNotification _:
                    {
                        ProviderDailyAgendaNotification.ViewParams providerAgendaViewParams = NotificationType.EditParams as ProviderDailyAgendaNotification.ViewParams;
                        // Without parameters, a selected provider id or any providers to search,
                        // the title is left unchanged.
                        if (providerAgendaViewParams == null || string.IsNullOrEmpty(providerAgendaViewParams.ProviderId) || !providerAgendaViewParams.ProviderList.Any())
                        {
                            break;
                        }

                        Provider provider = providerAgendaViewParams.ProviderList.FirstOrDefault(x => x.Id == providerAgendaViewParams.ProviderId);
                        // If the selected id matches no provider in the list, the title falls back
                        // to the type description instead of showing a stale name.
                        HeaderTitle = provider != null ? "Provider Daily Agenda for " + provider.Name : NotificationType.Description;
                    }

                    break;
                case NewOnlineBookingEventNotification _:
                    {
                        NewOnlineBookingEventNotification.ViewParams providerNewOnlineBookingViewParams = NotificationType.EditParams as NewOnlineBookingEventNotification.ViewParams;
                        if (providerNewOnlineBookingViewParams == null || string.IsNullOrEmpty(providerNewOnlineBookingViewParams.ProviderId) || !providerNewOnlineBookingViewParams.ProviderList.Any())
                        {
                            break;
                        }

                        Provider provider = providerNewOnlineBookingViewParams.ProviderList.FirstOrDefault(x => x.Id == providerNewOnlineBookingViewParams.ProviderId);
                        HeaderTitle = provider != null ? "New appointment notification for " + provider.Name : NotificationType.Description;
                    }

                    break;
                case ReminderToBookNotification _:
                    {
                        ReminderToBookNotification.ViewParams reminderToBookViewParams = NotificationType.EditParams as ReminderToBookNotification.ViewParams;

                        if (reminderToBookViewParams != null)
                        {
                            // For example, ScheduledDays of 30 gives "Patient retention 30 days";
                            // null parameters leave the title unchanged.
                            HeaderTitle = string.Format("Patient retention {0} days", reminderToBookViewParams.ScheduledDays);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Starts a background task whose only job is to queue the UI work through BeginInvoke, so
        /// the awaited task finishes once the work is queued, not once it has run; the returned
        /// exception covers only failures while queuing, and a null Dispatcher means nothing runs.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            var task = new Task(DispatchOnRefresh);
            task.Start();
            await task;
            return exception;

            void DispatchOnRefresh()
            {
                try
                {
                    Dispatcher?.BeginInvoke(
                        new Action(() =>
                     {
                         CallBackUpdated();
                         // Adds each subject template whose value is not already among the merge
                         // tags; ToDictionary throws if a template's key is already present under
                         // another value.
                         SubjectMailMergeTagsData = SubjectMailMergeTagsData.Concat(
                             CommonData.SubjectTemplatesList.Where(tag => !SubjectMailMergeTagsData.ContainsValue(tag.Value)))
                                 .ToDictionary(tag => tag.Key, tag => tag.Value);
                     }));
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Set before closing so the owner knows the editor ended through an explicit save or
            // discard.
            IsSavedOrDiscard = true;
            OwnerWindow?.Close();
        }

        #region Properties

        public Notification NotificationType
        {
            get
            {
                return (Notification)GetValue(NotificationTypeProperty);
            }

            set
            {
                SetValue(NotificationTypeProperty, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return (bool)GetValue(IsEnabledProperty);
            }

            set
            {
                SetValue(IsEnabledProperty, value);
            }
        }

        public string DeliveryTypeString
        {
            get
            {
                return (string)GetValue(DeliveryTypeStringProperty);
            }

            set
            {
                SetValue(DeliveryTypeStringProperty, value);
            }
        }

        public bool IsSupportAttaching
        {
            get
            {
                return (bool)GetValue(IsSupportAttachingProperty);
            }

            set
            {
                SetValue(IsSupportAttachingProperty, value);
            }
        }
        #endregion
    }
}
