/*
 * View model behind the email and SMS template windows. It holds the subject, the HTML and XAML
 * bodies, attachments and an attachment password as dependency properties. The constructor wires
 * the command handlers and fills the static sender fields from the first EM_Settings row, so these
 * fields are shared by every instance. Applying a saved template fills the title, subject, body
 * and attachments. Attaching files enforces unique display names and a total size limit. Saving
 * validates, marks the model busy and restores the state on failure. Closing asks for confirmation
 * unless IsSavedOrDiscard is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using BroadcastServiceLib;
using BroadcastServiceLib.Model;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using Microsoft.Win32;
using UniversalCommunications.Email;
using Veldenia.Models;
using DaltaVel.Dialogs;
using DaltaVel.Resources;
using Path = System.IO.Path;

namespace DaltaVel.ViewModels.AbstractLayer
{
    /// <summary>
    /// Represents an abstract view model for email template.
    /// </summary>
    public class AbstractTemplateViewModel : SeparateWindowViewModel
    {
        /// <summary>
        /// Only the delivery type has a default (Email). The other properties start as null, so the
        /// constructor must create the Attachments collection.
        /// </summary>
        public readonly static DependencyProperty CurrentDeliveryTypeProperty = DependencyProperty.Register(nameof(CurrentDeliveryType), typeof(DeliveryType), typeof(AbstractTemplateViewModel), new PropertyMetadata(DeliveryType.Email));
        public readonly static DependencyProperty AttachmentsProperty = DependencyProperty.Register(nameof(Attachments), typeof(ObservableCollection<FileAttachment>), typeof(AbstractTemplateViewModel), null);
        public readonly static DependencyProperty SubjectProperty = DependencyProperty.Register(nameof(Subject), typeof(string), typeof(AbstractTemplateViewModel), null);
        public readonly static DependencyProperty BodyXamlProperty = DependencyProperty.Register(nameof(BodyXaml), typeof(string), typeof(AbstractTemplateViewModel), null);
        public readonly static DependencyProperty BodyHtmlProperty = DependencyProperty.Register(nameof(BodyHtml), typeof(string), typeof(AbstractTemplateViewModel), null);
        /// <summary>
        /// The user email setting
        /// </summary>
        protected static string UserSettingsEmail = string.Empty;
        /// <summary>
        /// The user sender name setting
        /// </summary>
        protected static string UserSettingsFromName = string.Empty;
        /// <summary>
        /// Checked when the owner window closes: when true, the discard prompt is skipped and the
        /// table-of-contents lists are refreshed instead.
        /// </summary>
        protected bool IsSavedOrDiscard;

        /// <summary>
        /// For these two derived view models, applying a template replaces the subject and body but
        /// never adds template file attachments.
        /// </summary>
        private bool IsStartMethodModel => this is BroadcastCreatePrintoutViewModel || this is BroadcastCreateInvoiceViewModel;

        /// <summary>
        /// Gets command that applies a saved template.
        /// </summary>
        public IconModelCommand ApplyTemplateCommand { get; } = new IconModelCommand
        {
            Name = "Apply template",
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri
                    ("/eBroadcast;component/Resources/Images/Blue/document.png", UriKind.Relative))
        };
        /// <summary>
        /// Gets command that adds attachment from system files.
        /// </summary>
        public IconModelCommand AttachFileCommand { get; } =
           new IconModelCommand
           {
               Name = "Attach file",
               Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("/eBroadcast;component/Resources/Images/Blue/attach.png", UriKind.Relative))
           };
        /// <summary>
        /// Runs a dialog that renames HeaderTitle and then calls the OnEditName hook.
        /// </summary>
        public NamedModelCommand EditHeaderTitleCommand { get; } = new NamedModelCommand
        {
            Name = "edit"
        };
        /// <summary>
        /// Starts empty here and is filled only by code outside this class.
        /// </summary>
        public ICollection<IconModelCommand> SecondaryHeaderPanelCommands { get; } =
           new List<IconModelCommand>();

        /// <summary>
        /// Gets or sets the merge tags available in the subject.
        /// </summary>
        public Dictionary<string, string> SubjectMailMergeTagsData { get; set; } = new Dictionary<string, string>
        {
            { "Patient first name", "PatientFirstName" },
            { "Patient last name", "PatientLastName" },
            { "Facility name", "BusinessName" }
        };

        /// <summary>
        /// Gets or sets the merge tags available in the body.
        /// </summary>
        public Dictionary<string, string> BodyMailMergeTagsData { get; set; } = new Dictionary<string, string>
        {
            { "Patient first name", "PatientFirstName" },
            { "Patient last name", "PatientLastName" },
            { "Facility name", "BusinessName" },
            { "Facility address", "BusinessAddress" },
            { "Facility phone", "BusinessPhone" },
            { "Facility fax", "BusinessFax" },
            { "Facility email", "BusinessEmail" },
            { "Facility logo", "BusinessLogo" }
        };

        /// <summary>
        /// Gets or sets the delivery type
        /// </summary>
        /// <value>The type of the delivery.</value>
        public DeliveryType CurrentDeliveryType
        {
            get { return (DeliveryType)GetValue(CurrentDeliveryTypeProperty); }
            set { SetValue(CurrentDeliveryTypeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the attachments.
        /// </summary>
        /// <value>
        /// The attachments read from a file.
        /// </value>
        public ObservableCollection<FileAttachment> Attachments
        {
            get { return (ObservableCollection<FileAttachment>)GetValue(AttachmentsProperty); }
            set { SetValue(AttachmentsProperty, value); }
        }

        /// <summary>
        ///  Gets or sets the subject of the email.
        /// </summary>
        public string Subject
        {
            get { return (string)GetValue(SubjectProperty); }
            set { SetValue(SubjectProperty, value); }
        }

        /// <summary>
        /// Gets or sets the body fo the email.
        /// </summary>
        public string BodyXaml
        {
            get { return (string)GetValue(BodyXamlProperty); }
            set { SetValue(BodyXamlProperty, value); }
        }

        /// <summary>
        /// Copy of the last body passed through SetBodyHtml, kept apart from BodyHtml, which the
        /// editor may change later.
        /// </summary>
        public string BodyHtmlOriginal { get; private set; }
        /// <summary>
        /// Gets or sets the body fo the email.
        /// </summary>
        public string BodyHtml
        {
            get { return (string)GetValue(BodyHtmlProperty); }
            set { SetValue(BodyHtmlProperty, value); }
        }
        /// <summary>
        /// Normalizes inline CSS in the HTML body before storing it in both BodyHtmlOriginal and
        /// BodyHtml. A null or empty body skips normalizing and is stored as given.
        /// </summary>
        protected void SetBodyHtml(string body)
        {
            if (!string.IsNullOrEmpty(body))
            {
                // Collects each distinct font-size value that is in px or has no unit. Values
                // already in pt are left alone.
                foreach (string sizeValue in System.Text.RegularExpressions.Regex.Matches(body, @"font-size:(?<value>.*?);").OfType<System.Text.RegularExpressions.Match>()
                             .Where(m =>
                             {
                                 string value = m.Groups["value"].Value.Trim();
                                 return value.Contains("px") || !value.Contains("px") && !value.Contains("pt");
                             })
                             .Select(m =>
                             {
                                 return m.Groups["value"].Value.Trim();
                             }).Distinct().ToList())
                {
                    // String.Replace acts on every occurrence in the whole body, not only inside
                    // font-size. For example, "12px" becomes "12pt" everywhere it appears.
                    if (sizeValue.Contains("px"))
                    {
                        string newSizeValue = sizeValue.Replace("px", "pt");
                        body = body.Replace(sizeValue, newSizeValue);
                    }
                    else
                    {
                        // A unitless value gets "pt" before its semicolon, so "font-size:14;"
                        // becomes "font-size:14pt;".
                        body = body.Replace(sizeValue + ";", sizeValue + "pt;");
                    }
                }

                // Font-family values with single quotes lose the quotes, so "'Arial'" becomes
                // "Arial". Distinct keeps a repeated value from being replaced twice.
                foreach (string fontValue in System.Text.RegularExpressions.Regex.Matches(body, @"font-family:(?<value>.*?);").OfType<System.Text.RegularExpressions.Match>()
                             .Where(m =>
                             {
                                 return m.Groups["value"].Value.Contains("'");
                             })
                             .Select(m =>
                             {
                                 return m.Groups["value"].Value.Trim();
                             }).Distinct().ToList())
                {
                    string newFontValue = fontValue.Replace("'", "").Trim();
                    body = body.Replace(fontValue.Trim(), newFontValue);
                }
            }

            BodyHtmlOriginal = body;
            BodyHtml = body;
        }
        public string AttachmentPassword
        {
            get { return (string)GetValue(AttachmentPasswordProperty); }
            set { SetValue(AttachmentPasswordProperty, value); }
        }
        public static readonly DependencyProperty AttachmentPasswordProperty = DependencyProperty.Register(
            "AttachmentPassword", typeof(string), typeof(AbstractTemplateViewModel), null);

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractTemplateViewModel" /> class.
        /// </summary>
        /// <param name="ownerWindow">The owner window.</param>
        /// <param name="tableOfContentViewModelViewManager">Table of contents view model view manager.</param>
        /// <param name="deliveryType">Type of the delivery.</param>
        protected AbstractTemplateViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, DeliveryType deliveryType = DeliveryType.Email)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            Attachments = new ObservableCollection<FileAttachment>();
            CurrentDeliveryType = deliveryType;

            ApplyTemplateCommand.Executed += ApplyTemplateCommand_Executed;
            AttachFileCommand.Executed += AttachFileCommand_Executed;
            EditHeaderTitleCommand.Executed += EditHeaderTitleCommand_Executed;

            // SMS windows return before reading the mail settings, so the static sender fields
            // keep whatever an earlier email window set.
            if (CurrentDeliveryType == DeliveryType.SMS)
                return;

            EM_Settings emSettings = DbContext.EM_Settings.FirstOrDefault();
            if (emSettings is null)
                return;

            // FromName is stored even when the integration method then fails to parse and the
            // method returns early.
            UserSettingsFromName = emSettings.FromName;
            {
                if (!Enum.TryParse(emSettings.IntegrationMethod, out SettingsIntegrationType integrationMethodType))
                    return;

                // SMTP uses the configured user name as sender. The API-based methods store the
                // method name itself. PowerShell builds a fixed address with FromName as its
                // display name. Any other value leaves UserSettingsEmail unchanged.
                switch (integrationMethodType)
                {
                    case SettingsIntegrationType.SMTP:
                        UserSettingsEmail = emSettings.Username ?? string.Empty;
                        break;
                    case SettingsIntegrationType.UOVM_API:
                    case SettingsIntegrationType.Office365:
                    case SettingsIntegrationType.Microsoft_Graph_API:
                        UserSettingsEmail = emSettings.IntegrationMethod;
                        break;
                    case SettingsIntegrationType.PowerShell:
                        UserSettingsEmail = new MailAddress("notify@mailer.example", emSettings.FromName).ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Returns false after showing an error when the server settings for the current delivery
        /// type are unusable. Email is checked through the mail server settings, and every other
        /// type through the SMS settings.
        /// </summary>
        protected bool CheckSettings()
        {
            if (CurrentDeliveryType == DeliveryType.Email)
            {
                int validate = EmailQueueHelper.CheckMailServerSettings(DbContext);
                // A code of 1 means valid, 0 means not configured, and any other value means the
                // settings are invalid.
                if (validate != 1)
                {
                    string message = validate == 0 ? $"The Mail Server settings are not configured!{Environment.NewLine}The email cannot be send." : $"The Mail Server settings are not valid!{Environment.NewLine}The email cannot be send.";

                    CommonData.ErrorMessage(message, "Send test");

                    return false;
                }
            }
            else
            {
                if (!EmailQueueHelper.CheckSmsServerSettings(DbContext))
                {
                    CommonData.ErrorMessage($"The SMS Server settings are not configured!{Environment.NewLine}The SMS cannot be send.", "Send test");

                    return false;
                }
            }
                    
            return true;
        }

        /// <summary>
        /// Asks for a recipient in a dialog. Cancelling, or a null result, gives an empty string.
        /// Otherwise the entry is trimmed.
        /// </summary>
        protected string GetSendTo(bool isEmail, string title)
        {
            CorrectMailItemAddress itemAddress = new CorrectMailItemAddress
            {
                Owner = OwnerWindow,
                IsCorrectEnabled = true,
                IsEmail = isEmail,
                SendTo = string.Empty,
                Title = title
            };

            return itemAddress.ShowDialog() == true ? itemAddress.Result?.Trim() ?? string.Empty : string.Empty;
        }
        /// <summary>
        /// The send runs on a separate task so the window stays responsive. The task writes res and
        /// error, and the code after the await reads them on the calling context. It is async void,
        /// so callers cannot await it or see its completion.
        /// </summary>
        protected async void SendTest(string sendTo, string subject, string body, bool isEmail)
        {
            bool res = false;
            string error = string.Empty;
            this.ErrorInfo = "Sending...";
            MainWindow.WaitBegin();
            Task task = new Task(() =>
            {
                // Exceptions are caught inside the task, so the await never throws. A failure
                // leaves res false and puts the exception message in error.
                try
                {
                    if (isEmail)
                    {
                        
                        // No attachments are passed for a test email.
                        res = SendClient.SendEmail(sendTo, subject, body, null, out error);
                    }
                    else
                    {
                        var result = SendClient.SendSMS(sendTo, body);
                        res = result.QueuedSuccessfully;
                        error = result.ErrorMessage;
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            });
            task.Start();
            await task;
            this.ErrorInfo = string.Empty;   
            MainWindow.WaitEnd();
            if (res)
            {
                CommonData.PromptMessage("Sent!", "Send test");
            }
            else
            {
                CommonData.ErrorMessage(error, "Send test");
            }
        }

        /// <summary>
        /// Called when save method is entered.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void SaveCommandHandler(object sender, DoWorkEventArgs e)
        {

            // The owner window must implement IValidationGroupContainer, or this cast throws. When
            // any validation error remains, nothing is saved.
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);

            if (!NoErrors)
                return;

            // The current state is kept so it can be restored if OnSave throws. On success the
            // state is left to whatever OnSave set.
            TableOfContentsViewModel.ViewModelState fallbackState = State;
            State = TableOfContentsViewModel.ViewModelState.busy;                

            try
            {
                this.OnSave(e.Argument, fallbackState);
                // The lock is released only after a successful save. On failure it stays held
                // while the error is shown.
                Locker?.Unlock();
            }
            catch (Exception ex)
            {
                State = fallbackState;
                CommonData.ErrorMessage(ex, 5);
            }
        }
        private void AttachFileCommand_Executed(object sender, DoWorkEventArgs e)
        {
            this.OnAttachFile(e.Argument);
        }
        private void ApplyTemplateCommand_Executed(object sender, DoWorkEventArgs e)
        {
            this.OnApplyTemplate(e.Argument);

            // The view template is rebuilt after applying, so the window shows the newly loaded
            // content.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }
        private void EditHeaderTitleCommand_Executed(object sender, DoWorkEventArgs e)
        {
            ChangeHeaderTitleDialog changeHeaderTitleDialog = new ChangeHeaderTitleDialog(HeaderTitle)
            {
                Owner = OwnerWindow
            };

            if (changeHeaderTitleDialog.ShowDialog() != true)
                return;

            // An empty result becomes "Untitled" so the header is never blank.
            HeaderTitle = changeHeaderTitleDialog.Result == string.Empty
                ? "Untitled"
                : changeHeaderTitleDialog.Result;

            this.OnEditName(e.Argument);
        }
        /// <summary>
        /// Adds one file when the command parameter is an existing path. Otherwise it opens a
        /// multi-select file dialog. Both paths reject duplicate display names and check the
        /// running total size against TxMailBox.CheckMaxSize.
        /// </summary>
        private void OnAttachFile(object commandParameter)
        {

            // Calculating of attachments size
            long DefineAttachmentsLength() => Attachments.Any() ? Attachments.Sum(x => x.Size) : 0;

            // Starts from the total size of the files already attached. Each new file adds its
            // size before the limit check.
            long length = DefineAttachmentsLength();

            if (commandParameter is string fileName && !string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                /*  File path passed as the command parameter. */
                FileAttachment attachment = new FileAttachment(fileName);

                // A name that is already attached is rejected before its size is added.
                if (Attachments.Any(file => file.DisplayFileName == attachment.DisplayFileName))
                {
                    CommonData.WarningMessage($"A file with name {attachment.DisplayFileName} already exists in the template.", "Warning");

                    return;
                }

                length += attachment.Size;
                if (TxMailBox.CheckMaxSize(length))
                    Attachments.Add(attachment);
            }
            else
            {
                /* User attached the file from file explorer. Cast as a file attachment. */
                try
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog
                    {
                        DefaultExt = ".*",
                        ReadOnlyChecked = true,
                        CheckFileExists = true,
                        CheckPathExists = true,
                        DereferenceLinks = true,
                        Multiselect = true,
                        ShowReadOnly = true
                    };

                    if (openFileDialog.ShowDialog() != true)
                        return;

                    foreach (string file in openFileDialog.FileNames)
                    {
                        FileAttachment attachment = new FileAttachment(file);
                        // In the dialog path the size is added before the duplicate check. A
                        // skipped duplicate therefore still counts toward the total for the files
                        // after it in the same selection.
                        length += attachment.Size;

                        //check if file already exist
                        if (Attachments.Any(existing => existing.DisplayFileName == attachment.DisplayFileName))
                        {
                            CommonData.WarningMessage($"A file with name {attachment.DisplayFileName} already exists in the template.", "Warning");
                            continue;
                        }
                              

                        // The first file that pushes the total past the limit ends the loop. That
                        // file and all the rest of the selection are not added.
                        if (!TxMailBox.CheckMaxSize(length))
                            break;


                        Attachments.Add(attachment);
                    }
                }
                catch (Exception e)
                {
                    CommonData.ErrorMessage(e);
                }
            }

        }
        private void OnApplyTemplate(object commandParameter)
        {

            // The list is sorted by description in the query and filtered in memory to templates
            // with CanDelete set.
            SelectTemplateDialog dialog = new SelectTemplateDialog(
                DbContext.EM_Template.OrderBy(body => body.Description).ToList().Where(template => template.CanDelete).ToList(),
                CurrentDeliveryType) { Owner = OwnerWindow };

            if (dialog.ShowDialog() != true)
                return;

            HeaderTitle = dialog.Result.Description;

            if (CurrentDeliveryType == DeliveryType.Email)
            {
                Subject = dialog.Result.EmailSubjectPlainText;
                SetBodyHtml(dialog.Result.EmailBodyHtml ?? string.Empty);
                ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

                // Before template files are added, the collection is rebuilt to keep only
                // attachments whose FileName differs from their Path.
                if (!IsStartMethodModel && dialog.Result.EM_TemplateFiles.Any())
                {
                    Attachments = new ObservableCollection<FileAttachment>(Attachments.Where(a => a.FileName != a.Path));

                    foreach (EM_TemplateFiles file in dialog.Result.EM_TemplateFiles)
                    {
                        // Template files whose name is already attached are skipped.
                        if (Attachments.Any(a => a.FileName == file.FileName))
                            continue;

                        FileAttachment fileAttachment = new FileAttachment
                        {
                            Content = file.FileContent,
                            Path = file.FileName
                        };

                        // A non-null but empty content array means the bytes are kept in the
                        // template file store, so they are loaded from there. Null content is not
                        // loaded and the file is skipped.
                        if (fileAttachment.Content != null && fileAttachment.Content.Length == 0)
                        {
                            BroadcastServiceLib.FileWork.FileDocument fileDocument = new BroadcastServiceLib.FileWork.FileDocument(DbContext, BroadcastServiceLib.FileWork.FileTypeEnum.Templates, dialog.Result.TemplateID, file.FileName);
                            fileAttachment.Content = fileDocument.FileHandler.FileLoad(out string error);

                            // A load error is shown only when no content came back. The file is
                            // then left out without stopping the loop.
                            if (fileAttachment.Content == null && !string.IsNullOrEmpty(error))
                                CommonData.ErrorMessage($"Failed on load file {fileDocument.SvnPathTemplate}: {error}", "Error");
                        }

                        if (fileAttachment.Content != null)
                        {
                            Attachments.Add(fileAttachment);
                        }
                    }
                }
            }
            else
            {
                // SMS templates have no subject or HTML body. The stored HTML is converted to XAML
                // for the SMS editor instead.
                Subject = null;
                SetBodyHtml(null);
                BodyXaml = HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(dialog.Result.EmailBodyHtml, true);
            }
        }
        /// <summary>
        /// Hook called after the header title changes. It does nothing unless a derived class
        /// overrides it.
        /// </summary>
        protected virtual void OnEditName(object commandParameter) { }
        /// <summary>
        /// Deletes a file after widening access on its folder. Every exception is swallowed, so a
        /// failed delete gives no signal to the caller.
        /// </summary>
        protected static void DropFile(string filePath)
        {
            try
            {
                string directoryPath = Path.GetDirectoryName(filePath);

                // GetDirectoryName returns null for a root path, and then nothing is deleted.
                if (directoryPath == null)
                    return;

                var directoryInfo = new DirectoryInfo(directoryPath);

                DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();
                // Only the access section is saved, so that the finally block can put back exactly
                // those rules after the delete.
                string originalAccessSddl = directorySecurity.GetSecurityDescriptorSddlForm(AccessControlSections.Access);
                // Full control for the current user is granted on the containing directory before
                // deleting, and the original access rules are restored afterwards.
                directorySecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                directoryInfo.SetAccessControl(directorySecurity);

                try
                {
                    File.Delete(filePath);
                }
                finally
                {
                    directorySecurity.SetSecurityDescriptorSddlForm(originalAccessSddl, AccessControlSections.Access);
                    directoryInfo.SetAccessControl(directorySecurity);
                }
            }
            catch
            {
                // ignored
            }
        }
        /// <summary>
        /// An unsaved, undiscarded window asks for confirmation, and answering No cancels the
        /// close.
        /// </summary>
        protected override void OnOwnerWindowClosing(object sender, CancelEventArgs e)
        {
            if (IsSavedOrDiscard)
            {
                ((IHyperlinkMenuViewModelManager)this.TableOfContentViewModelManager)?.RefreshLists();
                return;
            }

            if (MessageBox.Show(DiscardChangesMessage, DiscardChangesHeader, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }
    }
}
