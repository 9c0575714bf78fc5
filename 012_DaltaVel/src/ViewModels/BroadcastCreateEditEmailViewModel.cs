/*
 * Creates, edits and shows email broadcasts in a WPF view model built on the shared broadcast base
 * class. The constructor picks a read-only completed template when the stored status is 2 or
 * higher; otherwise it picks the editable template and wires the recipient and send commands. It
 * then shows a loading template and calls Refresh. OnRefresh copies the stored broadcast's body,
 * subject, schedule start, recipients and attachments into bindable properties on the UI thread
 * and rebuilds the header commands. SaveBroadcast writes them back through DbContext, replacing
 * recipient rows and reconciling file rows and external file storage, then closes the owner
 * window.
 */
using BroadcastServiceLib.FileWork;
using BroadcastServiceLib.Model;
using Client.Base.ViewModels;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DaltaVel.Dialogs;
using DaltaVel.Resources;
using DaltaVel.Vm;
using Veldenia.Models;
using DaltaVel.Utils;
using DaltaVel.ViewModels.AbstractLayer;

namespace DaltaVel.ViewModels
{
    public class BroadcastCreateEditEmailViewModel : AbstractBroadcastViewModel
    {
        /// <summary>
        /// Resource key of the editable view, used whenever the broadcast is not completed.
        /// </summary>
        private const string BroadcastViewTemplate = "BroadcastCreateEditEmailViewTemplate";
        /// <summary>
        /// Fixed at construction; it chooses the view template and whether OnRefresh fills the sent
        /// and failed lists.
        /// </summary>
        private readonly bool _isCompleted;

        /// <summary>
        /// A null broadcast means a new email broadcast that has no stored rows yet.
        /// </summary>
        public BroadcastCreateEditEmailViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, EM_Broadcast broadcast = null)
            : base(ownerWindow, tableOfContentViewModelViewManager, DeliveryType.Email)
        {
            TemplatesResourceDictionary = "Broadcasts/BroadcastCreateEditEmailView.xaml";

            CurrentBroadcast = broadcast;

            // The stored sender wins; otherwise the settings from-name if non-empty, else the
            // settings email. Example: stored EmailFrom empty and from-name empty gives
            // UserSettingsEmail.
            FromEmail = String.IsNullOrEmpty(CurrentBroadcast?.EmailFrom)
                ? !String.IsNullOrEmpty(UserSettingsFromName)
                    ? UserSettingsFromName
                    : UserSettingsEmail
                : CurrentBroadcast.EmailFrom;
            HeaderTitle = CurrentBroadcast?.Description ?? "Untitled Email";
            WindowTitle = HeaderTitle;

            // The cast to int? makes the comparison lifted, so a null broadcast yields false and a
            // new broadcast is never treated as completed.
            _isCompleted = (int?)CurrentBroadcast?.Status >= 2;

            if (_isCompleted)
            {
                // Size is applied in the Normal state at 80% by 90% of the work area; a 1920 by
                // 1040 work area gives 1536 by 936.
                ownerWindow.WindowState = WindowState.Normal;
                ownerWindow.Width = SystemParameters.WorkArea.Width * 0.8;
                ownerWindow.Height = SystemParameters.WorkArea.Height * 0.9;

                // A completed broadcast is read-only, so it starts flagged as saved or discarded.
                IsSavedOrDiscard = true;
                ViewTemplate = CompletedBroadcastViewTemplate;
            }
            else
            {
                ViewTemplate = BroadcastViewTemplate;
                // Scheduling starts switched on exactly when the stored broadcast has schedule
                // text.
                IsSchedule = CurrentBroadcast?.Schedule != null;

                SelectRecipientsCommand.Executed += SelectRecipientsCommand_Executed;

                // Users limited to viewing get no Send handler or binding; OnRefresh applies the
                // same check to leave Send out of the header.
                if (!CommonData.UserIsEnabled("Only view broadcasts"))
                {
                    SendCommand.Executed += SendCommand_Executed;

                    // Send is enabled only while this view model's NoErrors is true.
                    BindingOperations.SetBinding(SendCommand, ModelCommand.IsEnabledProperty,
                        new Binding("NoErrors") { Source = this });
                }
            }

            // This placeholder stays until OnRefresh swaps in ViewTemplate.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, "LoadingTemplate");
            Refresh();
            InvolveModificationListener();
        }

        /// <summary>
        /// Any failure is returned rather than thrown, and null means success. The task only hosts
        /// a blocking Dispatcher.Invoke, so all the real work runs on the UI thread.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            Task task = new Task(() =>
            {
                try
                {
                    // All view-model updates are marshalled to the UI thread, because these
                    // dependency properties and collections belong to it; Invoke waits for the
                    // callback and passes its exceptions to the surrounding try.
                    Dispatcher.Invoke((Action)(() =>
                    {
                        // A new broadcast gets an empty body and subject.
                        SetBodyHtml(CurrentBroadcast != null ? CurrentBroadcast.EmailBodyHtml : string.Empty);
                        Subject = CurrentBroadcast != null ? CurrentBroadcast.EmailSubjectPlainText : string.Empty;

                        // With no stored schedule the start defaults to now; otherwise it is the
                        // start parsed from the schedule text.
                        ScheduleStartDate = String.IsNullOrEmpty(CurrentBroadcast?.Schedule)
                            ? DateTime.Now
                            : Schedule.CreateFromText(CurrentBroadcast.Schedule).StartDateTime;

                        // Status comes from IsSuccess: null gives Pending, true gives Sent and
                        // false gives Failed. With a null broadcast the ?. yields null, which the
                        // next line replaces with an empty list.
                        var recipients = CurrentBroadcast?.EM_BroadcastRecipients.Select(x=> new Recipient() { SendTo = x.SendTo.Trim(), FirstName = x.RecepientName, IsSelected = true, Id = x.ID, PatientId = (long)x.PatientID, Status= x.IsSuccess != null ? (bool)x.IsSuccess ? "Sent" : "Failed" : "Pending"});
                        recipients = recipients ?? new List<Recipient>();
                        
                        Recipients = new ObservableCollection<Recipient>(recipients);

                        if (CurrentBroadcast != null)
                        {
                            // Each stored file row becomes an attachment that keeps its row ID,
                            // which SaveBroadcast later matches against.
                            foreach (var attachment in CurrentBroadcast.EM_BroadcastFiles)
                            {
                                FileAttachment fileAttachment = new FileAttachment {Id = attachment.ID, Content = attachment.FileContent, Path = attachment.FileName};

                                // Non-null but empty content marks a file kept in external
                                // storage, as SaveBroadcast writes such rows with byte[0]. Null
                                // content is neither loaded nor added.
                                if (attachment.FileContent != null && !attachment.FileContent.Any())
                                {
                                    FileDocument file = new FileDocument(DbContext, FileTypeEnum.Broadcast, CurrentBroadcast.ID, attachment.FileName);

                                    // FileLoad returns the bytes, or null with an error message,
                                    // which is reported to the user.
                                    fileAttachment.Content = file.FileHandler.FileLoad(out var errorMessage);

                                    if (fileAttachment.Content == null && !String.IsNullOrEmpty(errorMessage))
                                        CommonData.ErrorMessage($"Failed on load file {file.SvnPathTemplate}: {errorMessage}",
                                            "Error");
                                    // On a failed load the attachment falls back to the stored
                                    // empty array.
                                    fileAttachment.Content = fileAttachment.Content ?? attachment.FileContent;
                                }

                                // A stored file that fails to load keeps its empty content, so the
                                // next save keeps its row; attachments with no content are left out.
                                if (fileAttachment.Content != null)
                                    Attachments.Add(fileAttachment);
                            }

                            // Recipients are split by status text; Pending ones appear in neither
                            // list.
                            if (_isCompleted)
                            {
                                SentRecipients = new ObservableCollection<Recipient>(Recipients.Where(r => r.Status == "Sent").ToArray());
                                FailedRecipients = new ObservableCollection<Recipient>(Recipients.Where(r => r.Status == "Failed").ToArray());
                            }
                        }
                        
                        //Header panel commands
                        HeaderPanelCommands.Clear();
                        // Both header lists are cleared first so that repeated refreshes do not
                        // duplicate commands; the adds below fix the order as apply template,
                        // discard, send, save.
                        SecondaryHeaderPanelCommands.Clear();

                        HeaderPanelCommands.Add(ApplyTemplateCommand);

                        HeaderPanelCommands.Add(DiscardCommand);

                        if (!CommonData.UserIsEnabled("Only view broadcasts"))
                        {
                            HeaderPanelCommands.Add(SendCommand);
                        }

                        HeaderPanelCommands.Add(SaveCommand);

                        //Load template view
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                    }));
                }
                catch (Exception e)
                {
                    // Captured here so the awaiting caller receives it as the return value.
                    exception = e;
                }
            });

            // A task built with new Task does not run until Start, so awaiting it without this
            // line would never complete.
            task.Start();
            await task;

            return exception;
        }

        protected override void OnSelectRecipients(object commandParameter)
        {
            // The dialog receives the current recipients and the broadcast ID, if any; cancelling
            // leaves the list unchanged.
            SelectRecipientsDialog dialog = new SelectRecipientsDialog(Recipients.ToArray(), CurrentBroadcast?.ID, true) { Owner = OwnerWindow };

            if (dialog.ShowDialog() != true)
                return;

            // The old collection is emptied before replacement, so anything still holding it sees
            // it empty.
            Recipients.Clear();
            Recipients = new ObservableCollection<Recipient>(dialog.Result);

            // Validation re-runs so NoErrors, and with it the Send command, reflects the new list;
            // OwnerWindow must implement IValidationGroupContainer or the cast throws.
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
        }

        /// <summary>
        /// Drafts skip validation and the recipient check; any other status stops silently on
        /// validation errors, or with a warning when no recipient is selected.
        /// </summary>
        protected override void SaveBroadcast(byte status)
        {
            if (status != (byte) BroadcastStatus.Draft)
            {
                ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);

                if (!NoErrors)
                {
                    return;
                }

                if (!Recipients.Any())
                {
                    CommonData.WarningMessage(
                        "Please select recipients first and try again.",
                        "Warning");

                    return;
                }
            }

            EM_Broadcast broadcast = null;

            if (CurrentBroadcast != null)
            {
                // The row is reloaded by ID so that this DbContext tracks the changes made below.
                broadcast =
                    DbContext.EM_Broadcast.FirstOrDefault(dd => dd.ID == CurrentBroadcast.ID);
            }

            // A new broadcast is saved at once so it gets the ID that the recipient and file rows
            // below depend on.
            if (broadcast == null)
            {
                broadcast = new EM_Broadcast()
                {
                    Created = DateTime.Now,
                    CreatedBy = CommonData.User.UserName,
                    EnumDeliveryType = DeliveryType.Email,
                    Status = status,
                    Description = HeaderTitle,
                };

                DbContext.EM_Broadcast.Add(broadcast);
                DbContext.SaveChanges(ModificationListener, ModifyCommand);

                CurrentBroadcast = broadcast;
            }
            else
            {
                broadcast.Status = status;
                broadcast.Description = HeaderTitle;
            }

            // Schedule uses now as its start, Pending uses the user's date, and Draft keeps the
            // user's date only when IsSchedule is set, clearing it otherwise. Any other status
            // leaves the stored schedule as it was.
            if (status == (byte) BroadcastStatus.Schedule)
            {
                Schedule schedule = Schedule.CreateNew();
                schedule.Recurrence = Recurrence.NonRecurring;
                schedule.StartDateTime = DateTime.Now;

                broadcast.Schedule = schedule.ToString();
            }
            else if (status == (byte) BroadcastStatus.Pending)
            {
                Schedule schedule = Schedule.CreateNew();
                schedule.Recurrence = Recurrence.NonRecurring;
                schedule.StartDateTime = ScheduleStartDate;

                broadcast.Schedule = schedule.ToString();
            }
            else if (status == (byte) BroadcastStatus.Draft)
            {
                if (IsSchedule)
                {
                    Schedule schedule = Schedule.CreateNew();
                    schedule.Recurrence = Recurrence.NonRecurring;
                    schedule.StartDateTime = ScheduleStartDate;

                    broadcast.Schedule = schedule.ToString();
                }
                else
                {
                    broadcast.Schedule = null;
                }
            }

            broadcast.EmailSubjectPlainText = Subject ?? String.Empty;

            // The settings email is parsed only when it is non-blank and contains "@".
            MailAddress address = !String.IsNullOrWhiteSpace(UserSettingsEmail) && UserSettingsEmail.Contains("@") ?  new MailAddress(UserSettingsEmail) : null;
            // The edited From value wins; otherwise an address already stored on the broadcast,
            // then the user settings email (only if it contains "@", so MailAddress can parse it),
            // else empty.
            broadcast.EmailFrom = !String.IsNullOrEmpty(FromEmail) 
                                    ? FromEmail 
                                    : !String.IsNullOrEmpty(CurrentBroadcast.EmailFrom) 
                                        ? CurrentBroadcast.EmailFrom 
                                        : address != null 
                                            ? !String.IsNullOrEmpty(address.Address) 
                                                ? address.Address 
                                                : address.DisplayName
                                            : String.Empty;
            
            broadcast.EmailBodyHtml = BodyHtml;

            // Every save stamps LastRunDate with the current time, drafts included.
            broadcast.LastRunDate = DateTime.Now;

            // All stored recipient rows are deleted, each followed by its own SaveChanges, before
            // the on-screen list is written back.
            foreach (var r in DbContext.EM_BroadcastRecipients.Where(dd=>dd.BroadcastID == CurrentBroadcast.ID).ToList())
            {
                DbContext.EM_BroadcastRecipients.Remove(r);
                DbContext.SaveChanges();
            }
            
            foreach (var recipient in Recipients)
            {
                // New rows reuse each recipient's Id and a trimmed SendTo, and are typed "EMAIL".
                broadcast.EM_BroadcastRecipients.Add(new EM_BroadcastRecipients
                {
                    BroadcastID = CurrentBroadcast.ID,
                    ID = recipient.Id,
                    SendTo = recipient.SendTo.Trim(),
                    RecepientName = recipient.Name,
                    PatientID =  Convert.ToInt64(recipient.PatientId),
                    Type = "EMAIL"
                });
            }

            // Stored files no longer matched by an on-screen attachment are removed. A match is by
            // ID, so a re-added file with the same name gets a new row from the loop below.
            foreach (EM_BroadcastFiles file in DbContext.EM_BroadcastFiles.Where(dd => dd.BroadcastID == CurrentBroadcast.ID).ToArray().Where(t => !Attachments.Any(a => a.Id == t.ID)).ToList())
            {
                // Empty content means the bytes live in external storage, so they are deleted
                // there first. Rows with inline content only need the row removed. A failed delete
                // is reported, but the row is still removed.
                if (file.FileContent != null && file.FileContent.Length == 0)
                {
                    FileDocument fileDoc = new FileDocument(DbContext, FileTypeEnum.Broadcast, CurrentBroadcast.ID, file.FileName);

                    if (!fileDoc.FileHandler.FileDelete(out var errorMessage))
                        CommonData.ErrorMessage($"Failed on delete file {fileDoc.SvnPathTemplate}: {errorMessage}", "Error");
                }

                DbContext.EM_BroadcastFiles.Remove(file);
                DbContext.SaveChanges();
            }

            // A negative Id marks an attachment added on screen that has no stored row yet.
            foreach (FileAttachment file in Attachments.Where(a => a.Id < 0).ToList())
            {
                string filename = PdfHelper.GetFileName(file.FileName);
                // The row is saved with empty content before the file is written, so external
                // storage is the default home of the bytes.
                var broadcastFile = new EM_BroadcastFiles() {BroadcastID = CurrentBroadcast.ID, FileName = filename, FileContent = new byte[0]};

                broadcast.EM_BroadcastFiles.Add(broadcastFile);
                DbContext.SaveChanges();

                FileDocument fileDocument = new FileDocument(DbContext, FileTypeEnum.Broadcast, CurrentBroadcast.ID, broadcastFile.FileName);

                // If the external save fails, the bytes go into the row instead; OnRefresh then
                // finds non-empty content and uses it without loading.
                if (!fileDocument.FileHandler.FileSave(file.Content, true, out var errorMessage))
                {
                    CommonData.ErrorMessage($"Failed on save file {fileDocument.SvnPathTemplate}: {errorMessage}", "Error");

                    broadcastFile.FileContent = file.Content;
                }
            }

            // This final save commits the broadcast fields and the new recipient rows through the
            // modification listener.
            DbContext.SaveChanges(ModificationListener, ModifyCommand);

            IsSavedOrDiscard = true;

            // Closing happens only after a save succeeds; the early returns above keep the window
            // open.
            OwnerWindow?.Close();
        }

        /// <summary>
        /// Sender text bound to the view, filled by the constructor and read back in SaveBroadcast.
        /// </summary>
        public static readonly DependencyProperty FromEmailProperty = DependencyProperty.Register(nameof(FromEmail), typeof(string), typeof(BroadcastCreateEditEmailViewModel));

        public string FromEmail
        {
            get { return (string)GetValue(FromEmailProperty); }
            set { SetValue(FromEmailProperty, value); }
        }

        /// <summary>
        /// Filled only for completed broadcasts, holding recipients whose status is Sent.
        /// </summary>
        public static readonly DependencyProperty SentRecipientsProperty = DependencyProperty.Register(nameof(SentRecipients), typeof(ObservableCollection<Recipient>), typeof(BroadcastCreateEditEmailViewModel));

        public ObservableCollection<Recipient> SentRecipients {
            get { return (ObservableCollection<Recipient>) GetValue(SentRecipientsProperty); }
            set { SetValue(SentRecipientsProperty, value); }
        }

        /// <summary>
        /// Filled only for completed broadcasts, holding recipients whose status is Failed.
        /// </summary>
        public static readonly DependencyProperty FailedRecipientsProperty = DependencyProperty.Register(nameof(FailedRecipients), typeof(ObservableCollection<Recipient>), typeof(BroadcastCreateEditEmailViewModel));

        public ObservableCollection<Recipient> FailedRecipients {
            get { return (ObservableCollection<Recipient>) GetValue(FailedRecipientsProperty); }
            set { SetValue(FailedRecipientsProperty, value); }
        }
    }
}
