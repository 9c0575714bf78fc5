/*
 * Builds the detail window for one email-queue entry, choosing an email or SMS template from the
 * entry's delivery type and filling in the subject, body and attachments. For email entries that
 * come from a broadcast, an empty stored body is merged from the broadcast's HTML, and attachments
 * come from the broadcast's files. Other email entries use their own attachment rows, and
 * appointment events get a generated calendar (.ics) file when none is attached. For SMS, the
 * stored body is converted from HTML to XAML. All of this runs once, in the constructor.
 */
using BroadcastServiceLib;
using BroadcastServiceLib.FileWork;
using BroadcastServiceLib.Model;
using BroadcastServiceLib.POCO;
using BroadcastServiceLib.POCO.Notifications;
using Client.Base.Extensions;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using HTMLConverter;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Veldenia.Models;
using DaltaVel.Resources;
using DeliveryType = Veldenia.Models.DeliveryType;

namespace DaltaVel.ViewModels
{
    public class QueueItemViewModel : SeparateWindowViewModel
    {
        /// <summary>
        /// Holds the delivery type exactly as the queue entry stores it. The header title shows
        /// this raw string.
        /// </summary>
        public static readonly DependencyProperty DeliveryTypeStringProperty =
            DependencyProperty.Register(nameof(DeliveryTypeString), typeof(string),
                typeof(QueueItemViewModel), null);
        public string DeliveryTypeString
        {
            get => (string)GetValue(DeliveryTypeStringProperty);
            set => SetValue(DeliveryTypeStringProperty, value);
        }

        /// <summary>
        /// Parsed enum form of the delivery type, used to choose the template, window size and
        /// loading path. It defaults to Email until the constructor sets it.
        /// </summary>
        public static readonly DependencyProperty DeliveryTypeProperty =
            DependencyProperty.Register(nameof(DeliveryType), typeof(DeliveryType),
                typeof(QueueItemViewModel), 
                new PropertyMetadata(DeliveryType.Email));
        public DeliveryType DeliveryType
        {
            get => (DeliveryType)GetValue(DeliveryTypeProperty);
            set => SetValue(DeliveryTypeProperty, value);
        }

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register(nameof(CurrentItem), typeof(EM_EmailQueue),
                typeof(QueueItemViewModel), null);
        public EM_EmailQueue CurrentItem
        {
            get => (EM_EmailQueue)GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        public static readonly DependencyProperty AttachmentsProperty =
            DependencyProperty.Register(nameof(Attachments), typeof(ObservableCollection<FileAttachment>),
                typeof(QueueItemViewModel), null);
        public ObservableCollection<FileAttachment> Attachments
        {
            get => (ObservableCollection<FileAttachment>)GetValue(AttachmentsProperty);
            set => SetValue(AttachmentsProperty, value);
        }

        public static readonly DependencyProperty SubjectProperty =
            DependencyProperty.Register(nameof(Subject), typeof(string),
                typeof(QueueItemViewModel));
        public string Subject
        {
            get => (string)GetValue(SubjectProperty);
            set => SetValue(SubjectProperty, value);
        }

        public static readonly DependencyProperty BodyXamlProperty =
            DependencyProperty.Register(nameof(BodyXaml), typeof(string),
                typeof(QueueItemViewModel), null);
        public string BodyXaml
        {
            get => (string)GetValue(BodyXamlProperty);
            set => SetValue(BodyXamlProperty, value);
        }

        public static readonly DependencyProperty BodyHtmlProperty =
            DependencyProperty.Register(nameof(BodyHtml), typeof(string),
                typeof(QueueItemViewModel), null);
        public string BodyHtml
        {
            get => (string)GetValue(BodyHtmlProperty);
            set => SetValue(BodyHtmlProperty, value);
        }

        public QueueItemViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, EM_EmailQueue queueItem, Veldenia.Models.Client client)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "QueueLog/QueueItemView.xaml";
            ViewTemplate = "QueueItemViewTemplate";

            CurrentItem = queueItem;
            
            DeliveryTypeString = CurrentItem.DeliveryType;
            // Enum.Parse matches member names case-sensitively and throws if the stored string
            // names no DeliveryType member, so construction fails for an unknown type.
            DeliveryType = (DeliveryType) Enum.Parse(typeof(DeliveryType), CurrentItem.DeliveryType); 
            // A null client leaves an empty name after the dash. For example, "New Appointment
            // (Email) - " followed by the client name when one is present.
            HeaderTitle = $"{CurrentItem.EventType} ({DeliveryTypeString}) - {client?.ClientName}";
            WindowTitle = "Queue log item";
            ownerWindow.MinHeight = 600;
            ownerWindow.MinWidth = 800;
            OwnerWindow.WindowState = WindowState.Normal;
            OwnerWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The default header commands are cleared so that only Discard is offered in this
            // window.
            HeaderPanelCommands.Clear();
            HeaderPanelCommands.Add(DiscardCommand);

            // Only Email selects the email template. Every other delivery type falls through to
            // the SMS template.
            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary,
                DeliveryType == DeliveryType.Email
                    ? "QueueEMailItemViewTemplate"
                    : "QueueSmsItemViewTemplate");

            Attachments = new ObservableCollection<FileAttachment>();

            // The broadcast id is RefID only for broadcast entries. It is 0 when the entry is not
            // a broadcast or RefID is null, and 0 skips the broadcast lookup below.
            int broadcastId = CurrentItem.IsBroadcast ? CurrentItem.RefID ?? 0 : 0;

            if (DeliveryType == DeliveryType.Email)
            {
                // Sizes the window relative to the work area. For example, a 1920x1040 work area
                // gives a 1344x832 window.
                OwnerWindow.Width = SystemParameters.WorkArea.Width * 0.7;
                OwnerWindow.Height = SystemParameters.WorkArea.Height * 0.8;
                Subject = CurrentItem.EmailSubject;
                BodyHtml = CurrentItem.EmailBody;

                if (CurrentItem.IsBroadcast)
                {
                    EM_Broadcast broadcast =
                        broadcastId > 0 ? DbContext.EM_Broadcast.Find(broadcastId) : null;

                    if (broadcast != null)
                    {
                        // The broadcast template is merged only when the queue entry has no stored
                        // body. A null ClientID is passed as client 0.
                        if (string.IsNullOrEmpty(BodyHtml))
                        {
                            MailMergeService mergeService =
                                new MailMergeService(DbContext.GetServerName(), DbContext.GetDatabaseName());
                            BodyHtml = mergeService
                                .MergeToHtml(broadcast.EmailBodyHtml, (long)(CurrentItem.ClientID ?? 0),
                                    invoiceId: broadcast.InvoiceID,
                                    reportId: broadcast.ReportId);
                        }

                        foreach (EM_BroadcastFiles broadcastFile in broadcast.EM_BroadcastFiles)
                        {
                            FileAttachment attachment = new FileAttachment
                            {
                                Id = broadcastFile.ID,
                                Content = broadcastFile.FileContent,
                                Path = broadcastFile.FileName
                            };

                            // Content that is present but zero-length is reloaded from file
                            // storage by broadcast id and file name. Null content is not reloaded,
                            // and the check below then skips it.
                            if (attachment.Content != null && !attachment.Content.Any())
                            {
                                FileDocument file = new FileDocument(
                                    DbContext, FileTypeEnum.Broadcast,
                                    broadcast.ID, broadcastFile.FileName);
                                attachment.Content = file.FileHandler.FileLoad(out string errorMessage);
                                // An error is shown only when loading returned null and gave a
                                // message. Either way, an attachment with null content is dropped.
                                if (attachment.Content == null && !string.IsNullOrEmpty(errorMessage))
                                {
                                    CommonData.ErrorMessage(
                                        $"Failed on load file {file.SvnPathTemplate}: {errorMessage}", "Error");
                                }
                            }
                            
                            // Only attachments that ended up with content are listed.
                            if (attachment.Content != null)
                            {
                                Attachments.Add(attachment);
                            }
                        }
                    }
                }
                else
                {
                    // Non-broadcast entries follow the same reload rule as above. File storage is
                    // keyed on the queue entry's own ID with the EMail file type.
                    foreach (EM_EmailAttachments emailAttachment in CurrentItem.EM_EmailAttachments)
                    {
                        FileAttachment attachment =
                            new FileAttachment
                            {
                                Id = emailAttachment.ID,
                                Content = emailAttachment.FileContent,
                                Path = emailAttachment.FileName
                            };
                        if (attachment.Content !=  null && !attachment.Content.Any())
                        {
                            FileDocument file = new FileDocument(
                                DbContext, FileTypeEnum.EMail,
                                (int)CurrentItem.ID, emailAttachment.FileName);
                            attachment.Content = file.FileHandler.FileLoad(out string errorMessage);
                            if (attachment.Content == null && !string.IsNullOrEmpty(errorMessage))
                            {
                                CommonData.ErrorMessage(
                                    $"Failed on load file {file.SvnPathTemplate}: {errorMessage}", "Error");
                            }
                        }

                        if (attachment.Content != null)
                        {
                            Attachments.Add(attachment);
                        }
                    }

                    // A calendar file is generated only for these two event types, and only if no
                    // listed attachment name already ends in .ics in any letter case.
                    if ((queueItem.EventType == "Appointment Reminder"
                         || queueItem.EventType == "New Appointment")
                        && !Attachments.Any(f => f.FileName.ToLower().EndsWith(".ics")))
                    {
                        // AppIds is a pipe-separated list, so "12|15" gives bookings 12 and 15.
                        // When it is empty, the single RefID is used, or 0 if RefID is null. A
                        // segment that is not a number makes long.Parse throw.
                        long[] appIds = !string.IsNullOrEmpty(queueItem.AppIds)
                            ? queueItem.AppIds.Split('|').Select(long.Parse).ToArray()
                            : new long[] {queueItem.RefID ?? 0};

                        // Book, Activity
                        AppointmentDetails[] appDetails =
                            DbContext.Schedule_Book
                                .Where(b => appIds.Contains((long) b.book_id))
                                .ToList()
                                .Select(b =>
                                {
                                    // The earlier ToList runs the booking query first, so this
                                    // projection runs in memory and issues one activity lookup per
                                    // booking. ActivityName is null when no activity matches.
                                    Activity activity = DbContext.Activities
                                        .FirstOrDefault(a => a.activity_id == b.activity_id);

                                    // Start and end combine the booking date with the time of day
                                    // from each time field. For example, a 09:30 start time yields
                                    // 09:30 on the booking date.
                                    return new AppointmentDetails
                                    {
                                        BookId = (long) b.book_id,
                                        PatientId = (long) (b.client_id ?? 0),
                                        AppointmentStart =
                                            b.app_date.Value.Add(b.app_start_time.Value.TimeOfDay),
                                        AppointmentEnd =
                                            b.app_date.Value.Add(b.app_end_time.Value.TimeOfDay),
                                        ActivityName =
                                            activity?.activity_name
                                    };
                                })
                                .ToArray();

                        // The generated attachment is shown here and added to the list without the
                        // null-content check used for stored attachments.
                        EM_EmailAttachments attachment =
                            Notification.MakeIcs(DbContext, appDetails,
                                queueItem.EventType);
                        FileAttachment f = new FileAttachment
                        {
                            Id = attachment.ID,
                            Content = attachment.FileContent,
                            Path = attachment.FileName
                        };

                        Attachments.Add(f);
                    }
                }
            }
            else
            {
                // SMS windows get a fixed size equal to the minimum size set above.
                OwnerWindow.Width = 800;
                OwnerWindow.Height = 600;

                // SMS text is stored in the EmailBody field and converted to XAML for display.
                BodyXaml =
                    HtmlToXamlConverter.ConvertHtmlToXaml(CurrentItem.EmailBody, true);
            }
        }
        
    }
}
