/*
 * Implements the create-and-edit editor for a single notification, laid out to suit the
 * notification type and pre-filled with the type's default content when no notification is given.
 * OnSave runs the validation group, checks the provider email lists, recomputes the header title
 * and writes the notification through DbContext, creating the row when it does not exist yet. It
 * then syncs attachments: stored file rows missing from Attachments are deleted, and attachments
 * with negative Id are written to the file store and linked as new rows. The "Send test" command
 * checks that the current subject and body are not empty, asks for a recipient and sends a test
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using BroadcastServiceLib.FileWork;
using BroadcastServiceLib.Model;
using BroadcastServiceLib.POCO.Notifications;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using UniversalCommunications;
using UniversalCommunications.Notifications;
using DaltaVel.Models;
using DaltaVel.Resources;
using DaltaVel.Utils;
using Veldenia.Models;
using HTMLConverter;

namespace DaltaVel.ViewModels
{
    public class NotificationCreateEditViewModel : AbstractNotificationEditViewModel
    {
        public IconModelCommand TestSendTemplateCommand { get; } =
            new IconModelCommand()
            {
                Name = "Send test",
                Icon = new BitmapImage(
                    new Uri(@"/eBroadcast;component/Resources/Images/Blue/send.png",
                        UriKind.Relative))
            };

        /// <summary>
        /// The notification type and delivery type both come from notificationInfo, and the base
        /// constructor looks the type up in the registered plugin list.
        /// </summary>
        public NotificationCreateEditViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager,
            NotificationTypeInfo notificationInfo, EM_Notification notification = null) : base(ownerWindow, tableOfContentViewModelViewManager, notificationInfo.Type, notification, notificationInfo.DeliveryType)
        {
            TemplatesResourceDictionary = "Notifications/NotificationCreateEditView.xaml";
            ViewTemplate = "NotificationCreateEditViewTemplate";

            // The two provider notification types open in a fixed, non-resizable window (500x500
            // for daily agenda, 500x320 for new online booking); other types keep the owner
            // window's state.
            if (NotificationType.Type == "ProviderDailyAgenda")
            {
                ownerWindow.WindowState = WindowState.Normal;
                ownerWindow.Width = 500;
                ownerWindow.Height = 500;
                ownerWindow.ResizeMode = ResizeMode.NoResize;
            }
            else if (NotificationType.Type == "NewOnlineBooking")
            {
                ownerWindow.WindowState = WindowState.Normal;
                ownerWindow.Width = 500;
                ownerWindow.Height = 320;
                ownerWindow.ResizeMode = ResizeMode.NoResize;
            }

            // Only a new notification is seeded with defaults: email gets the default subject and
            // HTML body, and SMS gets the default SMS body converted to XAML when it is not empty;
            // editing a stored one leaves the content alone.
            if (notification == null)
            {
                if (CurrentDeliveryType == DeliveryType.Email)
                {
                    Subject = NotificationType.DefSubject;
                    SetBodyHtml(NotificationType.DefEmailBody);
                }
                else if (!string.IsNullOrEmpty(NotificationType.DefSmsBody))
                {
                    BodyXaml = HtmlToXamlConverter.ConvertHtmlToXaml(NotificationType.DefSmsBody, true);
                }
            }

            TestSendTemplateCommand.Executed += TestSendTemplateCommandOnExecuted;
            SecondaryHeaderPanelCommands.Add(TestSendTemplateCommand);
            // A loading template is shown until the refresh fills in the real view.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");

            Refresh();
            // The modification listener is attached last, after the defaults have been filled in
            // and the refresh has been started.
            this.InvolveModificationListener();
        }

        protected override void OnSave(object parameter, TableOfContentsViewModel.ViewModelState currentState)
        {
            // Any field error from the window's validation group stops the save before the
            // notification-specific checks run.
            ValidationManager.ValidateAll(OwnerWindow.ValidationGroup);
            if (!NoErrors)
            {
                return;
            }

            bool isValid = true;

            if (NotificationType.EditParams is ProviderDailyAgendaNotification.ViewParams providerAgendaViewParams)
            {
                string providerEmail = providerAgendaViewParams.ProviderEmail;
                if (string.IsNullOrWhiteSpace(providerEmail))
                {
                    isValid = false;
                    ErrorInfo = "Please enter provider's email";
                }
                else
                {
                    foreach (string email in providerEmail.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!HelperValidation.ValidateEmail(email))
                        {
                            isValid = false;
                            ErrorInfo = $"{email} is not a valid email";
                        }
                    }
                }

                // The header title is rebuilt here so the saved Description matches the selected
                // provider, using the same rule as the refresh step.
                if (!string.IsNullOrEmpty(providerAgendaViewParams.ProviderId) && providerAgendaViewParams.ProviderList.Any())
                {
                    Provider provider = providerAgendaViewParams.ProviderList.FirstOrDefault(x => x.Id == providerAgendaViewParams.ProviderId);
                    HeaderTitle = provider != null ? "Provider Daily Agenda for " + provider.Name : NotificationType.Description;
                }
            }

            if (NotificationType.EditParams is NewOnlineBookingEventNotification.ViewParams providerNewOnlineBookingViewParams)
            {
                string providerEmail = providerNewOnlineBookingViewParams.ProviderEmail;
                if (string.IsNullOrWhiteSpace(providerEmail))
                {
                    isValid = false;
                    ErrorInfo = "Please enter provider's email";
                }
                else
                {
                    foreach (string email in providerEmail.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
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
                    Provider provider = providerNewOnlineBookingViewParams.ProviderList.FirstOrDefault(x => x.Id == providerNewOnlineBookingViewParams.ProviderId);
                    HeaderTitle = provider != null ? "New appointment notification for " + provider.Name : NotificationType.Description;
                }
            }

            if (NotificationType.EditParams is ReminderToBookNotification.ViewParams reminderToBookViewParams)
            {
                HeaderTitle = string.Format("Patient retention {0} days", reminderToBookViewParams.ScheduledDays);
            }

            // Clears any earlier error message once everything passes, and keeps the last one set
            // when it does not.
            ErrorInfo = isValid ? string.Empty : ErrorInfo;

            if (!isValid)
            {
                return;
            }


            EM_Notification notification = null;

            // The entity is reloaded through DbContext by ID, so the changes below are made on the
            // instance the context tracks.
            if (CurrentNotification != null)
            {
                notification =
                    DbContext.EM_Notification.FirstOrDefault(
                        notification1 => notification1.ID == CurrentNotification.ID);
            }

            // Covers both a brand-new notification and one whose row is no longer found by ID; in
            // both cases a new row is created.
            if (notification == null)
            {
                notification = new EM_Notification
                {
                    Created = DateTime.Now,
                    CreatedBy = CommonData.User.UserName,
                    Type = NotificationType.Type,
                    EnumDeliveryType = CurrentDeliveryType,
                    Status = IsEnabled ? (byte)1 : (byte)0,

                };
                // Whether a new notification gets an enable date depends on the entity's
                // IsAvailable after Status has been set from IsEnabled.
                if (notification.IsAvailable)
                {
                    notification.LastEnabledDate = DateTime.Now;
                }

                notification.Description = HeaderTitle;
                DbContext.EM_Notification.Add(notification);
                // Saved right away and kept as CurrentNotification so that the attachment steps
                // below can filter and link files by CurrentNotification.ID.
                DbContext.SaveChanges();

                CurrentNotification = notification;
            }
            else
            {
                var notificationStatus = IsEnabled ? (byte)1 : (byte)0;
                // For an existing notification, LastEnabledDate is stamped only when it goes from
                // unavailable to enabled, not on every save while enabled.
                if (!notification.IsAvailable && notificationStatus == 1)
                {
                    notification.LastEnabledDate = DateTime.Now;
                }
            }

            notification.Type = NotificationType.Type;
            notification.Status = IsEnabled ? (byte)1 : (byte)0;
            notification.Params = NotificationType.EditParams?.ToString();
            notification.Description = HeaderTitle;
            notification.EmailSubjectPlainText = Subject ?? NotificationType.DefSubject;
            // SMS bodies are stored as HTML converted from the editor's XAML, and email bodies as
            // the editor's HTML; in both cases an empty editor falls back to the type's default
            // body.
            notification.EmailBodyHtml = CurrentDeliveryType == DeliveryType.SMS
                                             ? !string.IsNullOrEmpty(BodyXaml)
                                                   ? HtmlFromXamlConverter.ConvertXamlToHtml(BodyXaml)
                                                   : NotificationType.DefSmsBody
                                             : !string.IsNullOrEmpty(BodyHtml) ? BodyHtml : NotificationType.DefEmailBody;
            notification.EnumDeliveryType = CurrentDeliveryType;
            notification.UserName = CommonData.User.UserName;
            notification.ComputerName = Environment.MachineName;
            notification.EventType = "EDIT";

            // Finds the stored file rows for this notification whose IDs no longer appear in
            // Attachments. ToArray loads the rows first, so the comparison with the in-memory
            // Attachments runs outside the database query.
            foreach (EM_NotificationFiles em_notificationFiles in DbContext.EM_NotificationFiles
                .Where(dd => dd.NotificationID == CurrentNotification.ID)
                .ToArray().Where(t => Attachments.All(a => a.Id != t.ID))
                .ToList())
            {
                // An empty FileContent marks a file kept in the file store rather than in the row,
                // so only then is the stored file deleted as well; a failed delete is reported,
                // and the row is removed anyway.
                if (em_notificationFiles.FileContent != null && em_notificationFiles.FileContent.Length == 0)
                {
                    FileDocument document = new FileDocument(DbContext, FileTypeEnum.Notification, notification.ID,
                        em_notificationFiles.FileName);
                    string err;
                    if (!document.FileHandler.FileDelete(out err))
                    {
                        CommonData.ErrorMessage($"Failed on delete file {document.SvnPathTemplate}: {err}", "Error");
                    }
                }
                DbContext.EM_NotificationFiles.Remove(em_notificationFiles);
                DbContext.SaveChanges();
            }

            // Only attachments with a negative Id are new; those with a stored Id were already
            // handled by the removal step above.
            foreach (FileAttachment attachedFile in Attachments.Where(a => a.Id < 0).ToList())
            {
                string fileName = PdfHelper.GetFileName(attachedFile.FileName);

                var file = new EM_NotificationFiles
                {
                    NotificationID = CurrentNotification.ID,
                    FileName = fileName,
                    FileContent = new byte[0]

                };

                FileDocument document = new FileDocument(DbContext, FileTypeEnum.Notification, notification.ID,
                    file.FileName);
                string err;
                // If writing to the file store fails, the bytes are stored in the row instead, so
                // the attachment still saves and later counts as a database-held file rather than
                // a store-held one.
                if (!document.FileHandler.FileSave(attachedFile.Content, true, out err))
                {
                    CommonData.ErrorMessage($"Failed on save file {document.SvnPathTemplate}: {err}", "Error");
                    file.FileContent = attachedFile.Content;
                }

                notification.EM_NotificationFiles.Add(file);
            }

            // Commits the field changes and the new attachment rows together; the removals were
            // already committed one by one above.
            DbContext.SaveChanges();

            // The modify notification is sent only after everything has been written, and the
            // window is closed afterwards.
            this.Notify(ModifyCommand);

            IsSavedOrDiscard = true;
            OwnerWindow.Close();
        }

        /// <summary>
        /// Sends a test using the editor's current, unsaved content. It stops quietly if
        /// CheckSettings fails, shows a prompt if the subject or body is empty, and does nothing if
        /// no recipient is given.
        /// </summary>
        private void TestSendTemplateCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            if (!CheckSettings())
            {
                return;
            }

            bool isEmail = CurrentDeliveryType == DeliveryType.Email;

            var subject = string.Empty;
            string body;
            if (CurrentDeliveryType == DeliveryType.Email)
            {
                subject = Subject;
                if (string.IsNullOrWhiteSpace(subject))
                {
                    CommonData.PromptMessage("Subject is empty!", "Prompt");
                    return;
                }

                body = BodyHtml;
                if (string.IsNullOrWhiteSpace(body))
                {
                    CommonData.PromptMessage("Body is empty!", "Prompt");
                    return;
                }
            }
            else
            {
                // SMS content is kept as XAML, so it is parsed into a FlowDocument and reduced to
                // plain text; formatting is dropped, and whitespace-only text counts as empty.
                var doc = (FlowDocument)XamlReader.Parse(BodyXaml);
                body = new System.Windows.Documents.TextRange(doc.ContentStart, doc.ContentEnd).Text;

                if (string.IsNullOrWhiteSpace(body))
                {
                    CommonData.PromptMessage("Body is empty!", "Prompt");
                    return;
                }
            }

            // An empty or null recipient is treated as a cancelled prompt, so nothing is sent.
            var sendTo = GetSendTo(isEmail, "Send test");
            if (string.IsNullOrEmpty(sendTo))
            {
                return;
            }

            SendTest(sendTo, subject, body, isEmail);
        }
    }
}
