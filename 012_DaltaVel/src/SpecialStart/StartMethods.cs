/*
 * Provides entry routines for special start modes. Three routines (invoice, eClaims response,
 * printout) check that a folder holds PDF files and that the mail server settings pass. They then
 * open a main window whose view model composes a message with those files. SendInvitation sends a
 * telemedicine invitation by email or SMS without a window and reports the outcome as the process
 * exit code. ShowMailSettings opens the settings screen and is also the fallback when a check
 * fails and the user agrees to configure. Each routine sets the shutdown mode first:
 * OnLastWindowClose before shutting down, or OnMainWindowClose before handing control to a window,
 * so closing that window ends the process.
 */
using Client.Base.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DaltaVel.Dialogs;
using BroadcastServiceLib;
using System.IO;
using DaltaVel.ViewModels;
using DaltaVel.Resources;
using Veldenia.Models;
using System.Windows.Markup;
using System.Windows.Documents;
using BroadcastServiceLib.ca.smsgateway;
using BroadcastServiceLib.FileWork;
using BroadcastServiceLib.POCO;
using BroadcastServiceLib.POCO.Notifications;
using HTMLConverter;
using UniversalInfrastructure.Communication.EBroadcastProcess;

namespace DaltaVel.SpecialStart
{
    public static class StartMethods
    {
        private const string MessageTitle = "";

        /// <summary>
        /// The folder is checked before invoiceId is parsed, so an empty folder is reported even
        /// when the id is bad. A non-numeric id makes double.Parse throw FormatException.
        /// </summary>
        public static void SendInvoice(Type windowType, string invoiceId, string directoryPath)
        {
            var app = Application.Current;

            // The folder must exist and hold at least one top-level file whose extension,
            // lower-cased, is '.pdf', so 'A.PDF' counts. Subfolders are not searched.
            if (!Directory.Exists(directoryPath) || !Directory.GetFiles(directoryPath).Any(f => (Path.GetExtension(f).ToLower() == ".pdf")))
            {
                CommonData.ErrorMessage("No PDF-files in " + directoryPath, "No file");

                // Deletes the folder recursively with its content. The existence check is needed
                // because Directory.Delete throws on a missing folder.
                if (Directory.Exists(directoryPath))
                    Directory.Delete(directoryPath, true);
                app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                // Shutdown does not stop this method, so the return is what keeps the code below
                // from running.
                app.Shutdown();

                return;
            }
            double invoiceID = double.Parse(invoiceId);

            using (var dbContext = new UniversalCPRContext())
            {
                // Only the presence of an invoice row with this ID is tested; its data is not used
                // here.
                if (dbContext.InvoceGeneralInfoes.FirstOrDefault(inv => inv.InvoiceID == invoiceID) == null)
                {
                    CommonData.ErrorMessage("Response for invoice № " + invoiceId + " not found",
                            "Not found");

                    if (Directory.Exists(directoryPath))
                        Directory.Delete(directoryPath, true);
                    app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                    app.Shutdown();

                    return;
                }

                bool goToSettings;
                // On failure the folder is deleted before either branch, so the files are gone
                // even when the user chooses to configure settings. In that case the settings
                // window opens instead of the invoice window.
                if (!CheckMailSettings(dbContext, out goToSettings))
                {
                    if (Directory.Exists(directoryPath))
                        Directory.Delete(directoryPath, true);

                    if (goToSettings)
                    {
                        ShowMailSettings(windowType, DeliveryType.Email.ToString());
                        return;
                    }

                    app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                    app.Shutdown();

                    return;
                }

                // ToList loads every template, so IsNewInvoiceTemplate is tested in memory and the
                // first match wins. With no match, body and subject fall back to empty strings.
                var tmpl = dbContext.EM_Template.ToList().FirstOrDefault(template => template.IsNewInvoiceTemplate);
                var broadcast = new EM_Broadcast
                {
                    InvoiceID = invoiceID,
                    Description = "New Invoice Notification",
                    EmailBodyHtml = tmpl?.EmailBodyHtml ?? string.Empty,
                    EmailSubjectPlainText = tmpl?.EmailSubjectPlainText ?? string.Empty,
                };

                // The mode is set before the window exists, and the window is made MainWindow, so
                // closing it ends the process. windowType must be MainWindow or a subclass with a
                // parameterless constructor, or the cast throws.
                app.ShutdownMode = ShutdownMode.OnMainWindowClose;
                var messageWindow = (MainWindow)Activator.CreateInstance(windowType);
                // The view model gets the folder and the prefilled broadcast but not dbContext.
                // Show returns at once, so the context is disposed as soon as the using block
                // ends.
                messageWindow.ViewModel = new BroadcastCreateInvoiceViewModel(messageWindow, directoryPath, broadcast);
                app.MainWindow = messageWindow;
                app.MainWindow.Show();
            }
        }

        /// <summary>
        /// Unlike SendInvoice, both arguments are parsed before the folder check. A bad documentId
        /// or flagInvoice therefore throws before any message. bool.Parse accepts 'true' or 'false'
        /// in any letter case and throws on other text.
        /// </summary>
        public static void SendEClaimsResponse(Type windowType, string documentId, string directoryPath, string flagInvoice = "true")
        {
            var app = Application.Current;
            double docId = double.Parse(documentId);
            bool isInvoice = bool.Parse(flagInvoice);

            if (!Directory.Exists(directoryPath) || !Directory.GetFiles(directoryPath).Any(f => (Path.GetExtension(f).ToLower() == ".pdf")))
            {
                CommonData.ErrorMessage("No PDF-files in " + directoryPath, "No file");

                if (Directory.Exists(directoryPath))
                    Directory.Delete(directoryPath, true);
                app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                app.Shutdown();

                return;
            }

            using (var dbContext = new UniversalCPRContext())
            {
                // flagInvoice selects the lookup: invoices are matched by InvoiceID,
                // predeterminations by ReportID in PaperWorks.
                if (isInvoice
                    ? dbContext.InvoceGeneralInfoes.FirstOrDefault(inv => inv.InvoiceID == docId) == null
                    : dbContext.PaperWorks.FirstOrDefault(inv => inv.ReportID == docId) == null)
                {
                    CommonData.ErrorMessage("eClaims Response Notification for " + (isInvoice ? "invoice" : "predetermination") + " № " + documentId + " not found",
                            "Not found");

                    if (Directory.Exists(directoryPath))
                        Directory.Delete(directoryPath, true);
                    app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                    app.Shutdown();

                    return;
                }

                bool goToSettings;
                if (!CheckMailSettings(dbContext, out goToSettings))
                {
                    if (Directory.Exists(directoryPath))
                        Directory.Delete(directoryPath, true);

                    if (goToSettings)
                    {
                        ShowMailSettings(windowType, DeliveryType.Email.ToString());
                        return;
                    }
                    app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                    app.Shutdown();

                    return;
                }

                // Each kind has its own template flag. Templates are filtered in memory after
                // ToList, and the first match wins.
                var tmpl = isInvoice
                    ? dbContext.EM_Template.ToList().FirstOrDefault(template => template.IsEClaimsResponseNotificationTemplate)
                    : dbContext.EM_Template.ToList().FirstOrDefault(template => template.IsEClaimsResponseNotificationPredTemplate);

                // An invoice gets InvoiceID = docId and ReportId null. A predetermination gets
                // InvoiceID 0 and ReportId = docId. For example, documentId '57' with flagInvoice
                // 'false' gives InvoiceID 0 and ReportId 57. Without a template, the description
                // falls back to the fixed text.
                var broadcast = new EM_Broadcast
                {
                    InvoiceID = isInvoice
                    ? docId
                    : 0,
                    ReportId = isInvoice ? null : (double?)docId,
                    Description = tmpl?.Description ?? "eClaims Response Notification",
                    EmailBodyHtml = tmpl?.EmailBodyHtml ?? string.Empty,
                    EmailSubjectPlainText = tmpl?.EmailSubjectPlainText ?? string.Empty,
                };

                app.ShutdownMode = ShutdownMode.OnMainWindowClose;
                var messageWindow = (MainWindow)Activator.CreateInstance(windowType);
                messageWindow.ViewModel = new BroadcastCreateInvoiceViewModel(messageWindow, directoryPath, broadcast);
                app.MainWindow = messageWindow;
                app.MainWindow.Show();
            }
        }

        /// <summary>
        /// No document is looked up. The database is used only for the mail check, and that context
        /// is disposed before the window is built.
        /// </summary>
        public static void SendPrintout(Type windowType, string idPatient, string directoryPath)
        {
            var app = Application.Current;

            if (!Directory.Exists(directoryPath) || !Directory.GetFiles(directoryPath).Any(f => (Path.GetExtension(f).ToLower() == ".pdf")))
            {
                CommonData.ErrorMessage("No PDF-files in " + directoryPath, "No file");

                if (Directory.Exists(directoryPath))
                    Directory.Delete(directoryPath, true);
                app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                app.Shutdown();

                return;
            }

            using (var dbContext = new UniversalCPRContext())
            {
                bool goToSettings;
                if (!CheckMailSettings(dbContext, out goToSettings))
                {
                    if (Directory.Exists(directoryPath))
                        Directory.Delete(directoryPath, true);

                    if (goToSettings)
                    {
                        ShowMailSettings(windowType, DeliveryType.Email.ToString());
                        return;

                    }
                    app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                    app.Shutdown();

                    return;
                }
            }

            // Any text that does not parse ends as 0, as does an explicit 0. For example, '' or
            // 'abc' gives 0 and '123' gives 123.
            double patientId;
            if (!double.TryParse(idPatient, out patientId) || patientId == 0)
                patientId = 0;

            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            var messageWindow = (MainWindow)Activator.CreateInstance(windowType);
            messageWindow.ViewModel = new BroadcastCreatePrintoutViewModel(messageWindow, directoryPath, patientId);
            app.MainWindow = messageWindow;
            app.MainWindow.Show();
        }

        /// <summary>
        /// Runs without a window. Every path ends in Shutdown with an exit code, except the
        /// branches that hand over to ShowMailSettings. idBook must parse as an int or the code
        /// becomes InvalidArguments.
        /// </summary>
        public static void SendInvitation(Type windowType, string idBook, string sendTo)
        {
            var app = Application.Current;
            app.ShutdownMode = ShutdownMode.OnLastWindowClose;
            // Stays 0 only when a message was sent or queued successfully.
            int exitCode = 0;

            int bookId;
            if (int.TryParse(idBook, out bookId))
            {
                bool isEmail = sendTo.Contains("@");

                // This is the helper's type entry, separate from the stored notification row. If
                // it is null, the ?. below leaves appointment null, so the code becomes
                // AppointmentDetailsNotFound. Its Description is used later only when it is not
                // null.
                var notificationType = NotificationHelper.NotificationTypes
                    .FirstOrDefault(t => t.Type == NotificationTypeParameters.TelemedicineInvitation);

                using (var dbContext = new UniversalCPRContext())
                {
                    try
                    {
                        // The first notification with this type and delivery type wins; none found
                        // gives NotificationNotFound.
                        var notification = dbContext.EM_Notification
                           .FirstOrDefault(n => n.Type == NotificationTypeParameters.TelemedicineInvitation && n.DeliveryType == (isEmail ? "Email" : "SMS"));

                        if (notification != null)
                        {
                            // Server and database names come from the same context, so appointment
                            // details and merge fields are read from the same database.
                            var svrName = dbContext.GetServerName();
                            var dbName = dbContext.GetDatabaseName();
                            var appointment = ((TelemedicineInvitationNotification)notificationType)?.GetAppointmentDetails(svrName, dbName, notification, bookId);

                            if (appointment != null)
                            {
                                // The merge service and the queue record take the patient id as a
                                // long.
                                var patId = (long)appointment.PatientId;

                                var mergeService = new BroadcastServiceLib.POCO.MailMergeService(svrName, dbName);
                                // The HTML body is merged before the channel branch and serves
                                // both channels; for SMS it is reduced to plain text below.
                                string body = mergeService.MergeToHtml(notification.EmailBodyHtml, patId, appointment);
                                string errorMessage;

                                if (isEmail)
                                {
                                    bool goToSettings;
                                    // The mail check runs after the merge but before anything is
                                    // sent or logged. When the user declines to configure, the app
                                    // exits with code -999 and nothing is written to the queue.
                                    if (!CheckMailSettings(dbContext, out goToSettings))
                                    {
                                        if (goToSettings)
                                            ShowMailSettings(windowType, DeliveryType.Email.ToString());
                                        else
                                        {
                                            app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                                            app.Shutdown(-999);
                                        }
                                        return;
                                    }

                                    string subject = mergeService.MergeToText(notification.EmailSubjectPlainText, patId, true, appointment);
                                    List<MailFile> mailFiles = new List<MailFile>();
                                    List<EM_EmailAttachments> attachments = new List<EM_EmailAttachments>();

                                    // Each stored file goes into both lists, unless its content
                                    // ends up null.
                                    if (notification.EM_NotificationFiles.Any())
                                    {
                                        foreach (var file in notification.EM_NotificationFiles)
                                        {
                                            var content = file.FileContent;

                                            // A zero-length stored content is loaded through
                                            // FileDocument instead. A null content is skipped, as
                                            // is any file whose load returns null. The load's
                                            // errorMessage is overwritten by SendEmail below.
                                            if (content != null && content.Length == 0)
                                                content = new FileDocument(dbContext, FileTypeEnum.Notification, notification.ID, file.FileName).FileHandler.FileLoad(out errorMessage);

                                            if (content != null)
                                            {
                                                // The outgoing mail gets each file with a generic
                                                // binary content type. The attachment list keeps the
                                                // same bytes for the queue record.
                                                mailFiles.Add(new MailFile
                                                {
                                                    FileName = file.FileName,
                                                    FileContent = content,
                                                    ContentType = "application/octet-stream"
                                                });
                                                attachments.Add(new EM_EmailAttachments
                                                {
                                                    FileName = file.FileName,
                                                    FileContent = content
                                                });
                                            }
                                        }
                                    }

                                    // An empty file list is passed as null rather than as an empty
                                    // array.
                                    bool messageSended = SendClient.SendEmail(sendTo, subject, body, mailFiles.Any() ? mailFiles.ToArray() : null, out errorMessage);
                                    // A failed send sets ExceptionInCrossProcessRequest but is
                                    // still logged below with its error. A success clears the
                                    // error to null.
                                    exitCode = messageSended ? 0 : ExitStatus.ExceptionInCrossProcessRequest;
                                    if (messageSended)
                                        errorMessage = null;

                                    // The sent message is recorded in the queue whether or not
                                    // sending succeeded, under the appointment number and the
                                    // notification type's description.
                                    BroadcastServiceLib.EmailQueueHelper.AddSentToEmailQueue(dbContext,
                                                                                             sendTo,
                                                                                             DeliveryType.Email,
                                                                                             body,
                                                                                             subject,
                                                                                             ReportNumberTypeParameters.Appointment,
                                                                                             bookId,
                                                                                             notificationType.Description,
                                                                                             patId,
                                                                                             attachments,
                                                                                             errorMessage);
                                }
                                else
                                {
                                    bool goToSettings;
                                    // When the user agrees to configure, ShowMailSettings is
                                    // called with 'SMS', which raises MustShowSmsSettingsOnStart.
                                    if (!CheckSmsSettings(dbContext, out goToSettings))
                                    {
                                        if (goToSettings)
                                            ShowMailSettings(windowType, DeliveryType.SMS.ToString());
                                        else
                                        {
                                            app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                                            app.Shutdown(-999);
                                        }
                                        return;
                                    }

                                    // The merged HTML is converted to XAML and parsed as a
                                    // FlowDocument. Its full text range gives the SMS text without
                                    // markup, e.g. '<p>Your visit is <b>today</b></p>' yields
                                    // 'Your visit is today'.
                                    FlowDocument fd = XamlReader.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(body, true)) as FlowDocument;
                                    var message = new TextRange(fd.ContentStart, fd.ContentEnd).Text;

                                    SMSSendMessageResponse smsResponse = SendClient.SendSMS(sendTo, message);
                                    // Only QueuedSuccessfully is checked. Success gives no error
                                    // and exit code 0; failure keeps the response's error text and
                                    // sets ExceptionInCrossProcessRequest.
                                    errorMessage = smsResponse.QueuedSuccessfully
                                                  ? null
                                                  : smsResponse.ErrorMessage;
                                    exitCode = smsResponse.QueuedSuccessfully
                                                 ? 0
                                                 : ExitStatus.ExceptionInCrossProcessRequest;

                                    // An SMS is logged with an empty subject and no attachments,
                                    // plus the gateway's message id.
                                    BroadcastServiceLib.EmailQueueHelper.AddSentToEmailQueue(dbContext,
                                                                                             sendTo,
                                                                                             DeliveryType.SMS,
                                                                                             message,
                                                                                             string.Empty,
                                                                                             ReportNumberTypeParameters.Appointment,
                                                                                             bookId,
                                                                                             notificationType.Description,
                                                                                             patId,
                                                                                             null,
                                                                                             errorMessage,
                                                                                             smsResponse.MessageID);
                                }
                            }
                            else
                                exitCode = ExitStatus.AppointmentDetailsNotFound;
                        }
                        else
                            exitCode = ExitStatus.NotificationNotFound;
                    }
                    catch (Exception)
                    {
                        // Any exception inside the try becomes CrossProcessRequestError: from the
                        // database, the merge, the HTML conversion, the sending, or
                        // ShowMailSettings. The exception details are not kept.
                        exitCode = ExitStatus.CrossProcessRequestError;
                    }
                }
            }
            else
                exitCode = ExitStatus.InvalidArguments;

            // Reached by every path that did not return early; the process exits with the
            // collected code.
            app.Shutdown(exitCode);
        }

        /// <summary>
        /// deliveryType must be an exact DeliveryType name, because Enum.Parse is case-sensitive
        /// and throws on anything else. The permission check runs first, so a user without
        /// permission sees the message even for a bad name.
        /// </summary>
        public static void ShowMailSettings(Type windowType, string deliveryType)
        {
            var app = Application.Current;

            // Without any of the three settings permissions, the app shows an error and shuts
            // down.
            if (!CommonData.ConfigureSettingsEnabled)
            {
                CommonData.ErrorMessage("You do not have permission to access the " + deliveryType + " server settings.", "Error");
                app.ShutdownMode = ShutdownMode.OnLastWindowClose;
                app.Shutdown();
                return;
            }

            // Email sets the e-mail start flag, and every other valid name sets the SMS flag.
            // CommonData.ShowSettingsOnStart reads these flags.
            if ((DeliveryType)Enum.Parse(typeof(DeliveryType), deliveryType) == DeliveryType.Email)
                CommonData.MustShowEMailSettingsOnStart = true;
            else
                CommonData.MustShowSmsSettingsOnStart = true;

            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            var messageWindow = (MainWindow)Activator.CreateInstance(windowType);
            messageWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Unlike the send routines, this opens the general main view model instead of a
            // broadcast view model.
            messageWindow.ViewModel = new MainViewModel(messageWindow);
            app.MainWindow = messageWindow;
            app.MainWindow.Show();
            return;
        }

        /// <summary>
        /// Returns an empty string when the user declines protection, or when the dialog returns
        /// false or null. An empty result therefore means no password.
        /// </summary>
        public static string GetPassword(Window ownerWindow)
        {
            if (!CommonData.Confirm("Do you want to password protect the attachment?", "Password protect"))
                return string.Empty;

            var dialog = new GetPasswordDialog { Owner = ownerWindow };
            if (dialog.ShowDialog() == true)
                return dialog.Result;
            else
                return string.Empty;
        }

        /// <summary>
        /// Results 0 (not configured) and 2 (not valid) return false, with goToSettings taken from
        /// the user's answer. Any other result passes with goToSettings false. For example, result
        /// 2 with a yes answer returns false and goToSettings true, and the caller then opens the
        /// settings.
        /// </summary>
        private static bool CheckMailSettings(UniversalCPR dbContext, out bool goToSettings)
        {
            var result = EmailQueueHelper.CheckMailServerSettings(dbContext);
            switch (result)
            {
                case 0:
                    goToSettings = CommonData.Confirm("The Mail Server settings are not configured!" + Environment.NewLine + "The email cannot be send." + Environment.NewLine + "Do you want to configure the Mail Server settings now ?");
                    return false;
                case 2:
                    goToSettings = CommonData.Confirm("The Mail Server settings are not valid!" + Environment.NewLine + "The email cannot be send." + Environment.NewLine + "Do you want to configure the Mail Server settings now ?");
                    return false;
                default:
                    goToSettings = false;
                    return true;
            }
        }

        /// <summary>
        /// goToSettings starts false so it is assigned on the passing path. The user is asked only
        /// when the SMS check fails, and the check's result is returned unchanged.
        /// </summary>
        private static bool CheckSmsSettings(UniversalCPR dbContext, out bool goToSettings)
        {
            goToSettings = false;
            var result = EmailQueueHelper.CheckSmsServerSettings(dbContext);
            if(!result)
                goToSettings = CommonData.Confirm("The SMS Server settings are not configured!" + Environment.NewLine + "The SMS cannot be send." + Environment.NewLine + "Do you want to configure the SMS Server settings now ?");
            return result;
        }
    }
}
