/*
 * Edits the parameters of one stored notification in its own window. The constructor sizes the
 * owner window by notification type, shows the loading template, and requests a refresh before
 * attaching the modification listener. On save, the daily agenda and new-booking types have their
 * provider emails checked one address at a time. The header title is then rebuilt from the chosen
 * provider or the retention days. Only if every check passes is the database row updated with the
 * title, status, serialized parameters and audit fields, after which the window closes.
 */
using System.Linq;
using BroadcastServiceLib.POCO.Notifications;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using UniversalCommunications;
using Veldenia.Models;
using DaltaVel.Models;
using DaltaVel.ViewModels.AbstractLayer;

namespace DaltaVel.ViewModels
{
    public class NotificationParamsEditViewModel : AbstractNotificationEditViewModel
    {
        public NotificationParamsEditViewModel(System.Windows.Window ownerWindow,
            ITableOfContentViewModelManager tableOfContentViewModelViewManager,
            string notificationType, EM_Notification notification = null)
            : base(ownerWindow, tableOfContentViewModelViewManager, notificationType, notification)
        {
            // Window size depends on the type: 500×500 for the daily agenda, 500×320 for new
            // online bookings, 480×350 for the reminder, and 420×300 for any other type. Every
            // branch also sets the Normal state and turns resizing off.
            if (NotificationType.Type == "ProviderDailyAgenda")
            {
                ownerWindow.WindowState = System.Windows.WindowState.Normal;
                ownerWindow.Width = 500;
                ownerWindow.Height = 500;
                ownerWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            }
            else if (NotificationType.Type == "NewOnlineBooking")
            {
                ownerWindow.WindowState = System.Windows.WindowState.Normal;
                ownerWindow.Width = 500;
                ownerWindow.Height = 320;
                ownerWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            }
            else if (NotificationType.Type == "Remind2Appointment")
            {
                ownerWindow.WindowState = System.Windows.WindowState.Normal;
                ownerWindow.Width = 480;
                ownerWindow.Height = 350;
                ownerWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            }
            else
            {
                ownerWindow.WindowState = System.Windows.WindowState.Normal;
                ownerWindow.Width = 420;
                ownerWindow.Height = 300;
                ownerWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            }
            TemplatesResourceDictionary = "Notifications/NotificationParamsEditView.xaml";
            ViewTemplate = "NotificationParamsEditViewTemplate";

            // The loading template is set before Refresh(null) is requested, and the listener is
            // attached only after that request.
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            Refresh(null);

            InvolveModificationListener();
        }

        protected override void OnSave(object parameter, TableOfContentsViewModel.ViewModelState currentState)
        {
            // Starts true and is only ever cleared. A failed check blocks the save, but the later
            // branches still run, so HeaderTitle can change even when nothing is written.
            bool isValid = true;

            if (NotificationType.EditParams is ProviderDailyAgendaNotification.ViewParams providerAgendaViewParams)
            {
                var providerEmail = providerAgendaViewParams.ProviderEmail;
                if (string.IsNullOrEmpty(providerEmail))
                {
                    isValid = false;
                    ErrorInfo = "Please enter provider's email";
                }
                else
                {
                    var providerEmails = providerEmail.Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (var email in providerEmails)
                    {
                        if (!HelperValidation.ValidateEmail(email))
                        {
                            isValid = false;
                            ErrorInfo = $"{email} is not a valid email";
                        }
                    }
                }


                // The title is rebuilt only when a provider id is set and the list is non-empty.
                // An id with no match in the list falls back to the type's Description.
                if (!string.IsNullOrEmpty(providerAgendaViewParams.ProviderId) && providerAgendaViewParams.ProviderList.Any())
                {
                    var provider = providerAgendaViewParams.ProviderList
                        .FirstOrDefault(x => x.Id == providerAgendaViewParams.ProviderId);

                    HeaderTitle = provider != null
                        ? $"Provider Daily Agenda for {provider.Name}"
                        : NotificationType.Description;
                }
            }

            // Applies the same email checks as the daily agenda branch, with a different title
            // prefix.
            if (NotificationType.EditParams is NewOnlineBookingEventNotification.ViewParams providerNewOnlineBookingViewParams)
            {
                var providerEmail = providerNewOnlineBookingViewParams.ProviderEmail;
                if (string.IsNullOrEmpty(providerEmail))
                {
                    isValid = false;
                    ErrorInfo = "Please enter provider's email";
                }
                else
                {
                    var providerEmails = providerEmail.Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (var email in providerEmails)
                    {
                        if (!HelperValidation.ValidateEmail(email))
                        {
                            isValid = false;
                            ErrorInfo = $"{email} is not a valid email";
                        }
                    }
                }


                if (!string.IsNullOrEmpty(providerNewOnlineBookingViewParams.ProviderId) && providerNewOnlineBookingViewParams.ProviderList.Any())
                {
                    var provider = providerNewOnlineBookingViewParams.ProviderList
                        .FirstOrDefault(x => x.Id == providerNewOnlineBookingViewParams.ProviderId);

                    HeaderTitle = provider != null
                        ? $"New appointment notification for {provider.Name}"
                        : NotificationType.Description;
                }
            }

            // Retention reminders have no email to check, and the title carries only the day
            // count. For example, a ScheduledDays of 30 gives "Patient retention 30 days".
            if (NotificationType.EditParams is ReminderToBookNotification.ViewParams ral)
            {
                HeaderTitle = $"Patient retention {ral.ScheduledDays} days";
            }

            // On success ErrorInfo is cleared. Otherwise it keeps the last message set above and
            // the method returns without touching the database.
            ErrorInfo = isValid ? string.Empty : ErrorInfo;
            if (isValid == false) return;

            // Reloads the row from the context by the current notification's ID. First throws if
            // no such row exists.
            var notification = DbContext.EM_Notification.First(item => item.ID == CurrentNotification.ID);
            var newStatus = (byte)(IsEnabled ? 1 : 0);
            // LastEnabledDate is stamped only on a move into the enabled state, that is, when the
            // stored record's IsAvailable is false and the new status is 1.
            if (notification.IsAvailable == false && newStatus == 1)
                notification.LastEnabledDate = System.DateTime.Now;
            notification.Description = HeaderTitle;
            notification.Status = (byte)(IsEnabled ? 1 : 0);
            // Parameters are stored as the string form of the edit object, or as null when there
            // is none.
            notification.Params = NotificationType.EditParams?.ToString();
            notification.UserName = Resources.CommonData.User.UserName;
            notification.ComputerName = System.Environment.MachineName;
            // The user, the machine and the PARAMS EDIT event type record who made this change.
            notification.EventType = "PARAMS EDIT";

            DbContext.SaveChanges();
            // Notify(ModifyCommand) runs only after SaveChanges has committed, and
            // IsSavedOrDiscard is set before the window is closed.
            Notify(ModifyCommand);

            IsSavedOrDiscard = true;
            OwnerWindow.Close();
        }
    }
}
