/*
 * Lists every stored message template ordered by description and opens separate editor windows,
 * either to add an email or SMS template or to edit an existing one after locking it. OnRefresh
 * reads the templates on a background task and hands them to the UI thread, keeping the selection
 * by TemplateID. The constructor starts a modification listener on NotificationObjectId, the same
 * id that the editor's save notification targets, so saves in editor windows can reach this list.
 * OnRemove deletes the row directly and notifies.
 */
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using Veldenia.Models;
using CustomElements.Commands;
using System.Windows.Threading;
using Client.Base.ViewModels;
using DaltaVel.ViewModels.AbstractLayer;
using DaltaVel.Resources;
using System;
using System.Threading.Tasks;
using Client.Base.Models;
using System.Data.Entity;
using UniversalCommunications.Locking;
using Client.Base.Extensions;
using System.ComponentModel;



namespace DaltaVel.ViewModels
{
    public class TemplatesViewModel : AbstractTableOfContentsViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        public static readonly DependencyProperty TemplatesProperty =
			   DependencyProperty.Register(
					   "Templates",
					   typeof(ObservableCollection<EM_Template>),
					   typeof(TemplatesViewModel), null);

        public ObservableCollection<EM_Template> Templates
        {
            get { return (ObservableCollection<EM_Template>)GetValue(TemplatesProperty); }
            set { SetValue(TemplatesProperty, value); }
        }

        public static readonly DependencyProperty SelectedTemplateProperty =
               DependencyProperty.Register(
                       "SelectedTemplate",
                       typeof(EM_Template),
					   typeof(TemplatesViewModel), null);

        public EM_Template SelectedTemplate
        {
            get { return (EM_Template)GetValue(SelectedTemplateProperty); }
            set { SetValue(SelectedTemplateProperty, value); }
        }

        /// <summary>
        /// Created once per process and passed as this list's id when it starts listening.
        /// </summary>
        public static string ModifierId { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Shared with TemplateCreateEditViewModel, whose save notification addresses this id.
        /// </summary>
        public static string NotificationObjectId { get; } = CommonData.AppId + "-Templates";
		
        public NamedModelCommand AddEmailCommand { get; } = new NamedModelCommand { Name = "Add Email Template" };

        public NamedModelCommand AddSmsCommand { get; } = new NamedModelCommand { Name = "Add SMS Template" };

        public TemplatesViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
				: base(ownerWindow, tableOfContentViewModelViewManager)
		{
			ConfirmationItemName = "template";
			TemplatesResourceDictionary = @"Templates/TemplatesView.xaml";
			ViewTemplate = @"TemplatesViewTemplate";
			AddTemplate = @"TemplatesViewTemplate";
			EditTemplate = @"TemplatesViewTemplate";

			AddEmailCommand.Executed += AddEmailCommandOnExecuted;
            AddSmsCommand.Executed += AddSmsCommandOnExecuted;

            // The loading view shows until the first refresh switches ModelTemplate to
            // ViewTemplate.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, @"LoadingTemplate");

			Refresh(SearchObject);

			InvolveModificationListener();
			StartModificationListener(ModifierId, NotificationObjectId);
		}

		protected override async Task<Exception> OnRefresh(object search)
		{
			// Captured before the reload because the list is rebuilt from newly queried entities,
			// so the selection is restored by ID and not by reference.
			var idSelected = SelectedTemplate?.TemplateID;
			Exception exception = null;
			var task = new Task(() =>
			{
				var context = DbContext;
				try
				{
					// The context is checked before and after the query so that a view model being
					// disposed does not publish results.
					if (context.Disposing) return;
					var templates = DbContext.EM_Template.OrderBy(body => body.Description).ToList().ToList();
					if (context.Disposing) return;
					// ReSharper disable once AccessToDisposedClosure
					Dispatcher.BeginInvoke(new Action<System.Collections.Generic.IEnumerable<EM_Template>>((argTemplates) =>
					{
						// BeginInvoke does not wait, so exceptions in this UI update are not
						// caught by the surrounding try, and the task can finish before the list
						// is replaced.
						Templates = new ObservableCollection<EM_Template>(argTemplates);
						// If the previously selected template no longer exists, the selection
						// becomes null.
						SelectedTemplate = Templates.FirstOrDefault(t => t.TemplateID == idSelected);
						ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
					}), templates);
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

        private void AddCommandOnExecuted(DeliveryType deliveryType)
        {
            GeneralLogCategory = GeneralLogInfrastructure.GeneralLogManager.LogCategories.TableOfContent;
            // The editor gets a null template, so it works as a new template of the chosen
            // delivery type.
            State = ViewModelState.adding;

            var separateWindow = OwnerWindow.CreateSeparateWindow(window =>
                   new TemplateCreateEditViewModel(window, this, null, deliveryType))
            ;
            if (separateWindow != null)
                separateWindow.Show();
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, AddTemplate);
		}

        private void AddEmailCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            AddCommandOnExecuted(DeliveryType.Email);
        }

        private void AddSmsCommandOnExecuted(object sender, DoWorkEventArgs e)
        {
            AddCommandOnExecuted(DeliveryType.SMS);
        }

        protected override void OnEdit(object commandParameter)
		{
			var template = commandParameter as EM_Template;

			// The template is re-read by ID from this DbContext; if it was deleted meanwhile, the
			// list is refreshed and no editor opens.
			template = template == null ? null : DbContext.EM_Template.FirstOrDefault(item => item.TemplateID == template.TemplateID);
			if (template == null)
			{
				Refresh();
				return;
			}
			var locker = CreateLocker();
			// Any non-null result from Lock ends the edit without opening a window.
			var result = Lock(locker, CommonData.CreateDocumentId(@"Template", template.TemplateID.ToString()), true);
            if (result != null) return;
            {
                // The editor receives the locker and a Discard command renamed for editing an
                // existing template.
                var separateWindow = OwnerWindow.CreateSeparateWindow(window =>
                { var viewModel = new TemplateCreateEditViewModel(window, this, template){Locker = locker}; viewModel.DiscardCommand.Name = "Discard changes"; return viewModel; }
                );
                if (separateWindow != null)
                    separateWindow.Show();
            }
        }

        protected override void OnRemove(object commandParameter)
		{
			var template = commandParameter as EM_Template;
			if (template == null) return;
			// The row is removed and saved at once, and Notify(true) runs after the save.
			DbContext.EM_Template.Remove(template);
			DbContext.SaveChanges();
			Notify(true);
        }

        public void RefreshLists()
        {
            // Reruns the same query as the constructor with the current search object.
            Refresh(SearchObject);
        }

        public string ViewTemplateAddress
        {
            get
            {
                return ResourceHelper.ViewTemplateAddress;
            }
        }

        public void RefreshDocumentCounter()
        {
        }

        /// <summary>
        /// Exposes this view model's own Dispatcher for the hyperlink menu interface.
        /// </summary>
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher
        {
            get
            {
                return Dispatcher;
            }
        }
    }
}
