/*
 * Edits one email or SMS message template in its own window. The constructor picks the email or
 * SMS view and sets up the header commands and mail-merge tags, then SetTemplate copies the stored
 * subject, body and attachments into the editor properties; OnRefresh repeats that copy on the UI
 * thread. OnSave validates, updates or creates the EM_Template row, syncs attachment rows and
 * their stored files, saves, notifies the template list through _modifyCommand and closes the
 * window. A null CurrentTemplate means a template not yet saved.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using BroadcastServiceLib;
using BroadcastServiceLib.FileWork;
using BroadcastServiceLib.Model;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.Windows;
using CustomElements.Commands;
using CustomElements.Validation.Management;
using HTMLConverter;
using UniversalCommunications;
using UniversalCommunications.Notifications;
using DaltaVel.Models;
using DaltaVel.ViewModels.AbstractLayer;
using DaltaVel.Resources;
using DaltaVel.Utils;
using Veldenia.Models;
using UniversalInfrastructure;
using NLog;
using System.ComponentModel;
using System;
using Size = System.Windows.Size;
using System.Data.Entity;
using System.IO.Packaging;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Documents.FormatProviders.Html;
using CustomElements.Validation;

namespace DaltaVel.ViewModels
{
	public partial class TemplateCreateEditViewModel : AbstractTemplateViewModel
	{
		/// <summary>
		/// Template being edited; it stays null for a new template until OnSave first stores it.
		/// </summary>
		public static readonly DependencyProperty CurrentTemplateProperty =
				   DependencyProperty.Register(
						   "CurrentTemplate",
						   typeof(EM_Template),
						   typeof(TemplateCreateEditViewModel), null);

		public EM_Template CurrentTemplate
		{
			get { return (EM_Template)GetValue(CurrentTemplateProperty); }
			set { SetValue(CurrentTemplateProperty, value); }
		}

		public static readonly DependencyProperty CanDeleteProperty =
				   DependencyProperty.Register(
						   "CanDelete",
						   typeof(bool),
						   typeof(TemplateCreateEditViewModel),
						   new PropertyMetadata(false));
		public bool CanDelete
		{
			get { return (bool)GetValue(CanDeleteProperty); }
			set { SetValue(CanDeleteProperty, value); }
		}

        /// <summary>
        /// Tells the template lists that a template changed.
        /// </summary>
        private readonly NotificationCommand _modifyCommand = new NotificationCommand(Guid.NewGuid().ToString(), TemplatesViewModel.NotificationObjectId,
            Environment.MachineName, CommonData.User.UserName, CommonData.AppId, NotificationCommand.Actions.notify);

        /// <summary>
        /// ctor for add action
        /// </summary>
        public TemplateCreateEditViewModel(Window ownerWindow,
				   ITableOfContentViewModelManager tableOfContentViewModelViewManager,
                   EM_Template template = null, DeliveryType deliveryType = DeliveryType.Email)
               : base(ownerWindow, tableOfContentViewModelViewManager, template != null ? template.EnumDeliveryType : deliveryType)
        {
            // CurrentDeliveryType was taken from the template when one is given, so the
            // deliveryType argument only matters for new templates.
            CurrentTemplate = template;

            TemplatesResourceDictionary = "Templates/TemplateCreateEditView.xaml";

            ViewTemplate = CurrentDeliveryType == DeliveryType.Email
                               ? "TemplateCreateEditEmailViewTemplate"
                               : "TemplateCreateEditSmsViewTemplate";

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            // Apply is offered for new templates and for stored ones whose CanDelete is false; a
            // deletable template gets only Discard and Save.
            if (template == null || !template.CanDelete)
            {
                HeaderPanelCommands.Add(ApplyTemplateCommand);
            }
            HeaderPanelCommands.Add(DiscardCommand);
            HeaderPanelCommands.Add(SaveCommand);

            if (template != null)
            {
                // Invoice and eClaims response templates get extra invoice merge fields; the
                // subject gets number and date, the body also memo and total.
                if (template.IsNewInvoiceTemplate || template.IsEClaimsResponseNotificationTemplate)
                {
                    SubjectMailMergeTagsData.Add("Invoice number", "InvoiceNumber");
                    SubjectMailMergeTagsData.Add("Invoice date", "InvoiceDate");
                    BodyMailMergeTagsData.Add("Invoice number", "InvoiceNumber");
                    BodyMailMergeTagsData.Add("Invoice date", "InvoiceDate");
                    BodyMailMergeTagsData.Add("Invoice memo", "InvoiceMemo");
                    BodyMailMergeTagsData.Add("Invoice total", "InvoiceTotal");
                }
            }

            if (CurrentDeliveryType == DeliveryType.SMS)
            {
                BodyMailMergeTagsData.Remove("Facility logo");
            }

            // A new template starts as Untitled; OnSave writes HeaderTitle back as the
            // Description.
            HeaderTitle = CurrentTemplate != null
                             ? CurrentTemplate.Description
                             : "Untitled";
            WindowTitle = HeaderTitle;

            // SetTemplate needs TemplatesResourceDictionary and ViewTemplate set first, since its
            // email branch reloads ModelTemplate from them.
            SetTemplate();

            InvolveModificationListener();
        }

		private void SetTemplate()
		{
            // Email templates fill Subject and the HTML body; SMS templates keep their text as
            // HTML in EmailBodyHtml but are edited as XAML, which OnSave converts back.
            if (CurrentDeliveryType == DeliveryType.Email)
            {
                Subject = CurrentTemplate != null && CurrentDeliveryType == DeliveryType.Email
                                  ? CurrentTemplate.EmailSubjectPlainText
                                  : string.Empty;

                SetBodyHtml(CurrentTemplate != null && CurrentDeliveryType == DeliveryType.Email
                                ? CurrentTemplate.EmailBodyHtml
                                : string.Empty);

                ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            }
            else
            {
                BodyXaml = (CurrentTemplate != null && (!string.IsNullOrEmpty(CurrentTemplate.EmailBodyHtml)))
                       ? HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(CurrentTemplate.EmailBodyHtml, true)
                        : string.Empty;
            }

            // A fresh collection on each call keeps a refresh from duplicating attachments; new
            // templates and SMS templates end with it empty.
            Attachments = new ObservableCollection<FileAttachment>();
            if (CurrentTemplate == null || CurrentDeliveryType != DeliveryType.Email) return;
            foreach (EM_TemplateFiles f in CurrentTemplate.EM_TemplateFiles)
            {
                var attachment = new FileAttachment
                {
                    Id = f.ID,
                    Content = f.FileContent,
                    Path = f.FileName,
                };

                // An empty but non-null content array marks a file kept in file storage instead of
                // the row, so its bytes are loaded through FileDocument by template ID and file
                // name.
                if (attachment.Content != null && attachment.Content.Length == 0)
                {
                    var fileWork = new FileDocument(DbContext, FileTypeEnum.Templates, CurrentTemplate.TemplateID, f.FileName);
                    attachment.Content = fileWork.FileHandler.FileLoad(out var error);
                    // A file that fails to load is reported and kept in the list with its empty
                    // content, so the next save keeps its row and stored file.
                    if (attachment.Content == null && !string.IsNullOrEmpty(error))
                        CommonData.ErrorMessage("Failed on load file " + fileWork.SvnPathTemplate + ": " + error, "Error");
                    attachment.Content = attachment.Content ?? f.FileContent;
                }

                // Rows whose content is null are not listed, and OnSave removes stored rows that
                // are missing from Attachments.
                if (attachment.Content != null)
                    Attachments.Add(attachment);
            }
        }

		/// <summary>
		/// Errors are returned instead of thrown; when Dispatcher is null nothing is reloaded and
		/// null comes back.
		/// </summary>
		protected override async Task<Exception> OnRefresh(object search)
		{
			Exception exception = null;
			var task = new Task(() =>
			{
				try
				{
					// SetTemplate touches dependency properties, so it runs on the UI thread;
					// Invoke waits for it, so errors inside it are caught here.
					Dispatcher?.Invoke(new Action(SetTemplate));
				}
				catch (Exception e)
				{
					exception = e;
				}
			});
			task.Start();
			await task;
			return exception;
		}


		protected override void OnSave(object parameter, TableOfContentsViewModel.ViewModelState currentState)
        {
            EM_Template template = null;
            // Validation errors leave the method before any database change, with the window still
            // open.
            ValidationManager.ValidateAll(OwnerWindow.ValidationGroup);
            if (!NoErrors)
                return;

            // The row is re-read from this DbContext so the edits below apply to a tracked entity;
            // if it is not found, a new one is created.
            if (CurrentTemplate != null)
            {
                template =
                    DbContext.EM_Template.FirstOrDefault(t => t.TemplateID == CurrentTemplate.TemplateID);
            }
            if (template == null)
            {
                template = new EM_Template
                {
                    CanDelete = true,
                    Kind = "Message",
                    Created = DateTime.Now,
                    CreatedBy = CommonData.User.UserName,
                    Description = HeaderTitle,
					Status = (byte)DocumentStatusEnum.Active,
                    EnumDeliveryType=CurrentDeliveryType
                };
                DbContext.EM_Template.Add(template);
                // Saving at once gives the new row its TemplateID, which the attachment rows and
                // FileDocument paths below need.
                DbContext.SaveChanges();
                // CurrentTemplate now refers to the saved row, whose TemplateID the attachment
                // code below reads.
                CurrentTemplate = template;
            }
            else
            {
				// Saving always marks the template Active, whatever status the stored row had.
				template.Status = (byte) DocumentStatusEnum.Active;
                template.Modified = DateTime.Now;
                template.ModifiedBy = CommonData.User.UserName;
                template.Description = HeaderTitle;
            }



            if (CurrentDeliveryType == DeliveryType.Email)
            {
                template.EmailSubjectPlainText = Subject;
                template.EmailBodyHtml = BodyHtml ?? string.Empty;
                //Delete file if it deleted in Attachments
                foreach (EM_TemplateFiles file in DbContext.EM_TemplateFiles.Where(dd => dd.TemplateID == CurrentTemplate.TemplateID).ToList().Where(t => Attachments.All(a => a.Id != t.ID)).ToList())
                {
                    // Rows with empty content keep their bytes in file storage, which is deleted
                    // first; a failed delete is reported but the row is still removed.
                    if (file.FileContent != null && file.FileContent.Length == 0)
                    {
                        var fileWork = new FileDocument(DbContext, FileTypeEnum.Templates, CurrentTemplate.TemplateID, file.FileName);
                        if (!fileWork.FileHandler.FileDelete(out var error))
                            CommonData.ErrorMessage("Failed on delete file " + fileWork.SvnPathTemplate + ": " + error, "Error");
                    }
                    DbContext.EM_TemplateFiles.Remove(file);
                    DbContext.SaveChanges();
                }
                //Add files if they added in Attachments
                foreach (FileAttachment f in Attachments.Where(a => a.Id < 0).ToList())
                {

                    // Only attachments with a negative Id were added in this window; loaded ones
                    // carry their row ID and are left as they are.
                    string fname = PdfHelper.GetFileName(f.FileName);
                    // The row starts with empty content, marking its bytes as kept in file
                    // storage; if saving them there fails, the bytes go into the row instead, and
                    // SetTemplate then uses them directly.
                    var file = new EM_TemplateFiles()
                    {
                        TemplateID = CurrentTemplate.TemplateID,
                        FileName = fname,
                        FileContent = new byte[0]
                    };
                    var fileWork = new FileDocument(DbContext, FileTypeEnum.Templates, CurrentTemplate.TemplateID, file.FileName);
                    byte[] content = f.Content;
                    if (!fileWork.FileHandler.FileSave(content, true, out var error))
                    {
                        CommonData.ErrorMessage("Failed on save file " + fileWork.SvnPathTemplate + ": " + error, "Error");
                        file.FileContent = content;
                    }
                    // Added through the navigation collection, so the final SaveChanges inserts
                    // the row.
                    template.EM_TemplateFiles.Add(file);
                }
            }
            else
            {
                // SMS templates clear the email fields and store the XAML body converted back to
                // HTML, or an empty string when there is no body.
                template.EmailSubjectPlainText = null;
                template.EmailFrom = null;
                template.EmailBodyHtml = (!string.IsNullOrEmpty(BodyXaml))
                    ? HTMLConverter.HtmlFromXamlConverter.ConvertXamlToHtml(BodyXaml)
                    : string.Empty;
            }
            DbContext.SaveChanges();
            // The template list listens on TemplatesViewModel.NotificationObjectId, which
            // _modifyCommand targets, so it can reload after this save.
            Notify(_modifyCommand);
            // The flag is set before Close, so it is already true while the window closes.
            IsSavedOrDiscard = true;
            OwnerWindow.Close();
		}

		
		protected override void OnDiscard(object commandParameter)
		{
			// Template fields are only written in OnSave, so closing is all a discard needs.
			IsSavedOrDiscard = true;
			OwnerWindow.Close();
		}
    }
}
